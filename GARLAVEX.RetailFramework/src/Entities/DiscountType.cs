/*
 * Four discount kinds numbered 0 to 3; Amount is the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    public enum DiscountType
    {
        Amount,
        Percent,
        Qty,
        SetPrice
    }
}
