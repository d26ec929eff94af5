using System.Data;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.AppConnectors.RMS
{
    /// <summary>
    /// Provides query capabilities specifically for the physical inventory entity.
    /// </summary>
    public class PhysicalInventoryMapper : DBEntityMapper, IPhysicalInventoryQuery
    {
        /// <summary>
        /// Initializes a new instance of the PhysicalInventoryMapper class.
        /// </summary>
        public PhysicalInventoryMapper()
            : base(typeof(PhysicalInventory))
        {
        }

        /// <summary>
        /// Returns a list of all physical inventories.
        /// </summary>
        /// <param name="properties">Properties to be retrieved.</param>
        /// <param name="pageNum">Page number of records to be retrieved.</param>
        /// <param name="pageSize">Number of records to be returned.</param>
        /// <returns>A dataset matching the names of the properties for which the values were requested.</returns>
        public DataSet QueryAllPhysicalInventories(string[] properties, int pageNum, int pageSize)
        {
            DBEntityMapCriteria criteria = new DBEntityMapCriteria(this);

            string cmdText = criteria.BuildSelectStatement(properties);

            return PerformQuery(cmdText, properties, pageNum, pageSize);
        }

        /// <summary>
        /// Returns a list of all open physical inventories.
        /// </summary>
        /// <param name="properties">Properties to be retrieved.</param>
        /// <param name="pageNum">Page number of records to be retrieved.</param>
        /// <param name="pageSize">Number of records to be returned.</param>
        /// <returns>A dataset matching the names of the properties for which the values were requested.</returns>
        public DataSet QueryOpenPhysicalInventories(string[] properties, int pageNum, int pageSize)
        {
            DBEntityMapCriteria criteria = new DBEntityMapCriteria(this,
                                                "InventoryStatus",                // Property named in entity
                                                (int)PhysicalInventory.Status.Open,// Value to search for
                                                "InventoryStatus");               // Property named in db

            string cmdText = criteria.BuildSelectStatement(properties);

            return PerformQuery(cmdText, properties, pageNum, pageSize);
        }
    }
}
