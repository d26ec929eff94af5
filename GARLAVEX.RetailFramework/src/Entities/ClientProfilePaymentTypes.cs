/*
 * Bit flags; CreditCard | PayPal gives 9, and None is zero.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	[System.Flags]
	public enum ClientProfilePaymentTypes {
		None						= 0x000,
		CreditCard					= 0x0001,
		GiftCard					= 0x0002,
		Checking					= 0x0004,
		PayPal						= 0x0008
	}
}
