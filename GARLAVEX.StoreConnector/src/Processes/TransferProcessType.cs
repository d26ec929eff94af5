/*
 * Declares a callback delegate that takes one message string, and numbered transfer process kinds
 * with None as zero.
 */
namespace GARLAVEX.StoreConnector.Processes
{
    public delegate void RaiseBrokerEventDelegate( string msg );

    #region Transfer Process Enumerations

    public enum TransferProcessType
    {
        None = 0,
        ImportFileStores = 1,
        ExportFileStores = 2,
        Registration = 3
    }



    #endregion    

}
