/*
 * Payment kinds 0 to 3; CreditCard is zero and the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    public enum PaymentType
    {
        CreditCard = 0,
        GiftCard = 1,
        Checking = 2,
		PayPal	 = 3
    }
}
