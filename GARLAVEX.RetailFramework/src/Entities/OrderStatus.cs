/*
 * Open 2, Closed 5, Canceled 6; Complete follows as 7, NotPaid as 8.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum OrderStatus {
		Open					= 2,
		Closed					= 5,
		Canceled				= 6,
		Complete,
		NotPaid
	}
}
