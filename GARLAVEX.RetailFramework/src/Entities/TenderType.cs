/*
 * Tender kinds 0 to 11 with no member at 5; Account 4 precedes FoodStamp 6.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum TenderType {
		Other				= 0,
		Cash				= 1,
		Check				= 2,
		CreditCard			= 3,
		Account				= 4,
		FoodStamp			= 6,
		ECCashCard			= 7,
		Voucher				= 8,
		DebitCard			= 9,
		GiftCard			= 10,
		LoyaltyProgram		= 11
	}
}
