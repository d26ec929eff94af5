/*
 * Builds the SalesTransaction for a sales order from that order's id.
 */
using GARLAVEX.RetailFramework.Data;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public interface ISalesTransactionQuery
	{
		SalesTransaction GetSalesOrderTransactionFromOrderId(BusinessId orderId);
	}
}
