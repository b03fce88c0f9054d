using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RalreLia.Shared.Assets
{
	public static class StringHelper
	{
		/// <summary>
		/// Adds a space before each capital after the first character, e.g. "AppStatus" with
		/// toLower true gives "App status". Null or empty input throws.
		/// </summary>
		public static string DisplayCamelCaseString(string camelCase, bool toLower = false)
		{
            List<char> result = new() { camelCase[0] };
			foreach (var c in camelCase.Skip(1))
			{
				if (char.IsUpper(c))
				{
					result.Add(' ');
					result.Add(toLower ? char.ToLower(c) : c);
				}
				else
				{
					result.Add(c);
				}
			}
			return new string(result.ToArray());
		}

		/// <summary>
		/// Returns 32 uppercase hex characters, while GetSha256Signature returns 64 lowercase ones,
		/// so the two outputs differ in case as well as length.
		/// </summary>
		public static string GetMd5Signature(this string input)
		{
            MD5 md5 = MD5.Create();
            byte[] inputBytes = Encoding.ASCII.GetBytes(input);
			byte[] hash = md5.ComputeHash(inputBytes);

			StringBuilder sb = new();
			for (int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("X2"));
			}

			md5.Dispose();
			return sb.ToString();
		}

		public static string GetSha256Signature(this string input)
		{
			using (SHA256 sha256Hash = SHA256.Create())
			{
				// Convert input string to a byte array and compute the hash.
				byte[] data = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

				// Create a new StringBuilder object.
				StringBuilder sBuilder = new();

				// Convert the byte array to string format.
				for (int i = 0; i < data.Length; i++)
				{
					sBuilder.Append(data[i].ToString("x2")); // "x2" for hexadecimal
				}

				// Return the hexadecimal string.
				return sBuilder.ToString();
			}
		}
	}
}
