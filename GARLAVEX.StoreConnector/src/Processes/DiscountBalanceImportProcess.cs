/*
 * Imports discount balances from central and ignores any record that lacks a customer or product
 * id. Such records are traced, marked with a warning that names the missing dependency and
 * reported as handled. All other records go through the base download handling.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector.Processes
{
	public class DiscountBalanceImportProcess : DownloadOnlySyncProcess
	{
		protected override bool ProcessDownloadObject( DataSyncType syncType, BusinessObject centralObject )
		{
            CustomerRuleAssoc discountBalance = centralObject as CustomerRuleAssoc;

			// The customer id is checked first, so a record missing both ids reports only
			// "Customer".
			if( RetailFramework.BusinessTypes.BusinessType.IsNull(discountBalance.CustomerId) )
			{
				Logger.LogTrace(LogCategory.ServiceBroker,
					"DiscountBalanceImportProcess.ImportObject",
					"Discount balance import with GarlavexId={0} was ignored.  The record did not contain a valid customerId.",
					(int)discountBalance.GarlavexId);

				discountBalance.SetSyncResult( DataSyncResult.Warning, "Dependent entity not found: Customer" );
				// Returns true without passing the record to the base process.
				return true;
			}

			if( RetailFramework.BusinessTypes.BusinessType.IsNull(discountBalance.ProductId) )
			{
				Logger.LogTrace(LogCategory.ServiceBroker,
					"DiscountBalanceImportProcess.ImportObject",
					"Discount balance import with GarlavexId={0} was ignored.  The record did not contain a valid productId.",
					(int)discountBalance.GarlavexId);

				discountBalance.SetSyncResult( DataSyncResult.Warning, "Dependent entity not found: Product" );
				return true;
			}

			return base.ProcessDownloadObject(syncType, centralObject);
		}
	}
}
