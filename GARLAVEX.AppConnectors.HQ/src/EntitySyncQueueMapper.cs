/*
 * Finds entity sync queue entries whose next attempt time has passed and loads each one as an
 * EntitySyncQueue business object. GetReadyOps first reads only the matching ids from
 * garlavex_EntitySyncQueue, then loads each entity through BusinessRegistry.Factory.
 */
namespace GARLAVEX.AppConnectors.HQ
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Collections.Generic;
    using System.Globalization;

    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.DB;
    using GARLAVEX.RetailFramework.Entities;
    using GARLAVEX.RetailFramework.Logging;
    using GARLAVEX.RetailFramework.BusinessTypes;

    internal class EntitySyncQueueMapper : DBEntityMapper, IEntitySyncQueueQuery
    {
        public EntitySyncQueueMapper(): base( typeof(EntitySyncQueue) )
        {
        }

        public List<EntitySyncQueue> GetReadyOps()
        {
            List<EntitySyncQueue> result = null;
            result = new List<EntitySyncQueue>(0);
            
            using (DataAccess data = new DataAccess())
            {
                // The current local time is formatted with the invariant culture to millisecond
                // precision, so the text does not vary with the thread's culture; the strict
                // less-than excludes entries due exactly now.
                DataSet ds = data.ExecuteDataSet(String.Format("SELECT id FROM garlavex_EntitySyncQueue WHERE NextAttempt < '{0}'", System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)));
                if (ds != null && ds.Tables != null && ds.Tables.Count > 0 && ds.Tables[0].Rows != null)
                {
                    result = new List<EntitySyncQueue>( ds.Tables[0].Rows.Count );
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        BusinessId id = new BusinessId((int)row["id"]);
                        EntitySyncQueue ioq = (EntitySyncQueue)BusinessRegistry.Factory.Load<EntitySyncQueue>( id );
                        
                        // A null from the factory is left out of the result; with no rows or no
                        // table, the method returns an empty list, never null.
                        if (ioq != null)
                            result.Add( ioq );
                    }
                }
            }
            return result;
        }
    }
}
