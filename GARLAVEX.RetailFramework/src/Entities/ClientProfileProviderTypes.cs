/*
 * Bit flags; PaymentProcessor | ShippingCompliance gives 5, and None zero holds no bits.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	[System.Flags]
	public enum ClientProfileProviderTypes {
		None						= 0x000,
		PaymentProcessor			= 0x0001,
		ShipmentProcessor			= 0x0002,
		ShippingCompliance			= 0x0004,
		ShippingFullfillment		= 0x0008
	}
}
