using System;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.AppConnectors.RMS.RMSWrapper;

namespace GARLAVEX.AppConnectors.RMS
{
    /// <summary>
    /// Purchase Order DB Entity Mapper
    /// </summary>
    public class PurchaseOrderMapper : DBEntityMapper, IPurchaseOrderQuery
    {
        // Public Members 
        //***************************************************************************

        /// <summary>
        /// Database Enity Mapper Constructor for RMS PurchaseOrder
        /// </summary>
        public PurchaseOrderMapper()
            : base(typeof(PurchaseOrder))
        {
        }

        /// <summary>
        /// Queries database for open Purchase Orders
        /// </summary>
        /// <param name="properties">Properties to data set for</param>
        /// <returns>Query results in a DataSet</returns>
        public System.Data.DataSet QueryOpenPurchaseOrders(string[] properties)
        {
            // system entity critearia
            DBEntityMapCriteria entityCritearia = new DBEntityMapCriteria(this);
            DBPropertyMap map = FindPropertyMap("POStatus");
            entityCritearia.AddSearchCriteria(new DBSearchCriteria(map, SearchOp.In, "(0,1)"));

            return this.GetDataSet(properties, entityCritearia);
        }

        /// <summary>
        /// Queries database for closed Purchase Orders
        /// </summary>
        /// <param name="properties">Properties to data set for</param>
        /// <param name="order">POs are looked up by this order</param>
        /// <returns>Query results in a DataSet</returns>
        public System.Data.DataSet QueryClosedPurchaseOrders(string[] properties, string order)
        {
            return this.GetDataSet(properties, "POStatus", 2, order);
        }

        /// <summary>
        /// Queries database for available Purchase Orders
        /// </summary>
        /// <param name="properties">Properties to data set for</param>
        /// <param name="purchaseOrderId">The purchase order to query for.</param>
        /// <param name="detailLevel">The detailed level for which to query the purchase order.</param>
        /// <returns>Query results in a DataSet</returns>
        public System.Data.DataSet QueryPurchaseOrderData(string[] properties, GARLAVEX.RetailFramework.BusinessTypes.BusinessId purchaseOrderId, int detailLevel)
        {
            // The RMS Dll does not support opening a purchase order by any RmsOper
            String query = String.Format(
                        @"SELECT sum(poe.price * poe.QuantityReceivedToDate) as Price{0}{1} FROM PurchaseOrderEntry poe JOIN item i ON i.[id] = poe.ItemId WHERE poe.PurchaseOrderID = '{2}' group by poe.PurchaseOrderID{0}{1}",
                        (detailLevel >= 1 ? ", i.departmentId" : ""),
                        (detailLevel >= 2 ? ", i.categoryId" : ""),
                        ("" + purchaseOrderId.Value).Replace("'", "''")
                );

            return this.PerformQuery(query, properties);
        }
    }
}
