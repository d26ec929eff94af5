/*
 * Gift card actions numbered 0 to 3: activate, credit, debit, balance.
 */
namespace GARLAVEX.RetailFramework.Services {
	public enum GiftCardAction {
		Activate		= 0,
		Credit			= 1,
		Debit			= 2,
		Balance			= 3
	}
}
