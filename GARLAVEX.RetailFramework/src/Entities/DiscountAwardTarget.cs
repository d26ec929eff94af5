/*
 * Targets numbered 1 to 3; the default zero matches no named member.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    public enum DiscountAwardTarget
    {
        OrderTotal = 0x0001,
        SelectedProduct = 0x0002,
        TriggeredProduct = 0x0003

    }
}
