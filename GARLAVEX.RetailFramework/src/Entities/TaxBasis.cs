/*
 * Tax bases: PerItem is zero and the default, PerCustomer is one.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum TaxBasis {
		PerItem				= 0,
		PerCustomer			= 1
	}
}
