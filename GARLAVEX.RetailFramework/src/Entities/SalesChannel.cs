/*
 * Channels 0 to 6; MaxChannels is 7, the count of those before it.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum SalesChannel {
		POS				= 0,
		WebStore		= 1,
		Phone			= 2,
		Kiosk			= 3,
		Club			= 4,
		Event			= 5,
		Other			= 6,
		MaxChannels		= 7,
	}
}
