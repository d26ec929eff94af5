/*
 * Three trigger targets numbered 1 to 3; zero matches no member.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    public enum DiscountTriggerTarget
    {
        SingleOrder = 0x0001,
        SameProduct = 0x0002,
        AnyProduct = 0x0003
    }
}
