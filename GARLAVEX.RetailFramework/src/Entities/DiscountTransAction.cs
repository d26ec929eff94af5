/*
 * Six discount transaction actions, numbered zero through five in order.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum DiscountTransAction
	{
		UpdateItemAmount,
		UpdateItemQuantity,
		UpdateLoyaltyAmount,
		UpdateLoyaltyPoints,
		Earn,
		Void
	}
}
