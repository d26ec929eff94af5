/*
 * Ten award kinds numbered 1 to 10; ResetPoints 0x000A is 10, and the default zero matches no
 * member.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    public enum DiscountAwardType
    {
        PurchaseAmount = 0x0001,
        PurchasePercent = 0x0002,
        PurchaseQuantity = 0x0003,
        ShippingAmount = 0x0004,
        ShippingPercent = 0x0005,
        AmountPerDollar = 0x0006,
        PointsPerDollar =0x0007,
        TotalPoints = 0x0008,
        PurchasePrice = 0x0009,
        ResetPoints = 0x000A
    }
}
