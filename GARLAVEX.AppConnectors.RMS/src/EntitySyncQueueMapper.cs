/*
 * Finds sync queue rows whose NextAttempt time has passed and loads each row's EntitySyncQueue
 * through the business factory. The SQL reads only ids, and each entity is loaded by id, so each
 * ready row costs one further load. The method always returns a list and never null.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using System.Collections.Generic;

namespace GARLAVEX.AppConnectors.RMS
{

	internal class EntitySyncQueueMapper : DBEntityMapper, IEntitySyncQueueQuery
	{
		#region Constructor
		public EntitySyncQueueMapper() : base(typeof(EntitySyncQueue)) {}
		#endregion

		public List<EntitySyncQueue> GetReadyOps()
		{
			List<EntitySyncQueue> retval = null;
			// Starts as an empty list so that a missing or empty result set still returns an empty
			// list.
			retval = new List<EntitySyncQueue>(0);

			using (DataAccess da = new DataAccess())
			{
				// The cutoff is local DateTime.Now, formatted with invariant culture to
				// millisecond precision, and the comparison is strict: a row due at exactly this
				// millisecond waits for the next call.
				DataSet ds = da.ExecuteDataSet(string.Format(CultureInfo.InvariantCulture, "SELECT id FROM garlavex_EntitySyncQueue WHERE NextAttempt < '{0:yyyy-MM-ddTHH:mm:ss.fff}'",DateTime.Now));

				if (ds != null
					&& ds.Tables != null
					&& ds.Tables.Count > 0
					&& ds.Tables[0].Rows != null)
				{
					retval = new List<EntitySyncQueue>(ds.Tables[0].Rows.Count);
					foreach (DataRow row in ds.Tables[0].Rows)
					{
						BusinessId entityId = new BusinessId((int)row["id"]);
						EntitySyncQueue queue = BusinessRegistry.Factory.Load<EntitySyncQueue>(entityId);
						// Rows whose entity fails to load are skipped, so the list can be shorter
						// than the row count.
						if (queue != null)
						{
							retval.Add(queue);
						}
					}
				}
			}

			return retval;
		}
	}
}
