/*
 * Card entry modes; Manual is zero and the default, Swiped one.
 */
namespace GARLAVEX.RetailFramework.Services
{
	public enum FinancialCardEntryMode
	{
		Manual,
		Swiped
	}
}
