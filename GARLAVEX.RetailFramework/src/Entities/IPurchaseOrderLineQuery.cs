/*
 * Lines of one purchase order by its id: all as an ArrayList, or one by item id or lookup code.
 */
using System.Collections;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public interface IPurchaseOrderLineQuery 
	{
		ArrayList QueryLinesForPurchaseOrderId(BusinessId id);

		Entity QueryPurchaseOrderLineFromItemId(BusinessId id, BusinessId ItemId);

		Entity QueryPurchaseOrderLineFromLookupCode(BusinessId id, BusinessString lookupCode);
	}
}
