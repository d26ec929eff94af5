/*
 * Supplies purchase order listings filtered by POStatus, and a per-order total of received value
 * that can be split by department and category.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using System.Data;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.AppConnectors.HQ
{
    public class PurchaseOrderMapper : DBEntityMapper, IPurchaseOrderQuery
    {
        public PurchaseOrderMapper()
            : base(typeof(PurchaseOrder))
        {
        }

        public DataSet QueryOpenPurchaseOrders(string[] properties)
        {
            DBEntityMapCriteria criteria = new DBEntityMapCriteria(this);
            DBPropertyMap map = FindPropertyMap("POStatus");
            // Open orders are those with POStatus 0 or 1; closed orders are the status 2 rows,
            // sorted by the caller's order.
            DBSearchCriteria search = new DBSearchCriteria(map, SearchOp.In, "(0,1)");
            criteria.AddSearchCriteria(search);
            return GetDataSet(properties, criteria);
        }

        public DataSet QueryClosedPurchaseOrders(string[] properties, string order)
        {
            return GetDataSet(properties, "POStatus", 2, order);
        }

        public DataSet QueryPurchaseOrderData(string[] properties, BusinessId purchaseOrderId, int detailLevel)
        {
            // The same optional columns appear in both the SELECT and the GROUP BY so they stay in
            // step. A detailLevel of 0 gives one total of price times quantity received to date.
            // Level 1 gives one row per department, and 2 or more gives one row per department and
            // category pair.
            string query = string.Format("SELECT sum(poe.price * poe.QuantityReceivedToDate) as Price{0}{1} FROM PurchaseOrderEntry poe JOIN item i ON i.[id] = poe.ItemId WHERE poe.PurchaseOrderID = {2} group by poe.PurchaseOrderID{0}{1}",
                (detailLevel >= 1 ? ", i.departmentId" : ""), (detailLevel >= 2 ? ", i.categoryId" : ""), purchaseOrderId.Value);
            return PerformQuery(query, properties);
        }
    }
}
