/*
 * Gift card entry modes; Manual is zero, the default value.
 */
namespace GARLAVEX.RetailFramework.Services
{
	public enum GiftCardEntryMode
	{
		Manual,
		Swiped
	}
}
