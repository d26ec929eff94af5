/*
 * Ten reason kinds, explicit values 0 to 9, covering inventory returns, adjustments, discounts,
 * drops and payouts.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum ReasonCodeType {
		ReturnToMainInventory				= 0,
		ReturnToOfflineInventory			= 1,
		ManualInventoryAdjustment			= 2,
		OfflineInventoryAdjustment			= 3,
		CustomerDiscount					= 4,
		NoSale								= 5,
		TaxChange							= 6,
		AccountAdjustment					= 7,
		Drop								= 8,
		Payout								= 9,
	}
}
