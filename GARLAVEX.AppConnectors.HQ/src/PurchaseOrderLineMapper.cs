/*
 * Queries the lines of one purchase order by PurchaseOrderId, either as a DataSet of chosen
 * properties or as a list of entities. It also finds a single line by item id or by a product
 * lookup code.
 */
using System.Collections;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using System.Data;

namespace GARLAVEX.AppConnectors.HQ
{
    public class PurchaseOrderLineMapper : DBEntityMapper, IPurchaseOrderLineQuery
    {
        public PurchaseOrderLineMapper()
            : base(typeof(PurchaseOrderLine))
        {
        }

        /// <summary>
        /// Only the listed properties are selected and read back into the DataSet.
        /// </summary>
        public DataSet QueryLinesForPurchaseOrderId(BusinessId id, string[] properties)
        {
            DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, "PurchaseOrderId", id);
            string query = criteria.BuildSelectStatement(properties);

            return PerformQuery(query, properties);
        }

        public ArrayList QueryLinesForPurchaseOrderId(BusinessId id)
        {
            DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, "PurchaseOrderId", id);

            ArrayList entities = Search(criteria);
            return entities;
        }

        /// <summary>
        /// Matches both PurchaseOrderId and ItemId and returns the first line found, or null when
        /// none match.
        /// </summary>
        public Entity QueryPurchaseOrderLineFromItemId(BusinessId id, BusinessId itemId)
        {
            DBEntityMapCriteria criteria = new DBEntityMapCriteria(this);
            criteria.AddSearchCriteria("PurchaseOrderId", id);
            criteria.AddSearchCriteria("ItemId", itemId);

            Entity entity = null;
            ArrayList lines = Search(criteria);
            if (lines.Count > 0)
                entity = (Entity)lines[0];
            
            return entity;
        }
        


        /// <summary>
        /// The lookup code is resolved to a Product through LoadByDomainId, and that product's Id
        /// is then searched as the item id. An unknown code gives null.
        /// </summary>
        public Entity QueryPurchaseOrderLineFromLookupCode(BusinessId id, BusinessString lookupCode)
        {
            Product product = BusinessRegistry.Factory.LoadByDomainId<Product>(lookupCode);

            if (product == null)
                return null;
            
            Entity line = QueryPurchaseOrderLineFromItemId(id, product.Id);
            return line;

        }
    }
}
