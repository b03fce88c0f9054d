/*
 * Validation attribute that fails a field or property when the text of value.ToString() contains
 * any listed string as a substring.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Assets
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class BlackListValidation : ValidationAttribute
	{
		public IEnumerable<string> BlackList { get; }

		public BlackListValidation(params string[] whiteList)
		{
			BlackList = new List<string>(whiteList);
		}

		public override bool IsValid(object value)
		{
			// A null value always passes, so add Required when a missing value must fail.
			if (value == null)
			{
				return true;
			}

			foreach (var item in BlackList)
			{
				if (value.ToString().Contains(item))
				{
					return false;
				}
			}
			return true;
		}

		public override string FormatErrorMessage(string name)
		{
			return name + " must not have one of these values: " + string.Join(",", BlackList);
		}
	}
}
