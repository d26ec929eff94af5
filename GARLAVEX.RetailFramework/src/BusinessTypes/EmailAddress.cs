/*
 * Carries an email address as a BusinessString value and adds only constructors.
 */
namespace GARLAVEX.RetailFramework.BusinessTypes
{
	public class EmailAddress : BusinessString
	{
		[System.Diagnostics.DebuggerStepThrough]
		public EmailAddress() : base()
		{
		}

		[System.Diagnostics.DebuggerStepThrough]
		public EmailAddress(string emailAddress): base(emailAddress)
		{
		}

		/// <summary>
		/// Copying from null passes null to the base constructor.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public EmailAddress(EmailAddress address):base( address == null ? null : address.Value)
		{
		}
	}
}
