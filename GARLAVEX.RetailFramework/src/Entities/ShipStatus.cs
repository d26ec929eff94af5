/*
 * Shipping states 0 to 2; Open is zero and the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum ShipStatus {
		Open				= 0,
		Shipped				= 1,
		PickedUp			= 2,
	}
}
