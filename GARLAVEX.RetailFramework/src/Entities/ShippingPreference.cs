/*
 * Two preferences; Ship is zero and the default, Pickup is one.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum ShippingPreference {
		Ship				= 0,
		Pickup				= 1
	}
}
