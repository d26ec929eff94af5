/*
 * Ten payment states, explicit values 0 to 9; Open is the zero default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum PaymentStatus
	{   Open		= 0,
		Pending		= 1,
		Approved	= 2,
		Canceled	= 3,
		Closed		= 4,
		Delivery	= 5,
		Problem		= 6,
		OnOrder		= 7,
		PaidInFull	= 8,
		PaidWithDepositRefunded = 9
    }
}
