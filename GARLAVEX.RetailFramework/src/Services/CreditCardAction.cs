/*
 * Card actions: Charge 0, Cancel 1, Credit 2; Charge is the default.
 */
namespace GARLAVEX.RetailFramework.Services {
	public enum CreditCardAction {
		Charge		= 0,
		Cancel		= 1,
		Credit		= 2
	}
}
