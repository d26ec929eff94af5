/*
 * Purchase order DataSets: open orders, closed orders with an order string, and one order at a
 * detail level.
 */
using System.Data;

namespace GARLAVEX.RetailFramework.Entities {
	public interface IPurchaseOrderQuery {

		DataSet QueryOpenPurchaseOrders(string[] properties);

		DataSet QueryClosedPurchaseOrders(string[] properties, string order);

		DataSet QueryPurchaseOrderData(string[] properties, BusinessTypes.BusinessId purchaseOrderId, int detailLevel);
	}
}
