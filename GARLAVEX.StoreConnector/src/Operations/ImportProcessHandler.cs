/*
 * Runs the central process named by the /Process switch of a site operation. Only Registration is
 * handled, by an ImportCustomerRegistrations built with this handler's protocol. Any other token,
 * including a missing switch, throws.
 */
using System;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.StoreConnector.Processes;

namespace GARLAVEX.StoreConnector.Operations
{
	// 2.0.4334.0
	public class ImportProcessHandler : OperationHandler
	{
		public ImportProcessHandler(CCheckOut checkOut, CSiteOp siteOp, BrokerEngine broker, CentralProtocol protocol, bool isInitializing)
			: base(checkOut, siteOp, broker, protocol, isInitializing)
		{
		}

		public override void Execute()
		{
			CentralProcess process = null;

			// Initialize
			CentralParameters centralParam = new CentralParameters(_siteOp.Params);

			switch(centralParam.ProcessToken)
			{
                case CentralTokens.Processes.Registration:
					process = new ImportCustomerRegistrations(_protocol, true);
					break;

				default:
					throw new VSFException(VSFLayer.BusinessApplication, String.Format("ServiceBroker - Unhandled process name {0} specified", centralParam.ProcessToken.ToString()));
			}

			// Execute
			if(process != null)
				process.Execute(_siteOp);
		}
    }
}
