/*
 * Handles an export file store operation by reading the operation's parameters and throwing a
 * service-layer VSFException when they carry the null file store token. With any other token,
 * Execute returns without further work.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.StoreConnector;
using GARLAVEX.StoreConnector.Processes;

namespace GARLAVEX.StoreConnector.Operations
{
	public class ExportFileStoreHandler : OperationHandler
	{
		public ExportFileStoreHandler(CCheckOut checkOut, CSiteOp siteOp, BrokerEngine broker, CentralProtocol protocol, bool isInitializing )
			: base (checkOut, siteOp, broker, protocol, isInitializing )
		{
		}

		public override void Execute()
		{
			CentralParameters parms = new CentralParameters(_siteOp.Params);
			CentralTokens.FileStore fileStoreToken = parms.FileStoreToken;

			if (fileStoreToken == CentralTokens.FileStore.NullToken)
				throw new VSFException(VSFLayer._3ServiceLayer, "No Export File Store token specified.");
		}
	}
}
