/*
 * Looks up the entries of one physical inventory. It returns them as a paged DataSet, an unpaged
 * list or a count, all filtered on PhysicalInventoryId, and the list forms are ordered by Updated.
 * Two lookups first resolve a product from a lookup code or an alias. They then search for that
 * product's entry in the given inventory and return the first match, or null when either the
 * product or the entry is missing.
 */
using System.Collections;
using System.Data;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.AppConnectors.RMS
{
	public class PhysicalInventoryEntryMapper : DBEntityMapper, IPhysicalInventoryEntryQuery
	{
		public PhysicalInventoryEntryMapper() : base (typeof (PhysicalInventoryEntry))
		{
		}

		public DataSet QueryEntriesForPhysicalInventoryId(GARLAVEX.RetailFramework.BusinessTypes.BusinessId id, string[] properties, int pageNum, int pageSize)
		{
			// Filters on the inventory id, oldest update first. The statement is built as text and
			// handed to PerformQuery with the property list and page arguments.
			DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, "PhysicalInventoryId", id.Value);
			criteria.AddOrderCriteria("Updated", OrderDirection.Ascending);
			criteria.AddSearchCriteria("PhysicalInventoryId", id);

			string selectStatement = criteria.BuildSelectStatement();
			return (this.PerformQuery(selectStatement, properties, pageNum, pageSize));
		}

		public int QueryEntryCountForPhysicalInventoryId(GARLAVEX.RetailFramework.BusinessTypes.BusinessId id)
		{
			DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, "PhysicalInventoryId", id.Value);
			// Uses the same filter as the query methods but applies no ordering, since only a
			// count is returned.
			return (base.GetCount(criteria));
		}

		public ArrayList QueryEntriesForPhysicalInventoryId(GARLAVEX.RetailFramework.BusinessTypes.BusinessId id)
		{
			DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, "PhysicalInventoryId", id.Value);
			criteria.AddOrderCriteria("Updated", OrderDirection.Ascending);

			ArrayList entryList = this.Search(criteria);
			return (entryList);
		}
        
        /// <summary>
        /// Returns null at once if no Product has the lookup code as its domain id. In that case
        /// the entry search is never run.
        /// </summary>
        public Entity QueryPhysicalInventoryEntryFromLookupCode(BusinessId id, BusinessString lookupCode)
        {
            // Try and find a Product
            Product product = BusinessRegistry.Factory.LoadByDomainId<Product>(lookupCode);
            if (product == null)
            {
                return null;
            }

			DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, "PhysicalInventoryId", id);
			criteria.AddSearchCriteria("ProductId", product.Id);
			
			ArrayList entryList = this.Search(criteria);

            Entity entity = null;
            // No order criteria is set, so when several entries share the product, which one comes
            // first depends on the search result.
            if (entryList.Count > 0)
            {
                entity = (Entity)entryList[0];
            }
            return entity;

        }

		public Entity QueryPhysicalInventoryEntryFromAlias(GARLAVEX.RetailFramework.BusinessTypes.BusinessId id, GARLAVEX.RetailFramework.BusinessTypes.BusinessString alias)
		{
			// Try and find a Product alias
			ProductAlias productAlias = BusinessRegistry.Factory.Find<ProductAlias>("Alias", alias.ToString());
			if (productAlias == null)
			{
				return null;
			}

			DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, "PhysicalInventoryId", id);
			// The entry is matched by the alias's ProductId, so any alias of a product finds that
			// product's entry.
			criteria.AddSearchCriteria("ProductId", productAlias.ProductId);
			
			ArrayList entryList = this.Search(criteria);

			Entity entity = null;
			if (entryList.Count > 0)
			{
				entity = (Entity)entryList[0];
			}
			return entity;
		}
	}
}
