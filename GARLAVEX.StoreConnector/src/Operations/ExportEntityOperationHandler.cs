/*
 * Exports one entity's local data for a central request and processes the results file that
 * central sends back. Execute picks an EntitySyncProcess from the entity's sync config, writes the
 * entity data to a ".e" file in the out-queue, sends it to the payload path by FTP, and then
 * finalises the sync. ProcessResultsFile finds the results file in the in-queue, downloading it if
 * it is missing or empty, and hands it to a sync process of the same kind. Both methods set the
 * inherited _numBytes to the size of the file they handled. DeleteLocalOpFiles removes the
 * out-queue file that Execute builds.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.StoreConnector.Processes;


namespace GARLAVEX.StoreConnector.Operations
{
    // ------------------  EXPORT ENTITY----------------
    public class ExportEntityOperationHandler : OperationHandler
    {
        /// <summary>
        /// Adds no state of its own; every dependency goes to the base handler.
        /// </summary>
        public ExportEntityOperationHandler(CCheckOut checkOut, CSiteOp siteOp, BrokerEngine broker, CentralProtocol protocol, Boolean isInitializing)
            : base(checkOut, siteOp, broker, protocol,isInitializing)
        {  
        }

        /// <summary>
        /// Removes the out-queue file built by Execute and passes the operation's outcome to the
        /// deletion utility.
        /// </summary>
        public override void DeleteLocalOpFiles(bool isSuccess)
        {
            ProcessUtils.DeleteProcessedFile(GetLocalFileName(), isSuccess);
        }


        /// <summary>
        /// Keeps only the file-name part of PayloadPath, so a payload path "data\items.dat" with
        /// out-queue "C:\Q\Out" gives "C:\Q\Out\items.dat.e". A null or empty PayloadPath throws,
        /// which stops Execute before any sync work starts.
        /// </summary>
        private string GetLocalFileName()
        {
            if (_siteOp.PayloadPath == null || _siteOp.PayloadPath.Length == 0)
            {
                throw new Exception("ServiceBroker - Pathname was blank on central service request");
            }

            string localfilename = Path.Combine(
                MachineConfig.Current.OutQueue,
                Path.GetFileName(_siteOp.PayloadPath)
            );

            localfilename += ".e";

            return localfilename;
        }

        /// <summary>
        /// Unlike GetLocalFileName, a blank ResultsPath returns null instead of throwing, and no
        /// suffix is added to the name.
        /// </summary>
        private string GetLocalResultsFileName()
        {
            if (_siteOp.ResultsPath == null || _siteOp.ResultsPath.Length == 0)
            {
                return null;
            }

            string localfilename = Path.Combine(
                MachineConfig.Current.InQueue,
                Path.GetFileName(_siteOp.ResultsPath)
            );
            return localfilename;
        }

        protected override void ProcessResultsFile()
        {
            string localfilename = null;  // Name of local  file that will contain the results.
            EntitySyncProcess entitySyncProcess = null;
            // A CentralTime string that DateTime.Parse cannot read throws here, before any file is
            // touched; the parsed value becomes the check-in time for the sync process.
            DateTime checkinCentralTimeAsLocalTime = DateTime.Parse(_checkOut.CentralTime);

            // Get the local source file name for our local results file.
            localfilename = GetLocalResultsFileName();

            // FIRST - assume the file is already pre-staged...
            //         Have any pre-staged results file(s) on the in-queue?
            //         In this case, just load it from the filesystem and
            //         process it.  We may be recovering operations that 
            //         could not be completed during  previous engine runs.
            _numBytes = 0;
            // File.Exists returns false for a null path, so a blank results path leaves _numBytes
            // at 0.
            if (File.Exists(localfilename))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(localfilename);
                if (fi != null)
                {
                    _numBytes = fi.Length;
                }
            }

            // Otherwise - go get it!
            if (_numBytes == 0 && _siteOp.Records > 0)
            {
                // Downloads only when there is no non-empty local copy and central reports at
                // least one record. A pre-staged file of zero bytes is treated as absent and is
                // fetched again.
                _numBytes = _protocol.FtpClient.ReceiveFile(localfilename, _siteOp.ResultsPath);
            }

            // Got the results...   Process them.
            if (_numBytes > 0)
            {
                // Uses the same rule as Execute: the config must exist and its Direction must have
                // the Import flag. Otherwise the process stays null and the "not supported"
                // exception below is thrown.
                EntitySyncConfig syncConfig = BrokerProfile.Current.GetEntitySyncConfig(Parameters.EntityToken.ToString());
                if (syncConfig != null)
                {
                    if ((syncConfig.Direction & SyncDir.Import) != 0)
                    {
                        entitySyncProcess = EntitySyncProcess.CreateProcess(Broker, SiteOperation, syncConfig,
                            Parameters.SyncOwnerToken, checkinCentralTimeAsLocalTime, _protocol.TimeDifference);
                    }
                }

                if (entitySyncProcess != null)
                {
                    string statusMessage = null;

                    // Update reads the results as Incremental and Refresh reads them as Refresh.
                    // Delete does not read the results file, and any other action throws.
                    switch (Parameters.ActionToken)
                    {
                        case CentralTokens.Actions.Update:
                            entitySyncProcess.ProcessUploadResults(DataSyncType.Incremental, localfilename);
                            break;
                        case CentralTokens.Actions.Refresh:
                            entitySyncProcess.ProcessUploadResults(DataSyncType.Refresh, localfilename);
                            break;
                        case CentralTokens.Actions.Delete:
                            if (statusMessage != null)
                            {
                                Broker.RaiseEventNotification(BrokerEventType.Information, statusMessage);
                            }
                            break;
                        default:
                            throw new VSFException(VSFLayer.Application, String.Format("Central requested an unknown Action {0} for {1}!", 
                                Parameters.ActionToken, Parameters.EntityToken.ToString()));
                    }
                }
                else
                {
                    throw new VSFException(VSFLayer.Application, String.Format("Central results file request for entity ({0}) not supported by this broker.",
                        Parameters.EntityToken.ToString()));
                }
            }  // end got results...

        }  // Process Results File



        /// <summary>
        /// Runs the export in this order: begin the sync, write the local file, send it, and only
        /// then finalise. A failure at any step skips the steps after it.
        /// </summary>
        public override void Execute()
        {
            Boolean allUploaded = true;
            string localfilename = null;  // Name of local  file that will contain the results.
            string importfilename = null;
            DataSyncType syncType = DataSyncType.Incremental;
            EntitySyncProcess entitySyncProcess = null;
            DateTime checkinCentralTimeAsLocalTime = DateTime.Parse(_checkOut.CentralTime);

            try
            {
                // For example, an Update received while the broker is initializing still runs as a
                // full Refresh.
                if (IsInitializing || Parameters.ActionToken == CentralTokens.Actions.Refresh)
                {
                    syncType = DataSyncType.Refresh;
                }
                else
                {
                    syncType = DataSyncType.Incremental;
                }


                // Get the local source file name for our local results file.
                localfilename = GetLocalFileName();

                EntitySyncConfig syncConfig = BrokerProfile.Current.GetEntitySyncConfig(Parameters.EntityToken.ToString());
                if (syncConfig != null)
                {
                    if ((syncConfig.Direction & SyncDir.Import) != 0)
                    {
                        entitySyncProcess = EntitySyncProcess.CreateProcess(Broker, SiteOperation, syncConfig,
                            Parameters.SyncOwnerToken, checkinCentralTimeAsLocalTime, _protocol.TimeDifference);
                    }
                }
                // Unlike ProcessResultsFile, an unsupported entity throws here, before any file is
                // created.
                if (entitySyncProcess == null)
                {
                    throw new VSFException(VSFLayer.Application, String.Format(
                        "Central requested an Import for an unsupported import Entity ({0})",
                        Parameters.EntityToken));
                }

                // Entity is supported for upload

                switch (Parameters.ActionToken)
                {
                    // Perform Upload sync - create local results file ready for sending
                    case CentralTokens.Actions.Update:
                    case CentralTokens.Actions.Refresh:     
                        // Start			
                        entitySyncProcess.BeginUploadDataSync(syncType, Parameters.SinceDate);
                        // The ExternalImport option bit picks the data source. When it is clear,
                        // the entities are read locally. When it is set, they come from the file
                        // named in the Comment of the earlier broker operation with the same
                        // remote key.
                        if ((Parameters.OptionToken & CentralTokens.Options.ExternalImport) == 0)
                        {
                            // Normal Upload.
                            allUploaded = entitySyncProcess.UploadEntities(syncType, Parameters.SinceDate, localfilename);
                        }
                        else
                        {
                            // External Import will be used.
                            // External must have de-serialized all match prior updates in order to match up entity numbers (Item, Employee, etc)
                            BrokerOperation previousBrokerOperation = _protocol.FindBrokerOperation(_siteOp.RemoteKey);
                            // importfilename is set only on this path, so the finally block
                            // deletes an import file only for external imports.
                            importfilename = previousBrokerOperation.Comment.ToString();

                            allUploaded = entitySyncProcess.UploadEntitiesFromFile(syncType, Parameters.SinceDate, importfilename, localfilename);
                        }
                        break;  // DONE- Upload/Refresh operation.

                    case CentralTokens.Actions.Delete:
                        allUploaded = entitySyncProcess.UploadDeletedEntities(localfilename, _siteOp);
                        break;

                    default: 
                        throw new VSFException(VSFLayer.Application, String.Format("Central requested an unknown Action {0} for {1}!",
                            Parameters.ActionToken, Parameters.EntityToken));
                }
               

                //   Now upload the results file!
                System.IO.FileInfo fi = new System.IO.FileInfo(localfilename);
                // FileInfo.Length throws FileNotFoundException if the upload step did not create
                // the file.
                _numBytes = fi.Length;

                // Sending comes before ClearDeletedEntities and EndUploadDataSync, so a transfer
                // that throws leaves the local sync state unfinalised.
                _protocol.FtpClient.SendFile(localfilename, _siteOp.PayloadPath);

                
                if (Parameters.ActionToken == CentralTokens.Actions.Delete)
                {
                    entitySyncProcess.ClearDeletedEntities();
                }
                else if (allUploaded)
                {
                    entitySyncProcess.EndUploadDataSync();
                }
                else
                {
                    // The partial file has already been sent, but EndUploadDataSync is skipped and
                    // the failure goes to the caller.
                    throw new VSFApplicationException("Not all entities uploaded.  Operation will be requeued.");
                }

            }
            catch
            {
                // Marks the failure so the finally block passes false to DeleteImportedFile; the
                // bare throw keeps the original stack trace.
                allUploaded = false;
                throw;
            }
            finally
            {
                // Runs on success and on failure, but only when an external import file was used.
                if (importfilename != null)
                {
                    ProcessUtils.DeleteImportedFile(importfilename, allUploaded);
                }
            }

        }  // Execute ()


    }  // End of Class (ExportEntityOperationHandler)

}  // End of Namespace
