/*
 * Static checks for user names and email addresses. The name check uses plain string rules, while
 * the email check maps the domain to ASCII and then applies a simple pattern; any failure returns
 * false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalreLia.Shared.Assets
{
	public class RegexUtilities
	{
		public static bool IsValidUsername(string username)
		{
			if (string.IsNullOrWhiteSpace(username))
			{
				return false;
			}

			try
			{
				if (username.StartsWith(".") || username.StartsWith(" "))
				{
					return false;
				}

				if (username.EndsWith(".") || username.EndsWith(" "))
				{
					return false;
				}

				// Any of these characters anywhere in the name rejects it, e.g. "ann.lee" passes
				// but "ann;lee" fails.
				List<string> badChars = new() { "\"", "[", "]", ":", ";", "|", "=", "+", "*", "?", "<", ">", "/", @"\", ",", };
				if (badChars.Any(c => username.Contains(c)))
				{
					return false;
				}

				// Length is checked last: 63 characters pass and 64 fail.
				if (username.Length > 63)
				{
					return false;
				}

				return true;
			} 
            catch (RegexMatchTimeoutException)
			{ 
                return false; 
            }
        }

		public static bool IsValidEmail(string email)
		{
			if (string.IsNullOrWhiteSpace(email))
			{
				return false;
			}

			try
			{
				// Normalize the domain
				email = Regex.Replace(email, @"(@)(.+)$", DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
			}
			catch (RegexMatchTimeoutException)
			{
				return false;
			}
			catch (ArgumentException)
			{
				return false;
			}

			// IdnMapping.GetAscii turns a Unicode domain into its ASCII form and throws
			// ArgumentException on an invalid one, which the catch above turns into false.
			static string DomainMapper(Match match)
			{
				IdnMapping idn = new();
				var domainName = idn.GetAscii(match.Groups[2].Value);
				return match.Groups[1].Value + domainName;
			}

			try
			{
				return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
			}
			catch (RegexMatchTimeoutException)
			{
				return false;
			}
		}
	}
}
