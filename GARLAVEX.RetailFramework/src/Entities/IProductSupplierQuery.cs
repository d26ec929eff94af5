/*
 * Finds one product-supplier entity for a given supplier, by product id or by lookup code.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public interface IProductSupplierQuery
	{
		Entity QueryProductSupplierByProductId(
			BusinessId SupplierId,
			BusinessId ProductId);

		Entity QueryProductSupplierByLookup(
			BusinessId SupplierId, 
			BusinessString LookupCode);
	}
}
