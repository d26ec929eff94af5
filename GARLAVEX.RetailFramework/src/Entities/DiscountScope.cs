/*
 * Three scopes numbered 0 to 2; AllCustomers is the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum DiscountScope
	{
		AllCustomers,
		LoyaltyProgram,
		DiscountCoupon,
	}
}
