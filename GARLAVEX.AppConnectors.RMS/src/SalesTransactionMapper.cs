using System.Data;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.AppConnectors.RMS
{
    /// <summary>
    /// Provides query capabilities specifically for the sales transaction entity.
    /// </summary>
    public class SalesTransactionMapper : DBEntityMapper, ISalesTransactionQuery
    {
        /// <summary>
        /// Initializes a new instance of the SalesTransactionMapper class.
        /// </summary>
        public SalesTransactionMapper()
            : base( typeof(SalesTransaction))
        {
        }

        /// <summary>
        /// Find the sales transaction that contains the scecified sales order.
        /// </summary>
        /// <param name="orderId">The order number.</param>
        /// <returns>The transaction that contains the sales order if found, null otherwise.</returns>
        public SalesTransaction GetSalesOrderTransactionFromOrderId(BusinessId orderId)
        {
            // Ambient: SalesOrderMapper posts the transaction and looks it up again inside its own
            // database transaction, which a new connection would not see.
            using (DataAccess da = new DataAccess(DbTransactionScope.Ambient))
            {
                DataSet ds = da.ExecuteDataSet(
                    string.Format("SELECT TransactionNumber FROM [TRANSACTION] WHERE RecallType = 4 AND RecallId = {0}",
                    orderId.Value));
                if (ds == null || ds.Tables == null || ds.Tables.Count == 0)
                {
                    return null;
                }
                if (ds.Tables[0].Rows == null || ds.Tables[0].Rows.Count == 0)
                {
                    return null;
                }
                BusinessId transactionId = new BusinessId((int)ds.Tables[0].Rows[0]["TransactionNumber"]);
                if (BusinessId.IsNull(transactionId))
                {
                    return null;
                }
                SalesTransaction transaction = BusinessRegistry.Factory.Load<SalesTransaction>(new GARLAVEX.RetailFramework.BusinessTypes.BusinessId((int)ds.Tables[0].Rows[0]["TransactionNumber"]));
 
                da.Complete();

                return transaction;
            }
        }


    }
}
