/*
 * Two states; Active is zero and so the default value.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    public enum DiscountStatus
    {
        Active,
        Inactive
    }
}
