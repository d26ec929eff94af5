/*
 * Sources with values 0, 1 and 2; None is zero and the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    public enum DiscountSource
    {
        None = 0,
        POS = 0x0001,
        GARLAVEX = 0x0002
    }
}
