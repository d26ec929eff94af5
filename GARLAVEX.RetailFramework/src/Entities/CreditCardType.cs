/*
 * Card brands 1 to 4; Unknown is zero, the default value.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum CreditCardType {
		Unknown					= 0,
		Visa					= 1,
		MasterCard				= 2,
		AmericanExpress			= 3,
		Discover				= 4
	}
}
