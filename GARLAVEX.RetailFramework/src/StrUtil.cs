using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework
{
	/// <summary>
	/// String helpers the entities use for names and addresses.
	/// </summary>
	public static class StrUtil
	{
		/// <summary>
		/// Null and empty compare equal; otherwise a case-insensitive comparison.
		/// </summary>
		public static bool Compare(string a, string b)
		{
			return String.Compare(a ?? String.Empty, b ?? String.Empty, StringComparison.OrdinalIgnoreCase) == 0;
		}

		public static string Copy(string value)
		{
			return value == null ? null : String.Copy(value);
		}

		public static string SafeString(string value)
		{
			return value == null ? String.Empty : value.Trim();
		}

		/// <summary>
		/// Adds a space to non-empty text, after the separator when one is given.
		/// </summary>
		public static string AddTrailingSpace(string value)
		{
			return AddTrailingSpace(value, String.Empty);
		}

		public static string AddTrailingSpace(string value, string separator)
		{
			if (String.IsNullOrEmpty(value))
			{
				return String.Empty;
			}
			return value + separator + " ";
		}

		public static void RemoveTrailingNewLine(ref string value)
		{
			if (value != null)
			{
				value = value.TrimEnd('\r', '\n');
			}
		}

		public static BusinessString CreateFullName(string firstName, string lastName)
		{
			return new BusinessString((SafeString(firstName) + " " + SafeString(lastName)).Trim());
		}

		/// <summary>
		/// The last word is the last name, the rest the first name.
		/// </summary>
		public static void SplitFullName(string fullName, out BusinessString firstName, out BusinessString lastName)
		{
			string first;
			string last;
			SplitFullName(fullName, out first, out last);
			firstName = new BusinessString(first);
			lastName = new BusinessString(last);
		}

		public static void SplitFullName(string fullName, out string firstName, out string lastName)
		{
			string name = SafeString(fullName);
			int space = name.LastIndexOf(' ');
			if (space < 0)
			{
				firstName = String.Empty;
				lastName = name;
			}
			else
			{
				firstName = name.Substring(0, space).Trim();
				lastName = name.Substring(space + 1);
			}
		}
	}
}
