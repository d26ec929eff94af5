/*
 * Explicit values 0 to 5, then Retail 6, Normal 7, Account 8.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum OrderType {
		SalesOrder				= 0,
		PurchaseOrder			= 1,
		WorkOrder				= 2,
		Other					= 3,
		Quote					= 4,
		Return					= 5,
		Retail,
		Normal,
		Account
	}
}
