using System.Collections;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.AppConnectors.RMS
{
    /// <summary>
    /// Provides query capabilities specifically for the purchase order line entity.
    /// </summary>
    public class PurchaseOrderLineMapper : DBEntityMapper, IPurchaseOrderLineQuery
    {
        public PurchaseOrderLineMapper()
            : base( typeof(PurchaseOrderLine))
        {
        }

        #region IPurchaseOrderLineQuery Members

        /// <summary>
        /// Searches for purchase order lines that are related to a specific purchase order.
        /// </summary>
        /// <param name="id">The purchase order identifier.</param>
        /// <returns>A collection of matching lines.</returns>
        public ArrayList QueryLinesForPurchaseOrderId(BusinessId id)
        {
            DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, "PurchaseOrderId", id);

            ArrayList arrayList = base.Search(criteria);

            return arrayList;
        }

        /// <summary>
        /// Searches for a purchase order line that are related to a specific purchase order and item.
        /// </summary>
        /// <param name="id">The purchaseOrder identifier</param>
        /// <param name="itemId">The item identifier</param>
        /// <returns>The matching line.</returns>
        public Entity QueryPurchaseOrderLineFromItemId(BusinessId id, BusinessId itemId)
        {
            DBEntityMapCriteria criteria = new DBEntityMapCriteria(this);
            criteria.AddSearchCriteria("PurchaseOrderId", id);
            criteria.AddSearchCriteria("ItemId", itemId);

            Entity line = null;
            ArrayList arrayList = base.Search(criteria);
            if (arrayList.Count > 0)
            {
                line = (Entity)arrayList[0];
            }

            return line;
        }

        /// <summary>
        /// Searches for a purchase order line that are related to a specific purchase order and lookup code.
        /// </summary>
        /// <param name="id">The purchaseOrder identifier</param>
        /// <param name="lookupCode">The item lookupCode</param>
        /// <returns>The matching line.</returns>
        public Entity QueryPurchaseOrderLineFromLookupCode(BusinessId id, BusinessString lookupCode)
        {
            Product poductEntity = BusinessRegistry.Factory.LoadByDomainId<Product>(lookupCode);
            if (poductEntity == null)
            {
                return null;
            }

            Entity line = QueryPurchaseOrderLineFromItemId(id, poductEntity.Id);
            return line;
        }
        #endregion
    }
}
