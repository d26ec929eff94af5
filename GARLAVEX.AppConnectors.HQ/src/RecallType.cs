/*
 * Names what a recall targets: a transaction for return, repost, void or hold, or an order.
 */
namespace GARLAVEX.AppConnectors.HQ
{
    public enum RecallType
    {
        /// <summary>
        /// As the first member it equals zero, so it is the default value.
        /// </summary>
        None,
        TransactionForReturn,
        TransactionForRepost,
        TransactionForVoid,
        Order,
        TransactionOnHold
    }
}
