/*
 * Four trigger measures numbered 1 to 4; zero has no name.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    public enum DiscountTriggerType
    {
        Amount = 0x0001,
        Weight = 0x0002,
        Points = 0x0003,
        Quantity = 0x0004
    }
}
