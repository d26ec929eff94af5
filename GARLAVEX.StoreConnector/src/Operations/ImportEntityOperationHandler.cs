/*
 * Handles a central entity operation by bringing a payload file into the local queue and applying
 * it to local data through an entity sync process. Execute reuses a non-empty local copy or
 * downloads the file over FTP. It then checks that the entity's sync config allows export, and
 * runs the requested action. The confirm overrides first upload any results file the sync wrote,
 * so the base report carries the sent flag and byte count. Cleanup removes both the payload copy
 * and the results file.
 */
using System;
using System.IO;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.StoreConnector.Processes;

namespace GARLAVEX.StoreConnector.Operations
{
	public class ImportEntityOperationHandler : OperationHandler
	{
        public ImportEntityOperationHandler(CCheckOut checkOut, CSiteOp siteOp, BrokerEngine broker, 
			CentralProtocol protocol, bool isInitializing)
            : base(checkOut, siteOp, broker, protocol, isInitializing)
		{            
		}

        public override void DeleteLocalOpFiles(bool isSuccess)
        {
            // GetLocalFileName throws when PayloadPath is blank, so cleanup fails too if the
            // operation has no payload path.
            ProcessUtils.DeleteProcessedFile(GetLocalFileName(), isSuccess);

            String resultsFilename = GetLocalResultsFileName();
            if (resultsFilename != null)
            {
                ProcessUtils.DeleteProcessedFile(resultsFilename, isSuccess);
            }
        }


        private String GetLocalFileName()
        {
            if ((_siteOp.PayloadPath == null) || (_siteOp.PayloadPath.Length == 0))
            {
                throw new Exception("ServiceBroker - Pathname was blank on central service request");
            }
            else
            {
                // Only the file name part of the central path is kept; for example a payload path
                // ending in items.xml becomes items.xml.e in the InQueue folder.
                string fileName = Path.Combine(MachineConfig.Current.InQueue, Path.GetFileName(_siteOp.PayloadPath));
                fileName += ".e";
                return fileName;
            }   
        }

        private String GetLocalResultsFileName()
        {
            // A blank ResultsPath means no results file is expected, and null makes callers skip
            // it.
            if ((_siteOp.ResultsPath == null) || (_siteOp.ResultsPath.Length == 0))
            {
                return null;
            }
            else
            {
                string fileName = Path.Combine(MachineConfig.Current.OutQueue, Path.GetFileName(_siteOp.ResultsPath));
                fileName += ".e";
                return fileName;
            }  
        }

        /// <summary>
        /// Uploads the results file to ResultsPath only if it exists and is non-empty; any error is
        /// logged, not thrown, and leaves the sent flag false.
        /// </summary>
        private void SendResultsFile()
        {
            try
            {
                String localFileName = GetLocalResultsFileName();

                if (localFileName != null && File.Exists(localFileName))
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(localFileName);
                    if (fi != null && fi.Length > 0)
                    {
                        // This replaces the downloaded byte count, so NumBytesTransferred then
                        // reports the results file size.
                        _numBytes = fi.Length;
                        _protocol.FtpClient.SendFile(localFileName, _siteOp.ResultsPath);
                        isResultsFileSent = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(LogCategory.ServiceBroker, ex, "SendResultsFile");
                isResultsFileSent = false;
            }
        }

        public override void ConfirmOperationSuccess(CSiteOp siteOp, String result)
        {
            // Sending first lets base.ConfirmOperationSuccess report the current isResultsFileSent
            // and byte values.
            SendResultsFile();
            base.ConfirmOperationSuccess(_siteOp, result);
        }

        public override void ConfirmOperationFail(CSiteOp siteOp, String result)
        {
            SendResultsFile();
            base.ConfirmOperationFail(_siteOp, result);
        }

		public override void Execute()
		{
			bool isFinished = false;
			EntitySyncProcess process = null;
			// Throws a FormatException if the checkout's CentralTime text cannot be parsed.
			DateTime centralTime = DateTime.Parse(_checkOut.CentralTime);
			String localFileName = GetLocalFileName();
			IsRetryNeeded = false;
			
			// Download central file
			//
			_numBytes = 0;
			// A non-empty file left in the queue by an earlier attempt is reused instead of
			// downloaded again.
			if (File.Exists(localFileName))
			{
				System.IO.FileInfo fi = new System.IO.FileInfo(localFileName);
				if (fi != null)
				{
					_numBytes = fi.Length;
				}                
			}
			// With no local data and zero Records nothing is fetched, _numBytes stays 0 and the
			// method returns without importing.
			if (_numBytes == 0 && _siteOp.Records > 0) // Actually have to download file from FTP
				_numBytes = _protocol.FtpClient.ReceiveFile(localFileName, 
                                                            _siteOp.PayloadPath);

			// Import this data into the local database.
			if (_numBytes > 0)
			{
				EntitySyncConfig config = BrokerProfile.Current.GetEntitySyncConfig(Parameters.EntityToken.ToString());

				// Direction is tested as flags; either Export or ExportHeaders is enough to build
				// a process, otherwise the exception below is thrown.
				if ((config!=null) && 
						((config.Direction & (SyncDir.Export | SyncDir.ExportHeaders)) != 0))
				{
					process = EntitySyncProcess.CreateProcess(Broker, SiteOperation, 
						config, Parameters.SyncOwnerToken, centralTime, _protocol.TimeDifference);
				}
				
				if (process != null)
				{
					String resultsMsg = null;
					// Update and Refresh run the download sync between the process's before and
					// after hooks; Delete calls ImportDeletedEntities without the hooks.
					switch (Parameters.ActionToken)
					{
						case CentralTokens.Actions.Update:
							process.OnBeforeDownloadSync();
							isFinished = process.ProcessDownloadObjects( 
                                DataSyncType.Update, localFileName, GetLocalResultsFileName() );
							process.OnAfterDownloadSync();
							break;
						case CentralTokens.Actions.Refresh:
							process.OnBeforeDownloadSync();
							isFinished = process.ProcessDownloadObjects(
                                DataSyncType.Refresh, localFileName, GetLocalResultsFileName() );
							process.OnAfterDownloadSync();
							break;
						case CentralTokens.Actions.Delete:
							isFinished = process.ImportDeletedEntities( 
                                localFileName, GetLocalResultsFileName() );
							break;
						default:
							throw new VSFException(VSFLayer.Business, String.Format(
                                "Central requested an unknown Action {0} for {1}!", 
                                Parameters.ActionToken, Parameters.EntityToken.ToString()));
					}


					// resultsMsg is never assigned in the switch, so this notification is not
					// raised.
					if (resultsMsg != null)
					{
						this.Broker.RaiseEventNotification(BrokerEventType.Information, resultsMsg);
					}
				}
				else
				{
					throw new VSFException( VSFLayer.Business, String.Format(
                        "Central requested an export for an entity ({0}) not supported by this broker.", 
                        Parameters.EntityToken.ToString()));
				}

				// An unfinished run always throws, but only an Update asks for a retry; an
				// unfinished Refresh or Delete only fails.
				if (!isFinished)
				{
					// if it wasn't finished, make sure we queue up for another run
					if (Parameters.ActionToken == CentralTokens.Actions.Update)
					{
						this.IsRetryNeeded = true;
					}

					throw new VSFApplicationException("Not all entities downloaded.  Operation will be requeued.");
				}
			}

			return;
		}

	}
}
