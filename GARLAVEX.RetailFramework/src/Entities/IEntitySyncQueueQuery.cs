/*
 * Returns the sync queue entries ready to process as a list.
 */
using System.Collections.Generic;

namespace GARLAVEX.RetailFramework.Entities
{
	public interface IEntitySyncQueueQuery
	{
		List<EntitySyncQueue> GetReadyOps();
	}
}
