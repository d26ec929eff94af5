using System.Text.RegularExpressions;

namespace GARLAVEX.RetailFramework
{
	public class ValidateUtil
	{
		/// <summary>
		/// Checks whether the provided email adress is valid
		/// </summary>
		public static bool EmailAddress(string emailAddress)
		{
			return Regex.IsMatch(emailAddress, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$");
		}
	}
}
