/*
 * Wraps a custom field configuration for WPF validation. The indexer checks one named property
 * against its data-annotation attributes and returns the first error message. IsValid applies that
 * check to every annotated property.
 */
using RalreLia.Shared.Project.CustomForms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Extensions;

namespace RalreLia.Wpf.Project.CustomForms
{
	public class CustomFieldReadExt : CustomFieldClientConfig, IDataErrorInfo
	{
		public CustomFieldClientConfig GetCustomFieldReadDto()
		{
			return this.AsCustomFieldClientConfig();
		}

		public CustomFieldReadExt(CustomFieldClientConfig field)
		{
			// Loads the given field into this wrapper and clears HasUpdates, whereas the
			// parameterless constructor starts with HasUpdates true.
			field.CopyTo(this);
			HasUpdates = false;
		}

		public CustomFieldReadExt()
		{
			HasUpdates = true;
		}

		public string Error { get; set; }

		public string this[string columnName]
		{
			get
			{
				var validationResult = new List<ValidationResult>();
				// Reads the property by name through reflection, validates only that member, and
				// returns null when no rule fails.
				if (!Validator.TryValidateProperty(GetType().GetProperty(columnName).GetValue(this), new ValidationContext(this) { MemberName = columnName }, validationResult))
					return validationResult.First().ErrorMessage;
				return null;
			}
		}

		public bool IsValid()
		{
			// Selects properties that carry Range, Required, StringLength or EmailAddress
			// attributes. The result is true when each yields a blank error, and also when no
			// property is annotated.
			var result = GetType().GetProperties().Where(x =>
					x.GetCustomAttributes(typeof(RangeAttribute), false).SingleOrDefault() != null ||
					x.GetCustomAttributes(typeof(RequiredAttribute), false).SingleOrDefault() != null ||
					x.GetCustomAttributes(typeof(StringLengthAttribute), false).SingleOrDefault() != null ||
					x.GetCustomAttributes(typeof(EmailAddressAttribute), false).SingleOrDefault() != null)
				.Select(x => x.Name).Distinct().ToList().All(propertyName => string.IsNullOrWhiteSpace(this[propertyName]));
			return result;
		}

		public bool HasErrors()
		{
			return !IsValid();
		}
	}
}
