/*
 * Three rule kinds numbered 1 to 3; default zero matches no member.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    public enum DiscountRuleType
    {
        SingleOrderDiscount = 0x0001,
        PurchaseHistoryDiscount = 0x0002,
        LoyaltyAccrualRule = 0x0003
    }
}
