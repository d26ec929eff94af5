/*
 * Entry lookups within one physical inventory by its id: a paged DataSet of chosen properties, a
 * count, a full ArrayList, or one entry by code or alias.
 */
using System.Data;
using System.Collections;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public interface IPhysicalInventoryEntryQuery
	{
		DataSet QueryEntriesForPhysicalInventoryId(BusinessId id, string[] properties, int pageNum, int pageSize);

		int QueryEntryCountForPhysicalInventoryId(BusinessId id);

		ArrayList QueryEntriesForPhysicalInventoryId(BusinessId id);

		Entity QueryPhysicalInventoryEntryFromLookupCode(BusinessId id, BusinessString lookupCode);

		Entity QueryPhysicalInventoryEntryFromAlias(BusinessId id, BusinessString alias);
	}
}
