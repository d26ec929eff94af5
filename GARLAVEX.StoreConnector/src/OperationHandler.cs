/*
 * Gives the shared state and reporting steps for one central site operation, and a factory that
 * picks a concrete handler for it. A handler captures the checkout, the operation, its parsed
 * parameters, the protocol and a start time when it is built. Subclasses do the work in Execute
 * and may override file cleanup and results processing. Confirm calls first delete local files,
 * then report the outcome through the protocol along with elapsed seconds and byte count. Close
 * calls finish the operation on the protocol side.
 */
using System;
using GARLAVEX.RetailFramework;

using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Logging;

using GARLAVEX.StoreConnector.Processes;

using GARLAVEX.StoreConnector.Operations;


namespace GARLAVEX.StoreConnector
{
	/// <summary>
	/// Subclasses set _numBytes and isResultsFileSent while running; the confirm methods read both
	/// when reporting.
	/// </summary>
	public abstract class OperationHandler : BusinessProcess
	{
        private BrokerEngine broker;
		
		protected CCheckOut _checkOut;
		protected CSiteOp _siteOp;
        private CentralParameters parameters;
		protected CentralProtocol _protocol;
		protected long _numBytes;
		protected DateTime _startTime;
		protected bool isRetryNeeded;
        private bool isInitializing;
        protected bool isResultsFileSent;

		public  OperationHandler(
            CCheckOut checkOut, 
            CSiteOp siteOp, 
            BrokerEngine broker, 
			CentralProtocol protocol,
            bool isInitializing)
		{
            this.broker = broker;
			_checkOut = checkOut;
			_siteOp = siteOp;
            // Parameters are parsed once here from siteOp.Params, so later changes to the
            // operation's Params are not seen through Parameters.
            parameters = new CentralParameters(siteOp.Params);
			_protocol = protocol;
			_numBytes = 0;
			// ElapsedTime counts from this moment, so it includes any download and import time in
			// Execute.
			_startTime = DateTime.Now;
            this.isInitializing = isInitializing;
		}

        protected virtual void ProcessResultsFile() 
        {            
            // do nothing
        }

        public virtual void DeleteLocalOpFiles(bool isSuccess)
        {
            // do nothing
        }  

        public virtual void ConfirmOperationSuccess(CSiteOp siteOp, String result)
        {
            // Files are deleted with isSuccess true before reporting; this method reports the
            // handler's own _siteOp, not the siteOp argument.
            DeleteLocalOpFiles(true);
            _protocol.ConfirmOperationSuccess(_siteOp, result, isResultsFileSent, ElapsedTime, NumBytesTransferred);
            return;
        }

        public virtual void ConfirmOperationFail(CSiteOp siteOp, String result)
        {
            // Same order as the success path, but deletion is told the operation failed.
            DeleteLocalOpFiles(false);
            _protocol.ConfirmOperationFail(_siteOp, result, isResultsFileSent, ElapsedTime, NumBytesTransferred);
            return;
        }

        public virtual void CloseOperationSuccess(CSiteOp siteOp, String result)
        {
            // Results processing runs before the protocol close; unlike the confirm methods, the
            // close calls pass the siteOp argument through.
            ProcessResultsFile();
            _protocol.CloseOperationSuccess(siteOp);
            return;
        }

        public virtual void CloseOperationFail(CSiteOp siteOp, String result)
        {
            _protocol.CloseOperationFail(siteOp, result);
            return;
        }

        public bool IsInitializing
        {
            get { return isInitializing; }
        }
		
		public bool IsRetryNeeded
		{
			get { return isRetryNeeded; }
			set { isRetryNeeded = value; }
		}

        public CentralParameters Parameters
        {
            get { return parameters; }
        }

        public CSiteOp SiteOperation
        {
            get { return _siteOp; }
        }

		public long NumBytesTransferred
		{
			get { return _numBytes; }
		}

        public IServiceBroker Broker
        {
            get { return broker; }
        }

        	
        /// <summary>
        /// Truncated to whole seconds since construction; for example 90.7 seconds gives 90.
        /// </summary>
        public int ElapsedTime
        {
            get
            {
                TimeSpan span = DateTime.Now.Subtract(_startTime);
                return (int)span.TotalSeconds;
            }
        }


        /// <summary>
        /// Maps the operation's token to a handler; unknown tokens, and file-store tokens the
        /// current profile does not handle, end in the same exception.
        /// </summary>
        public static OperationHandler CreateHandler(CCheckOut checkOut, CSiteOp siteOp, BrokerEngine broker, 
            CentralProtocol protocol, bool isInitializing)
        {
            OperationHandler handler = null;
            CentralTokens.Operations operation = CentralTokens.ConvertToOperationsToken(siteOp.Operation);
            bool throwUnrecognized = false;

            switch (operation)
            {
                // Export_Entity is served by ImportEntityOperationHandler and Import_Entity by
                // ExportEntityOperationHandler.
                case CentralTokens.Operations.Export_Entity:
                    handler = new ImportEntityOperationHandler(checkOut, siteOp, broker, protocol, isInitializing);
                    break;
                case CentralTokens.Operations.Import_Entity:
                    handler = new ExportEntityOperationHandler(checkOut, siteOp, broker, protocol, isInitializing);
                    break;
                case CentralTokens.Operations.Export_FileStore:
                    // File-store transfers are accepted only when the current broker profile lists
                    // the matching transfer process.
                    if (BrokerProfile.Current.IsProcessHandled(TransferProcessType.ExportFileStores))
                    {
                        handler = new ExportFileStoreHandler(checkOut, siteOp, broker, protocol, isInitializing);
                    }
                    else
                    {
                        throwUnrecognized = true;
                    }
                    break;
                case CentralTokens.Operations.Import_FileStore:
                    if (BrokerProfile.Current.IsProcessHandled(TransferProcessType.ImportFileStores))
                    {
                        handler = new ImportFileStoreHandler(checkOut, siteOp, broker, protocol, isInitializing);
                    }
                    else
                    {
                        throwUnrecognized = true;
                    }
                    break;
                case CentralTokens.Operations.Import_Process:
                    handler = new ImportProcessHandler(checkOut, siteOp, broker, protocol, isInitializing);
                    break;
                default:
                    throwUnrecognized = true;
                    break;
            }

            // The message holds both the raw operation text and the token it converted to.
            if (throwUnrecognized)
                throw new VSFException(VSFLayer.Business, String.Format("Central operation wasn't recognized.  Operation={0} converted as {1}.", 
                    siteOp.Operation, operation.ToString()));

            return handler;
            
        }
		
	}
}
