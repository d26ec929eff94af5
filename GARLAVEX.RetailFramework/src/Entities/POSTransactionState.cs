/*
 * POS transaction states 0 to 3, with New as the zero default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum POSTransactionState {
		New						= 0,
		Submitted				= 1,
		Problem					= 2,
		Finalized				= 3
	}
}
