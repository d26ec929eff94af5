namespace GARLAVEX.StoreConnector.Processes
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Threading;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;

    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.Logging;
    using GARLAVEX.RetailFramework.BusinessTypes;
    using GARLAVEX.RetailFramework.Synchronization;
    using GARLAVEX.RetailFramework.Entities;
    using GARLAVEX.RetailFramework.DB;
    using GARLAVEX.RetailFramework.IO;
    using GARLAVEX.RetailFramework.Services;
    using GARLAVEX.RetailFramework.CentralWebService;

	/// <summary>
    /// Process to synchronize Entities
    /// </summary>
    public class EntitySyncProcess : BusinessProcess
    {
        private EntitySyncConfig syncConfig;

        protected DateTime centralDateTime;
        protected TimeSpan timeDifference;
        protected DateTime latestCentralUpdate;

        private DBEntityMapper mapper;
        protected bool	deleteOnFullSync;

        /// <summary>
        /// Current Broker Service
        /// </summary>
        private IServiceBroker broker;

        /// <summary>
        /// Time stamp for the central entity export created during pending data sync.
        /// </summary>
        protected DateTime lastCentralImportDateTime;

        /// <summary>
        /// For deletes, we serialize the entity with everything we need to locally delete (including the evtid, which
        /// is needed to find the local entity.  We'll keep a copy of them here so we can locally delete the entities after they successfully serialize out
        /// </summary>
        protected ArrayList deletedEntities;

        /// <summary>
        /// Who owns the data?
        /// Store or Central
        /// </summary>
        protected SyncOwner ownerParam;						// Determines who owns the data - should be a combination of the Direction, but pass
                                                            // it in as a param.  This is primarily to support dual-owner entities.
        
        private CSiteOp siteOp;

        private int _numProcessed;

        /// <summary>
        /// Current Site Operation being processed.
        /// </summary>
        public CSiteOp SiteOperation
        {
            get { return siteOp; }
        }

        /// <summary>
        /// Identifies the owner of the entity being synchronized
        /// </summary>
        public SyncOwner EntityOwner
        {
            get
            {
                SyncOwner owner = (ownerParam == SyncOwner.None) ? syncConfig.Owner : ownerParam;
                return owner;
            }
            set
            {
                ownerParam = value;
            }
        }


        /// <summary>
        /// Returns the sync configuration for an entity
        /// </summary>
        /// <param name="entityName"></param>
        /// <returns></returns>
        private EntitySyncConfig GetEntitySyncConfig(string entityName)
        {
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.GetEntitySyncConfig", "Entity = '{0}'", entityName);
            foreach (EntitySyncConfig ec in BrokerProfile.Current.EntitiesToSync)
            {
                Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.GetEntitySyncConfig", "Comparing to entity '{0}'", ec.EntityType.Name);
                if (ec.EntityType.Name == entityName)
                {
                    Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.GetEntitySyncConfig", "Found config");
                    return ec;
                }
            }
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.GetEntitySyncConfig", "Not found");
            return null;
        }


        /// <summary>
        /// Event handler to check profile/direction
        /// </summary>
        /// <param name="src"></param>
        /// <param name="args"></param>
        private void CheckProfileEvent(object src, CheckProfileEventArgs args)
        {
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.CheckProfileEvent", "Entity = '{0}', Flags = '{1}'", args.EntityName, args.Flags);
            SyncDir flags = SyncDir.None;
            if((args.Flags & SyncDirectionFlags.Import) == SyncDirectionFlags.Import)
            {
                flags |= SyncDir.Import;
            }
            if((args.Flags & SyncDirectionFlags.Export) == SyncDirectionFlags.Export)
            {
                flags |= SyncDir.Export;
            }
            if((args.Flags & SyncDirectionFlags.ExportHeaders) == SyncDirectionFlags.ExportHeaders)
            {
                flags |= SyncDir.ExportHeaders;
            }
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.CheckProfileEvent", "args.Flags = '{0}'", flags);

            foreach (EntitySyncConfig ec in BrokerProfile.Current.EntitiesToSync)
            {
                if (ec.EntityType.Name == args.EntityName)
                {
                    if((ec.Direction & flags) != 0)
                    {
                        args.Passed = true;
                        break;
                    }
                }
            }
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.CheckProfileEvent", "Complete: args.Passed = {0}", args.Passed);
        }


        /// <summary>
        /// Handles a request to download an entity from Central
        /// </summary>
        /// <param name="src"></param>
        /// <param name="args"></param>
        protected void RequestEntityEvent(object src, RequestEntityEventArgs args)
        {
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.RequestEntityEvent", "EntityName = '{0}'", args.EntityName);
            EntitySyncConfig downloadSyncConfig = GetEntitySyncConfig(args.EntityName);
            if (downloadSyncConfig == null)
            {
                Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Whisper, "EntitySyncProcess.RequestEntityEvent", "Config not found");
                return;
            }

            // Only entities configured for export (download) may be requested
            if ((downloadSyncConfig.Direction & (SyncDir.Export | SyncDir.ExportHeaders)) == 0)
            {
                Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Whisper, "EntitySyncProcess.RequestEntityEvent", "Download not allowed on this entity");
                return;
            }

            // Create among other things, the working (remote) entity.
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.RequestEntityEvent", "Creating broker process");
            EntitySyncProcess downloadProcess = EntitySyncProcess.CreateProcess(broker, downloadSyncConfig);
            int msgType = 0;

            EntitySyncService ess = new EntitySyncService();

            // Retries here will prevent work getting rolled back on the central DLL if there is
            // a transient error hitting either our DB or the central webserver on this remote request.
            // This is extremely important for sequential data sync.
            Logger.LogTrace(LogCategory.Diagnostic | LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.RequestEntityEvent", "Requesting entity ({0}) for evtid {1}", args.EntityName, args.GarlavexId);
            int retry = 3;
            Entity centralEntity = null;
            do
            {
                try
                {
                    centralEntity = ess.RequestEntity(args.GarlavexId, args.EntityName, out msgType);
                    retry = 0;  // Nothing raised an exception - no retry.
                }
                catch (Exception innerException)
                {
                    retry--;
                    if (retry > 0)
                    {
                        Logger.LogException(LogCategory.Sync | LogCategory.Diagnostic, innerException, "EntitySyncProcess.RequestEntityEvent - RequestEntity Failed and will be retried.");
                        Thread.Sleep(250);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            while (retry > 0);

            if (centralEntity != null)
            {
                Logger.LogTrace(Logger.DIAGNOSTIC, LogTraceLevel.Verbose, "EntitySyncProcess.RequestEntityEvent",
                    "Found entity to download {0}, evtid = {1}, globalid = {2}",
                    centralEntity.EntityName, centralEntity.GarlavexId, centralEntity.GlobalId);
                if (downloadProcess.ProcessDownloadObject(DataSyncType.SingleEntity, centralEntity))
                {
                    Logger.LogTrace(Logger.DIAGNOSTIC, LogTraceLevel.Verbose, "EntitySyncProcess.RequestEntityEvent",
                        "Entity downloaded {0}, id = {3}, evtid = {1}, globalid = {2}",
                        centralEntity.EntityName, centralEntity.GarlavexId, centralEntity.GlobalId, centralEntity.Id);
                    args.Entity = centralEntity;
                }
                ess.ProcessResults(msgType, centralEntity);
            }
        }

        /// <summary>
        /// Returns a DBEntityMapper for the entity being synchronized
        /// </summary>
        /// <remarks>Allow derived classes to optionally override the default DBEntityMapper class.</remarks>
        protected virtual DBEntityMapper EntityMapper
        {
            get
            {
                if (mapper == null)
                {
                    mapper = GlobalRegistry.AppConnector.EntityMapperFactory(syncConfig.EntityType);
                }
                return mapper;
            }
            set
            {
                mapper = value;
            }
        }

        /// <summary>
        /// Argument the process with the configuration of the entity being synchronized
        /// </summary>
        internal EntitySyncConfig EntitySyncConfig
        {
            get
            {
                return syncConfig;
            }
            set
            {
                syncConfig = value;
            }
        }

        /// <summary>
        /// Protects the broker service
        /// </summary>
        protected IServiceBroker Broker
        {
            get
            {
                return broker;
            }
        }

        /// <summary>
        /// The current and adjusted central time
        /// </summary>
        protected DateTime CentralDateTime
        {
            get
            {
                return centralDateTime;
            }
            set
            {
                centralDateTime = value;
            }
        }

        /// <summary>
        /// Difference in time between Central and this system
        /// </summary>
        protected TimeSpan TimeDifference
        {
            get
            {
                return timeDifference;
            }
            set
            {
                timeDifference = value;
            }
        }

        /// <summary>
        /// Timestamp of the Last central import
        /// </summary>
        internal DateTime LastCentralImport
        {
            get
            {
                return lastCentralImportDateTime;
            }
            set
            {
                lastCentralImportDateTime = value;
            }
        }

        /// <summary>
        /// Timestamp of the last central export deleted 
        /// </summary>
        internal DateTime LastCentralDeleteExport
        {
            get 
            {
                DBEntityMapper entityMapper = GlobalRegistry.AppConnector.EntityMapperFactory(typeof(EntitySyncStatus));
                EntitySyncStatus syncStatus = (EntitySyncStatus) entityMapper.LoadByName(syncConfig.EntityType.Name);
                if (syncStatus == null)
                {
                    syncStatus = (EntitySyncStatus) entityMapper.EntityFactory();
                    syncStatus.Name = new BusinessString(syncConfig.EntityType.Name);
                    syncStatus.EntityMapper.Save(syncStatus);
                }
                if (syncStatus.CentralLastDeleteExport != null)
                {
                    return syncStatus.CentralLastDeleteExport.Value;
                }
                return Timeline.NullDate;
            }
            set 
            {
                DBEntityMapper entityMapper = DBEntityMapper.GetMapper<EntitySyncStatus>();
                EntitySyncStatus syncStatus = (EntitySyncStatus) entityMapper.LoadByName(syncConfig.EntityType.Name);
                if(syncStatus == null)
                {
                    syncStatus = (EntitySyncStatus)entityMapper.EntityFactory();
                    syncStatus.Name = new BusinessString(syncConfig.EntityType.Name);
                }
                syncStatus.CentralLastDeleteExport = new BusinessDateTime(value);
                syncStatus.EntityMapper.Save(syncStatus);
            }
        }

        /// <summary>
        /// Timestamp of the last central export
        /// </summary>
        internal DateTime LastCentralExport
        {
            get
            {
                DBEntityMapper entityMapper = GlobalRegistry.AppConnector.EntityMapperFactory(typeof(EntitySyncStatus));
                EntitySyncStatus syncStatus = (EntitySyncStatus) entityMapper.LoadByName(syncConfig.EntityType.Name);
                if (syncStatus == null)
                {
                    syncStatus = (EntitySyncStatus)entityMapper.EntityFactory();
                    syncStatus.Name = new BusinessString(syncConfig.EntityType.Name);
                    syncStatus.EntityMapper.Save(syncStatus);
                }
                if (syncStatus.CentralLastExport != null)
                {
                    return syncStatus.CentralLastExport.Value;
                }
                return Timeline.NullDate;
            }
            set
            {
                DBEntityMapper entityMapper = GlobalRegistry.AppConnector.EntityMapperFactory(typeof(EntitySyncStatus));
                EntitySyncStatus syncStatus = (EntitySyncStatus)entityMapper.LoadByName(syncConfig.EntityType.Name);
                if (syncStatus == null)
                {
                    syncStatus = (EntitySyncStatus)entityMapper.EntityFactory();
                    syncStatus.Name = new BusinessString(syncConfig.EntityType.Name);
                }
                syncStatus.CentralLastExport = new BusinessDateTime(value);
                syncStatus.EntityMapper.Save(syncStatus);
            }
        }

        /// <summary>
        /// Factory method to create a new EntitySyncProcess
        /// </summary>
        public static EntitySyncProcess CreateProcess(IServiceBroker broker, EntitySyncConfig syncConfig)
        {
            return CreateProcess(broker, null, syncConfig, syncConfig.Owner, Timeline.GetEarlyDate(), TimeSpan.Zero);
        }
        /// <summary>
        /// Factory method to create a new EntitySyncProcess
        /// </summary>
        public static EntitySyncProcess CreateProcess(IServiceBroker broker, CSiteOp siteOp, EntitySyncConfig syncConfig, SyncOwner owner, DateTime centralTime, TimeSpan timeDifference)
        {
            // Activate the subclass of EntitySyncProcess using the type stored in the config as a custom sync process
            object processObject =
                    syncConfig.SyncProcess.InvokeMember(
                        null,
                        BindingFlags.DeclaredOnly |
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance,
                        null, null, null);
            EntitySyncProcess exportProcess = processObject as EntitySyncProcess;
            exportProcess.broker = broker;
            exportProcess.EntityOwner = owner;
            exportProcess.syncConfig = syncConfig;
            exportProcess.centralDateTime = centralTime;
            exportProcess.timeDifference = timeDifference;
            exportProcess.siteOp = siteOp;
            return exportProcess;
        }


        /// <summary>
        /// Returns true if this process has work to do
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// The process will not record the time of the last sync if this method is not
        /// called first.  This is necessary for synchronization.
        /// </remarks>
        public override bool IsProcessReady()
        {
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.IsProcessReady", "Entering");

            // Get the deleted entities
            int numberSyncRecords = 0;
            DateTime sinceDate = Timeline.NullDate;

            try
            {
                Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.IsProcessReady", "Getting deleted external entities for {0}", EntityMapper.EntityType.Name);
                DataSet deletedEntityDataSet = EntityMapper.GetDeletedExternalEntities() as DataSet;
                if (deletedEntityDataSet != null)
                {
                    DataTable deletedEntityTable = deletedEntityDataSet.Tables[0] as DataTable;
                    if (deletedEntityTable != null)
                    {
                        Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.IsProcessReady",
                            "GetDeletedExternalEntities returned {0} for {1}", deletedEntityTable.Rows.Count, EntityMapper.EntityType.Name);
                        int evtid = 0;
                        foreach (DataRow dataRow in deletedEntityTable.Rows)
                        {
                            Entity deleteEntity = BusinessRegistry.Factory.CreateEntity(syncConfig.EntityType);
                            int id = (int)dataRow["Id"];
                            if (!(dataRow.IsNull("GarlavexId")))
                            {
                                evtid = (int)dataRow["GarlavexId"];
                                deleteEntity.GarlavexId = new BusinessId(evtid);
                            }
                            if (!dataRow.IsNull("GlobalId"))
                            {
                                deleteEntity.GlobalId = new BusinessString((string)dataRow["GlobalId"]);
                            }
                            deleteEntity.Id = new BusinessId(id);
                            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.IsProcessReady",
                                "Creating entity {0} for delete - id = '{1}', evtid = '{2}', globalid = '{3}'",
                                deleteEntity.EntityName, deleteEntity.Id, deleteEntity.GarlavexId, deleteEntity.GlobalId);
                            deleteEntity.LoadAssociations();
                            deleteEntity.EntityMapper.DeleteEntity(deleteEntity, true);
                            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.IsProcessReady", "Entity deleted {0}", deleteEntity.EntityName);
                        }
                    }
                }
                else
                {
                    Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.IsProcessReady", "GetDeletedExternalEntities returned null for {0}",
                        EntityMapper.EntityType.Name);
                }

            }
            catch (Exception innerException)
            {
                Logger.LogException(LogCategory.Sync, innerException, "EntitySyncProcess.IsProcessReady (GetDeletedExternalEntities)");
            }

            // Get updated entities
            try
            {
                Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.IsProcessReady", "Checking for new rows for {0}", EntityMapper.EntityType.Name);

                numberSyncRecords = numberSyncRecords + EntityMapper.IsDataSyncNeeded(out sinceDate);
                Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.IsProcessReady", "Found {0} rows, lastCentralSyncDate = '{1}' for {2}",
                    numberSyncRecords, sinceDate, EntityMapper.EntityType.Name);

                if (numberSyncRecords > 0)
                {
                    Logger.LogTrace(LogCategory.Statistics, LogTraceLevel.Whisper, "EntitySyncConfig.IsProcessReady", "EntityToken={0}. Records to sync={1}. CentralTime={2}",
                        syncConfig.EntityToken.ToString(), numberSyncRecords, sinceDate);

                }
                LastCentralImport = sinceDate;
            }
            catch (Exception innerException)
            {
                numberSyncRecords = 0;
                Logger.LogException(LogCategory.Sync, innerException, "EntitySyncProcess.IsProcessReady (IsDataSyncNeeded)");
            }

            if (numberSyncRecords > 0)
            {
                return true;
            }
            return false;
        }


        internal virtual void BeginUploadDataSync(DataSyncType synctype, DateTime sinceDateTime)
        {
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.BeginUploadDataSync", "Entering - Sync type = {0}, Since = {1}", synctype, sinceDateTime);
            EntityMapper.BeginDataSync(synctype, sinceDateTime);
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.BeginUploadDataSync", "Complete");
        }


        internal virtual void EndUploadDataSync()
        {
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.EndUploadDataSync", "Entering");
            EntityMapper.EndDataSync(syncConfig.EntityType.Name, CentralDateTime);
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.EndUploadDataSync", "Complete");
        }



        internal virtual void OnBeforeDownloadSync()
        {
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.OnBeforeDownloadSync", "SyncConfig process {0}, direction {1}", syncConfig.SyncProcess.Name, syncConfig.Direction);
            deleteOnFullSync = false;
            if (syncConfig.Direction == SyncDir.Export)
            {
                if (syncConfig.SyncProcess == typeof(DownloadOnlySyncProcess) ||
                    syncConfig.SyncProcess == typeof(DownloadOnlyMembershipSyncProcess))
                {
                    Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.OnBeforeDownloadSync", "Special handling for export with type {0}, Central entity {1}", syncConfig.SyncProcess.Name, syncConfig.EntityToken);
                    CentralTokens.Entities syncController = syncConfig.EntityToken;
                    if ( syncController == CentralTokens.Entities.SalesOrder || syncController == CentralTokens.Entities.BrokerProfile)
                    {
                        deleteOnFullSync = false;   // SalesOrder has to remain since it is not generated Offline
                                                    // Broker Profile is not generated either.
                    }
                    else
                    {
                        deleteOnFullSync = true;    // Export/Download only entities will get full syncs in batches
                                                    // and so must delete entities during that time frame - after full sync they will be consistent
                    }
                }
            }
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.OnBeforeDownloadSync", "deleteOnFullSync = {0}", deleteOnFullSync);
        }

        internal void OnAfterDownloadSync()
        {
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.OnAfterDownloadSync", "Entering/Leaving");
        }


        /// <summary>
        /// Uploads a block of entities.
        /// </summary>
        /// <param name="sinceDateTime">Sync all entities updated since this date.  Can be used for incremental or full syncs.</param>
        internal virtual bool UploadEntities(DataSyncType syncType, DateTime sinceDateTime, string outputPath)
        {
            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.UploadEntities", "Entering for sync type '{0}', since '{1}' for output = '{2}'", syncType, sinceDateTime, outputPath);

            // Do any pre-processing now
            BeginUploadDataSync(syncType, sinceDateTime);

            string[] opComments = this.BuildOperationComments(siteOp);

            // This object takes an entity and serializes it with the transaction
            DTO outputDTO = DTO.Factory(syncConfig.DtoType, DTOPurpose.Payload);
            if (outputDTO == null)
                throw new Exception("No DTO has been defined for the entity: " + syncConfig.EntityType.ToString());

            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.ExportEntities", "DTO {0} created for entity {1}", syncConfig.DtoType.Name, outputDTO.EntityType == null ? "<null>" : outputDTO.EntityType.Name);

            // Event notifications for DTOs to switch output streams, or skip serialization all together
            outputDTO.CheckProfileEvents += new EventHandler<CheckProfileEventArgs>(this.CheckProfileEvent);
            outputDTO.RequestEnityEvents += new EventHandler<RequestEntityEventArgs>(this.RequestEntityEvent);

            _numProcessed = 0;							// Number processed
            int numFound = 0;							// Number retrieved
            int numFailed = 0;							// Number of failures

            // Serialize all the found BusinessObjects
            using (Stream stream = new ProtocolStream(ProtocolStreamDirection.Write, outputPath, false, true))
            {
                Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.ExportEntities", "Created Protocol Stream {0}", outputPath);
                outputDTO.BeginSerialization(stream, this.TimeDifference, opComments);

                try
                {
                    Entity refEntity;
                    string msg;

                    // While we have Entities, load their needed metadata objects and pass them to the DTO for serialization.
                    while (true)
                    {
                        try
                        {
                            refEntity = EntityMapper.GetNextDataSyncEntity();
                            if (refEntity == null)
                            {
                                Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.ExportEntities", "Finished getting entities (found {0})", numFound);
                                break;
                            }
                            numFound++;

                            Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.ExportEntities", "Loading associations & checking CanSynchronize for entity {0} (id = {1}, evtid = {2}, globalid = {3}",
                                refEntity.EntityName, refEntity.Id, refEntity.GarlavexId, refEntity.GlobalId);

                            // You could subclass this & override this to load or do clean-up if this is not sufficient to load only the properties needed...
                            if (refEntity.LoadAssociations(true, false) && refEntity.EntityMapper.CanSynchronize(refEntity))
                            {
                                // Fix any bad globalId's before exporting - (Cost Centers have only one per client,
                                // if the Client was imported after the cost center, then the LoadAssociations will set it correctly now.)
                                refEntity.VerifyGlobalId();
                                Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.ExportEntities",
                                    "After globalid verification - globalid = '{0}'", refEntity.GlobalId);

                                outputDTO.SerializeObject(refEntity);
                                Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.ExportEntities", "Entity serialized");
                                _numProcessed++;
                            }
                            else
                            {
                                // This is an edge case and will most likely never happen.
                                // At the time of writing, it cannot happen without causing other errors in the application as well.
                                msg = String.Format("Unable to upload entity ({0}, Id={1}).  Dependent entity not found", refEntity.GetType().Name, refEntity.Id);
                                Logger.LogWarning(LogCategory.Sync, "EntitySyncProcess.ExportEntities", msg);
                                this.Broker.RaiseEventNotification(BrokerEventType.Warning, msg);
                            }
                        }
                        catch (VSFApplicationException ex)
                        {
                            numFailed++;
                            msg = String.Format("Error uploading {0} (Entity number={1})", syncConfig.EntityToken, numFound);
                            Broker.RaiseEventNotification(BrokerEventType.Warning, msg);
                            Logger.LogException(LogCategory.Sync, ex, msg);
                        }

                        if (numFound % 25 == 0)				// Sleep every 25 entities to throttle the requests to central
                        {
                            Thread.Sleep(250);
                        }
                        if (numFound % 500 == 0)
                        {
                            Broker.RaiseEventNotification(BrokerEventType.Information, String.Format("Export {0} {1} records to file.", numFound, syncConfig.EntityToken));
                        }

                        Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Basic, "EntitySyncProcess.ExportEntities",
                            "ExportEntity status (Success: {0}, Failure: {1}, Count: {2}", _numProcessed, numFailed, numFound);
                    }
                }
                finally
                {
                    Logger.LogTrace(LogCategory.Sync, LogTraceLevel.Verbose, "EntitySyncProcess.ExportEntities", "Finally block - ending serialization");
                    outputDTO.EndSerialization();
                }
            }
            if (numFound > 0)
            {
                string msg = "";
                if (_numProcessed == numFound)
                {
                    msg = String.Format("OpId {0} : {1} {2} records uploaded.", SiteOperation.OperationID, _numProcessed, syncConfig.EntityType.Name);
                }
                else
                {
                    msg = String.Format("OpId {0} : {1} of {2} {3} records uploaded.", SiteOperation.OperationID, _numProcessed, numFound, syncConfig.EntityType.Name);
                }
                Logger.LogNotice(LogCategory.Operations, msg);

                Broker.RaiseEventNotification(BrokerEventType.Information, msg);
            }
            return (numFailed == 0);
        }



        /// <summary>
        /// Copy an existing protocol file to the path requested by Central - for small entities or orders
        /// whose native table is the protocol file.
        /// </summary>
        /// <param name="inputPath"></param>
        /// <param name="outputPath"></param>
        /// <returns></returns>
        internal virtual bool UploadEntitiesFromFile(DataSyncType syncType, DateTime sinceDateTime, string inputPath, string outputPath)
        {
            if (outputPath == null)
                throw new ArgumentNullException("outputPath");

            // Do any pre-processing now
            BeginUploadDataSync(syncType, sinceDateTime);
            string[] opComments = this.BuildOperationComments(siteOp);

            // The input file may be encrpted, but they all need to be uncompressed for upload since
            // they aren't 'streamed' through the DTO, but copied wholesale (except for comments).
            bool encryptData = false;
            if (Path.GetExtension(inputPath) == ".e")
                encryptData = true;


            // Serialize all the found BusinessObjects
            using (Stream inputStream = new ProtocolStream(ProtocolStreamDirection.Read, inputPath, false, encryptData, encryptData))
            {
                using (Stream uploadStream = new ProtocolStream(ProtocolStreamDirection.Write, outputPath, false, true))
                {
                    using (StreamReader requestReader = new StreamReader(inputStream))
                    {
                        using (StreamWriter requestWriter = new StreamWriter(uploadStream))
                        {
                            // Special case: For file upload, we copy the comments first (since it's a one way stream, we can't pass them through the DTO), but
                            // the DTO would have written them if it had any entities.

                            // Write the comments
                            requestWriter.WriteLine("<!--");
                            foreach (string opComment in opComments)
                            {
                                requestWriter.WriteLine(opComment);
                            }
                            requestWriter.WriteLine("-->");

                            // Now write out the file - fully loaded in memory, but these are small
                            requestWriter.Write(requestReader.ReadToEnd());
                        }
                    }
                }
            }
            string msg = String.Format("OpId {0} : {1} uploaded directly from {2} .", SiteOperation.OperationID, syncConfig.EntityType.Name,
                System.IO.Path.GetFileName(inputPath));
            Logger.LogNotice(LogCategory.Operations, msg);
            Broker.RaiseEventNotification(BrokerEventType.Information, msg);
            return true;
        }

        
        internal virtual bool ProcessDownloadObjects(DataSyncType syncType, string inputPath, string resultsPath)
        {
            if (inputPath == null)
                throw new ArgumentNullException("inputPath");

            // Need configure the default connector to use the proper dataset for this import
            DBEntityMapper entityMapper = EntityMapper;
            if (entityMapper != null)
            {
                entityMapper.SetExportComponent();
            }

            DTO importDto = DTO.Factory(syncConfig.DtoType, DTOPurpose.Payload);
            if (importDto == null)
                throw new Exception("No DTO has been defined for the entity: {0}" + syncConfig.EntityType.ToString());

            // Event notifications for DTOs to switch output streams, or skip serialization all together
            importDto.CheckProfileEvents += new EventHandler<CheckProfileEventArgs>(this.CheckProfileEvent);
            importDto.RequestEnityEvents += new EventHandler<RequestEntityEventArgs>(this.RequestEntityEvent);

            // If we're supposed to generate results, create that DTO now and open the stream
            DTO resultsDto = null;
            Stream resultsStream = null;

            string [] opComments = this.BuildOperationComments(siteOp);

            if (resultsPath != null && syncConfig.EntityToken != CentralTokens.Entities.ClientProfile && 
                syncConfig.EntityToken != CentralTokens.Entities.BrokerProfile)
            {
                resultsDto = DTO.Factory(syncConfig.DtoType, DTOPurpose.Results);
                resultsStream = new ProtocolStream(ProtocolStreamDirection.Write, resultsPath, false, true);
                resultsDto.BeginSerialization(resultsStream, this.TimeDifference, opComments);
            }


            _numProcessed = 0;							// Number processed
            int numSuccessful = 0;						// Number successfully deserialized
            int numDeserialized = 0;					// Number of objects deserialized
            bool allSuccessful = false;					// Check if everything is fully deserialized
            bool fullSyncFailure = false;				// Determines if a copy of the last import needs to be saved initially
            if (syncType == DataSyncType.PendingEntities)
            {
                if (syncConfig.Direction != SyncDir.ExportHeaders)
                {
                    // SalesOrder can't do a full sync!
                    if (syncConfig.SyncProcess != typeof(OrderSyncProcess))
                    {
                        if (syncConfig.SyncProcess != typeof(ClientProfileSyncProcess))
                        {
                            allSuccessful = true;
                        }
                    }
                }
            }
            latestCentralUpdate = DateTime.MinValue;
            Dictionary<int, int> centralEntities = new Dictionary<int,int>();

            // Deserialize all incoming BusinessObjects
            using (Stream stream = new ProtocolStream(ProtocolStreamDirection.Read, inputPath, false, true))
            {
                // Always call BeginDeserialization (after event handler is defined!)
                importDto.BeginDeserialization(stream, this.TimeDifference);

                Entity entity = null;

                try
                {
                    while (true)
                    {
                        BusinessObject bo = null;
                        entity = null;

                        try
                        {
                            numDeserialized++;
                            bo = (BusinessObject)importDto.DeserializeNextObject();
                            if (bo == null)
                            {
                                numDeserialized--;
                                break;			// No more results to process
                            }
                            entity = bo as Entity;

                            // Check for full sync
                            if (allSuccessful)
                            {
                                if (entity != null)
                                {
                                    if (entity.SyncResult != DataSyncResult.None)
                                    {
                                        allSuccessful = false;
                                    }
                                    else
                                    {
                                        centralEntities[entity.GarlavexId.Value] = entity.GarlavexId.Value;
                                    }
                                }
                            }

                            if (numDeserialized % 10 == 0)
                            {
                                Thread.Sleep(100);
                            }

                            // Delete request
                            if ((syncConfig.Direction & SyncDir.Import) == SyncDir.Import && entity != null && IsEntityDeleted(entity))
                            {
                                entity.SetSyncResult(DataSyncResult.AlreadyDone, "Entity already deleted locally");
                            }
                            else if (entity != null && entity.SyncResult != DataSyncResult.None)
                            {
                                // This is delayed exception caught below, just create the entity and resubmit it
                                if (!BusinessType.IsNull(entity.GarlavexId))
                                {
                                    EntitySyncQueue queue = BusinessRegistry.Factory.CreateEntity<EntitySyncQueue>();
                                    queue.EntityGarlavexId = entity.GarlavexId;
                                    queue.Name = new BusinessString(entity.EntityName);
                                    queue.NextAttempt = new BusinessDateTime(DateTime.Now.AddMinutes(5));
                                    queue.LastAttempt = new BusinessDateTime(DateTime.Now.AddDays(3));
                                    queue.OpId = new BusinessId(siteOp.OperationID);
                                    queue.RetryCount = 0;
                                    queue.EntityMapper.Save(queue);
                                }
                            }
                            else if (this.ProcessDownloadObject(syncType, bo))
                            {
                                if(entity != null && entity.CentralSync != null && entity.CentralSync.Value > latestCentralUpdate)
                                {
                                    latestCentralUpdate = entity.CentralSync.Value;
                                }
                                numSuccessful++;
                            }
                            else if (entity != null && entity.SyncResult == DataSyncResult.Failure)
                            {
                                if (!BusinessType.IsNull(entity.GarlavexId) && entity.SyncReason == "Local entity not found.")
                                {
                                    EntitySyncQueue queue = BusinessRegistry.Factory.CreateEntity<EntitySyncQueue>();
                                    queue.EntityGarlavexId = entity.GarlavexId;
                                    queue.Name = new BusinessString(entity.EntityName);
                                    queue.NextAttempt = new BusinessDateTime(DateTime.Now.AddMinutes(5));
                                    queue.LastAttempt = new BusinessDateTime(DateTime.Now.AddDays(3));
                                    queue.OpId = new BusinessId(siteOp.OperationID);
                                    queue.RetryCount = 0;
                                    queue.EntityMapper.Save(queue);
                                }
                            }
                            else if (entity != null && entity.SyncResult == DataSyncResult.None)
                            {
                                entity.SetSyncResult(DataSyncResult.Failure, "Internal Error");
                                Logger.LogError(LogCategory.Diagnostic, "EntitySyncProcess.ImportObjects - ImportObject failed without a reason. centralEntity {0} (Id {1}, GarlavexId {2}, GlobalId {3})",
                                                entity.EntityName, (int)entity.Id, (int) entity.GarlavexId, (string) entity.GlobalId);
                            }
                        }
                        catch (VSFApplicationException ex)
                        {
                            Logger.LogException(LogCategory.Sync, ex, "Error importing {0} (Entity number={1})", syncConfig.EntityToken, numDeserialized);
                            allSuccessful = false;
                            if(entity != null)
                            {
                                entity.SetSyncResult(DataSyncResult.Failure, ex.Message);
                            }
                        }
                            
                        _numProcessed++;
                        if (bo != null && resultsDto != null)
                        {
                            resultsDto.SerializeObject(bo);
                        }
                        if (_numProcessed % 500 == 0)
                        {
                            Broker.RaiseEventNotification(BrokerEventType.Information, String.Format("Downloaded {0} {1} records. Continuing", _numProcessed, syncConfig.EntityToken));
                        }
                    }
                }
                catch (Exception ex)
                {
                    allSuccessful = false;
                    fullSyncFailure = true;
                    if (entity != null)
                    {
                        Logger.LogException(Logger.DIAGNOSTIC, ex, "EntitySyncProcess.ImportObjects - centralEntity {0} (Id {1}, GarlavexId {2}, GlobalId {3})",
                            entity.EntityName, (int)entity.Id, (int)entity.GarlavexId, (string)entity.GlobalId);
                        entity.SetSyncResult(DataSyncResult.Failure, ex.Message);
                        if (resultsDto != null)
                        {
                            resultsDto.SerializeObject(entity);
                        }
                    }
                    else
                    {
                        Logger.LogException(Logger.DIAGNOSTIC, ex, "EntitySyncProcess.ImportObjects - centralEntity unavailable");
                    }
                }
                finally
                {
                    if (resultsDto != null)
                    {
                        resultsDto.EndResultsSerialization();
                        resultsStream.Close();
                    }
                    importDto.EndDeserialization();
                }
            }
            string msg = null;
            if (fullSyncFailure)
            {
                msg = String.Format("OpId {0} : {3} Download Failed! {1} of {2} records downloaded.", SiteOperation.OperationID, numSuccessful, numDeserialized, syncConfig.EntityType.Name);
                Logger.LogNotice(LogCategory.Operations, msg);
                Broker.RaiseEventNotification(BrokerEventType.Warning, msg);
            }
            else if (numDeserialized > 0)
            {
                if (numSuccessful == numDeserialized)
                {
                    msg = String.Format("OpId {0} : {1} {2} records downloaded.", SiteOperation.OperationID, numSuccessful, syncConfig.EntityType.Name);
                }
                else
                {
                    msg = String.Format("OpId {0} : {1} of {2} {3} records downloaded.", SiteOperation.OperationID, numSuccessful, numDeserialized, syncConfig.EntityType.Name);
                }
                Logger.LogNotice(LogCategory.Operations, msg);
                Broker.RaiseEventNotification(BrokerEventType.Information, msg);
            }


            // We only clean-up missed entities if the full sync was successful and there's nothing pending on the store server (where deleting could cause pending syncs to fail).
            if(allSuccessful)
            {
                HandleEntitiesNotInFullSync(centralEntities);
            }


            if (_numProcessed > 0 && !fullSyncFailure)
            {
                if (latestCentralUpdate > DateTime.MinValue)
                {
                    this.LastCentralExport = Timeline.AdjustToCentralTime(latestCentralUpdate, this.timeDifference);
                }
                else
                {
                    this.SetLastExportDateFromOperation();
                }
            }
            return !fullSyncFailure;
        }


        /// <summary>
        /// Returns true if the entity has already been deleted locally.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public virtual bool IsEntityDeleted(Entity entity)
        {
            DeletedEntity deleted = (DeletedEntity)BusinessRegistry.Factory.CreateEntity(typeof(DeletedEntity));
            return deleted.IsEntityDeleted(entity);
        }


        /// <summary>
        /// Inserts or updates a downloaded business object in the local database(area), allowing inserts.
        /// </summary>
        /// <returns></returns>
        protected virtual bool ProcessDownloadObject(DataSyncType syncType, BusinessObject centralObject)
        {
            return ProcessDownloadObject(syncType, centralObject, true);
        }

        /// <summary>
        /// Does the actual inserting or updating for a business object in the local database(area).
        /// Really does mean a central deserialized object.
        /// </summary>
        /// <param name="centralObject"></param>
        /// <param name="fAllowInserts"></param>
        /// <returns></returns>
        protected virtual bool ProcessDownloadObject(DataSyncType syncType, BusinessObject centralObject, bool fAllowInserts)
        {
            Entity centralEntity = centralObject as Entity;

            if (centralEntity == null) // Just in case for valid Business Objects
            {
                throw new VSFApplicationException(String.Format("Import object {0} failed.  Object must be and Entity derived object", syncConfig.EntityType.Name));
            }
            if (BusinessType.IsNull(centralEntity.GarlavexId))
            {
                throw new VSFApplicationException(String.Format("Import object {0} failed. GarlavexId is null", syncConfig.EntityType.Name));
            }
            bool importedOk = true;
            EntitySaveType notOnPremiseSaveMode = EntitySaveType.Full;
            if (syncConfig.Direction == SyncDir.ExportHeaders)
            {
                notOnPremiseSaveMode = EntitySaveType.GARLAVEXOnly;
            }

            Entity localEntity;
            try
            {
                localEntity = null;
                if (syncType == DataSyncType.PendingEntities && IsExternalIdUpdateNeeded(centralEntity, out localEntity))
                {
                    localEntity.GarlavexId = new BusinessId(centralEntity.GarlavexId);
                    localEntity.GlobalId = new BusinessString(centralEntity.GlobalId);
                    if (this.EntityOwner == SyncOwner.Broker)
                    {
                        localEntity.DataSyncCopyTo(centralEntity);
                        centralEntity.EntityMapper.Save(centralEntity, true, EntitySaveType.GARLAVEXOnly);
                        centralEntity.SetSyncResult(DataSyncResult.AlreadyDone, "Locally owned data. Only GARLAVEX data updated.");
                    }
                    else
                    {
                        // Reset the DomainId back to the original value (if different)
                        localEntity.DomainId = new BusinessString(centralEntity.DomainId);
                        localEntity.DataSyncCopyTo(centralEntity);
                        centralEntity.EntityMapper.Save(centralEntity, true, notOnPremiseSaveMode);
                        centralEntity.SetSyncResult(DataSyncResult.Success);
                    }
                }
                else if (CentralCrossCheckOk(centralEntity, ref localEntity))
                {
                    if (localEntity != null)
                    {
                        localEntity.DataSyncCopyTo(centralEntity);
                    }
                    else if (notOnPremiseSaveMode == EntitySaveType.GARLAVEXOnly)
                    {
                        if (centralEntity.EntityMapper.HasExternalTable)
                        {
                            if (localEntity == null)
                            {
                                centralEntity.SetSyncResult(DataSyncResult.Failure, "Local entity not found.");
                                Logger.LogWarning(LogCategory.Sync, "EntitySyncProcess.ImportObject", "Unable to update GARLAVEX only data. Entity not found.  EntityName={0}.  Central (GarlavexId={1}, GlobalId={2} DomainId={3})",
                                    centralEntity.GetType().Name, centralEntity.GarlavexId.Value, (string)centralEntity.GlobalId, centralEntity.DomainId);
                                return false;
                            }
                        }
                    }
                    // To me, this logic is broken with regards to combining unique fields with a non-unique primary key. Also,
                    // this logic is optimized to avoid a 'select' by using the database return value for load to determine insert or update which
                    // can be dangerous (almost opimistic concurrency).  Future versions should delete duplicate and obsolete entities &
                    // update by non-primary-key pris (guids or eid's).

                    // Determine if insert or update
                    if (localEntity == null)
                    {
                        if (!fAllowInserts)
                        {
                            centralEntity.SetSyncResult(DataSyncResult.Failure, "Inserts not supported for local entity");
                            Logger.LogWarning(LogCategory.Sync, "EntitySyncProcess.ImportObject", "Unable to insert entity. EntityName={0}.  Central (GarlavexId={1}, GlobalId={2} DomainId={3})",
                                centralEntity.GetType().Name, centralEntity.GarlavexId.Value, (string)centralEntity.GlobalId, centralEntity.DomainId);
                            return false;
                        }
                        else if (!centralEntity.EntityMapper.AllowSyncInsert(centralEntity))
                        {
                            centralEntity.SetSyncResult(DataSyncResult.Failure, "Local entity not found.");
                            Logger.LogWarning(LogCategory.Sync, "EntitySyncProcess.ImportObject", "Unable to update entity.  HQ hasn't replicated it yet.  EntityName={0}.  Central (GarlavexId={1}, GlobalId={2} DomainId={3})",
                                centralEntity.GetType().Name, centralEntity.GarlavexId.Value, (string)centralEntity.GlobalId, centralEntity.DomainId);
                            return false;
                        }
                        centralEntity.EntityMapper.Save(centralEntity, true, notOnPremiseSaveMode);
                        centralEntity.SetSyncResult(DataSyncResult.Added);
                    }
                    else if (this.EntityOwner == SyncOwner.Central)
                    {
                        centralEntity.EntityMapper.Save(centralEntity, true, notOnPremiseSaveMode);
                        centralEntity.SetSyncResult(DataSyncResult.Success);
                    }
                    else if (this.EntityOwner == SyncOwner.Shared)
                    {
                        if(IsNewerDownloadEntity(centralEntity, localEntity))
                        {
                            centralEntity.EntityMapper.Save(centralEntity, true, notOnPremiseSaveMode);
                            centralEntity.SetSyncResult(DataSyncResult.Success);
                        }
                        else
                        {
                            if (BusinessType.IsNull(localEntity.GarlavexId))
                            {
                                // If the object is onpermise and not offpremise, save the Id's "only"
                                centralEntity.EntityMapper.Save(centralEntity, false, EntitySaveType.GARLAVEXOnly);
                                centralEntity.SetSyncResult(DataSyncResult.AlreadyDone, "Older data.  Only GARLAVEX data updated.");
                            }
                            else
                            {
                                // If the object is both onpremise and offpremise, save the Id's into both
                                centralEntity.EntityMapper.Save(centralEntity, true, EntitySaveType.GARLAVEXOnly);
                                centralEntity.SetSyncResult(DataSyncResult.AlreadyDone, "Older data.  Only GARLAVEX data updated.");
                            }
                        }
                    }
                    else
                    {
                        centralEntity.EntityMapper.Save(centralEntity, true, EntitySaveType.GARLAVEXOnly);
                        centralEntity.SetSyncResult(DataSyncResult.AlreadyDone, "Locally owned data. Only GARLAVEX data updated.");
                    }
                }
                else if (localEntity != null && BusinessType.IsNull(localEntity.GarlavexId))
                {
                    // Special case - found entity had no Garlavex Id, so it must have been a local creation
                    localEntity.DataSyncCopyTo(centralEntity);
                    centralEntity.EntityMapper.Save(centralEntity, false, EntitySaveType.GARLAVEXOnly);
                    centralEntity.SetSyncResult(DataSyncResult.AlreadyDone, "Locally owned data. Only GARLAVEX data updated.");
                }
                else
                {
                    centralEntity.SetSyncResult(DataSyncResult.Failure, "Id Cross Check Failed. Possible duplicate");
                    importedOk = false;
                }
            }
            catch (SqlException ex)
            {
                Logger.LogException(LogCategory.Diagnostic | LogCategory.Sync, ex, "SQL error importing {0} (GarlavexId={1},GlobalId={2}).", this.EntitySyncConfig.EntityToken.ToString(), (int)centralEntity.GarlavexId, (string)centralEntity.GlobalId);
                centralEntity.SetSyncResult(DataSyncResult.Failure, ex.Message);
                return false;
            }
            catch (VSFApplicationException ex)
            {
                Logger.LogException(LogCategory.Sync, ex, "Error importing {0} (GarlavexId={1},GlobalId={2}).", this.EntitySyncConfig.EntityToken.ToString(), (int)centralEntity.GarlavexId, (string)centralEntity.GlobalId);
                centralEntity.SetSyncResult(DataSyncResult.Failure, ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                Logger.LogException(LogCategory.Sync, ex, "Error importing {0} (GarlavexId={1},GlobalId={2}).", this.EntitySyncConfig.EntityToken.ToString(), (int)centralEntity.GarlavexId, (string)centralEntity.GlobalId);
                throw;
            }
            return importedOk;
        }


        internal virtual bool ProcessDownloadObject(Entity entity)
        {
            return this.ProcessDownloadObject(DataSyncType.SingleEntity, entity);
        }


        /// <summary>
        /// Returns true if the sync config says there may be deleted entities for this sync process.
        /// </summary>
        /// <returns></returns>
        internal virtual bool IsDeletesPending()
        {
            try
            {
                DeletedEntity deletedEntity = new DeletedEntity();
                return (deletedEntity.GetNumDeleted(this.syncConfig.EntityType.Name) > 0);
            }
            catch (Exception ex)
            {
                Logger.LogException(LogCategory.Sync, ex, "EntitySyncProcess.IsDeletesPending- Entity={0}.", this.syncConfig.EntityType.Name);
                return false;
            }
        }


        /// <summary>
        /// Called to serialize all deleted entities that will be exported.  Typically called through the DataSyncProcess(es) because
        /// more than one EntitySync operation may be pending at a time.
        /// </summary>
        /// <param name="outputPath">Filename to write to</param>
        /// <returns></returns>
        internal virtual bool UploadDeletedEntities(string outputPath, CSiteOp siteOp)
        {
            // Generate xml serialized objects
            int numFound = 0;

            DeletedEntity deletedEntity = new DeletedEntity();
            this.deletedEntities = deletedEntity.GetDeletedEntities(this.syncConfig.EntityType.Name);

            using(Stream stream = new ProtocolStream(ProtocolStreamDirection.Write, outputPath, false, true))
            {
                string[] opComments = this.BuildOperationComments(siteOp);
                DTO deletedSerializer = new DeletedEntityDTO(DTOPurpose.Payload);
                deletedSerializer.BeginSerialization(stream, this.TimeDifference, opComments);

                foreach (DeletedEntity delEnt in deletedEntities)
                {
                    deletedSerializer.SerializeObject(delEnt);
                    numFound++;

                    if (numFound % 10 == 0)		// Sleep after 10 object to throttle
                    {
                        Thread.Sleep(250);
                    }
                }
                deletedSerializer.EndSerialization();
            }
            if (numFound > 0)
            {
                string msg = String.Format("OpId {0} : {1} {2} deleted records uploaded.", SiteOperation.OperationID, numFound, syncConfig.EntityType.Name);
                Broker.RaiseEventNotification(BrokerEventType.Information, msg);
            }
            return true;
        }


        /// <summary>
        /// Delete an entity in the local database(area), based on the central object id
        /// </summary>
        /// <param name="centralEntity"></param>
        /// <returns></returns>
        public virtual bool DeleteEntity(Entity centralEntity)
        {
            Entity currEntity = BusinessRegistry.Factory.CreateEntity(syncConfig.EntityType);
            if (currEntity.LoadByGarlavexId(centralEntity.GarlavexId))
            {
                if ((syncConfig != null && (syncConfig.Delete & SyncDelete.Export) == SyncDelete.None) || this.ownerParam == SyncOwner.Broker)
                {
                    currEntity.GarlavexId = new BusinessId(0);
                    currEntity.GlobalId = new BusinessString("");
                    Logger.LogNotice(LogCategory.Sync, "DeleteEntity - Id's being reset on Entity {0}. Central requested a Delete on a broker owned entity.  GarlavexId={1}, GlobalId={2}",
                                     syncConfig.EntityType.Name, centralEntity.GarlavexId, currEntity.GlobalId);
                    currEntity.EntityMapper.Save(currEntity);
                    centralEntity.SetSyncResult(DataSyncResult.AlreadyDone, "Locally owned data. Only GARLAVEX data updated.");
                }
                else
                {
                    // Load associations so deletion can occur
                    currEntity.LoadAssociations();
                    currEntity.EntityMapper.DeleteEntity(currEntity, false);
                    centralEntity.SetSyncResult(DataSyncResult.Deleted);
                }
            }
            else
            {
                centralEntity.SetSyncResult(DataSyncResult.AlreadyDone, "Local entity not found.  No Retry");
            }
            return true;
        }


        /// <summary>
        /// Imports a list of deleted entities
        /// </summary>
        /// <param name="inputPath"></param>
        /// <param name="resultsPath"></param>
        /// <returns></returns>
        public virtual bool ImportDeletedEntities(string inputPath, string resultsPath)
        {
            DTO importDto = new DeletedEntityDTO(DTOPurpose.Payload);

            int totalDeserialized = 0;
            _numProcessed = 0;

            string[] opComments = null;

            Stream resultsStream = null;
            DTO resultsDto = null;

            try
            {
                // If we're supposed to generate results, create that DTO now and open the stream
                if (resultsPath != null)
                {
                    resultsStream = new ProtocolStream(ProtocolStreamDirection.Write, resultsPath, false, true);
                    resultsDto = new DeletedEntityDTO(DTOPurpose.Results);
                    resultsDto.BeginSerialization(resultsStream, this.TimeDifference, opComments);
                }

                using (Stream stream = new ProtocolStream(ProtocolStreamDirection.Read, inputPath, false, true))
                {
                    importDto.BeginDeserialization(stream, this.TimeDifference);

                    Entity entity = null;
                    while (true)			// Exit the loop when no more entities
                    {
                        try
                        {
                            entity = (Entity)importDto.DeserializeNextObject();
                            if (entity == null)
                            {
                                break;			// No more results to process
                            }
                            totalDeserialized++;

                            if (this.DeleteEntity(entity))
                            {
                                _numProcessed++;
                            }
                            else
                            {
                                Logger.LogError(LogCategory.Sync, "EntitySyncProcess.ImportDeletedEntities", "OpId {0} : Failure attempting to delete entity.", this.SiteOperation.OperationID);

                            }
                    
                        }
                        catch (VSFApplicationException ex)
                        {
                            Logger.LogWarning(LogCategory.Sync, ex.Message, null);
                            if (entity != null)
                            {
                                entity.SetSyncResult(DataSyncResult.Failure, ex.Message);
                            }

                        }
                        if (entity != null && resultsDto != null)
                            resultsDto.SerializeObject(entity);

                        if (totalDeserialized % 10 == 0)
                        {
                            Thread.Sleep(250);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(LogCategory.Sync, ex, "EntitySyncProcess.ImportDeletedEntities");
                return false;
            }
            finally
            {
                if (resultsDto != null)
                {
                    resultsDto.EndResultsSerialization();
                    resultsStream.Close();
                }
                importDto.EndDeserialization();
            }
            string msg;
            if (_numProcessed > 0)
            {
                msg = String.Format("OpId {0} : {1} {2} delete requests processed.", this.SiteOperation.OperationID, _numProcessed, syncConfig.EntityType.Name);
                Broker.RaiseEventNotification(BrokerEventType.Information, msg);
            }
            if (_numProcessed == totalDeserialized)
            {
                SetLastDeleteExportDate();
            }
            return true;
        }


        /// <summary>
        /// Called by the syncConfigProcess once the external object has finished processing all deleted entities.  This is
        /// so we can use the futher deserialized data to build the results serialization (which may happen after all the others are
        /// complete).
        /// </summary>
        public virtual void ClearDeletedEntities()
        {
            if (this.deletedEntities != null)
            {
                foreach (DeletedEntity deletedEntity in this.deletedEntities)
                {
                    deletedEntity.EntityMapper.DeleteEntity(deletedEntity, false);
                }
            }
        }


        /// <summary>
        /// Processes the results of an upload serialized in a file.
        /// </summary>
        /// <param name="resultsPath"></param>
        /// <returns></returns>
        internal virtual bool ProcessUploadResults(DataSyncType syncType, string resultsPath)
        {
            if (resultsPath == null)
                throw new ArgumentNullException("resultsPath");

            DBEntityMapper entityMapper = this.EntityMapper;
            if (entityMapper != null)
            {
                entityMapper.SetExportComponent();
            }
            DTO resultsDto = DTO.Factory(syncConfig.DtoType, DTOPurpose.Results);
            if (resultsDto == null)
                throw new Exception("No DTO has been defined for the entity: {0}" + syncConfig.EntityType.ToString());

            // Event notifications for DTOs to switch output streams, or skip serialization all together
            resultsDto.CheckProfileEvents += new EventHandler<CheckProfileEventArgs>(this.CheckProfileEvent);
            resultsDto.RequestEnityEvents += new EventHandler<RequestEntityEventArgs>(this.RequestEntityEvent);

            _numProcessed = 0;							// Number processed
            int numSuccessful = 0;						// Number successfully deserialized
            int numDeserialized = 0;					// Number of objects deserialized
            bool resultsFailure = false;				// Determines if a copy of the last import needs to be saved initially

            // Deserialize all incoming BusinessObjects
            using (Stream stream = new ProtocolStream(ProtocolStreamDirection.Read, resultsPath, false, false))
            {
                // Always call BeginDeserialization (after event handler is defined!)
                resultsDto.BeginDeserialization(stream, TimeDifference);

                Entity entity = null;

                try
                {
                    while (true)
                    {
                        BusinessObject bo = null;
                        entity = null;

                        try
                        {
                            numDeserialized++;
                            bo = (BusinessObject)resultsDto.DeserializeNextResultsObject();
                            if (bo == null)
                            {
                                numDeserialized--;
                                break;			// No more results to process
                            }
                            entity = bo as Entity;

                            if (numDeserialized % 100 == 0)
                            {
                                Thread.Sleep(100);
                            }
                            switch (entity.SyncResult)
                            {
                                case DataSyncResult.Added:
                                    Entity externalEntity = BusinessRegistry.Factory.CreateEntity(bo.GetType());
                                    if (!BusinessString.IsNullOrEmpty(entity.GlobalId) && externalEntity.LoadByGlobalId(entity.GlobalId))
                                    {
                                        if (BusinessType.IsNull(externalEntity.GarlavexId))
                                        {
                                            externalEntity.GarlavexId = entity.GarlavexId;
                                            externalEntity.EntityMapper.Save(externalEntity, true, EntitySaveType.GARLAVEXOnly);
                                        }
                                    }
                                    numSuccessful++;
                                    break;
                                case DataSyncResult.Failure:
                                case DataSyncResult.Incomplete:
                                    string externalId = "(Unknown)";
                                    Entity offPremise = BusinessRegistry.Factory.CreateEntity(bo.GetType());
                                    if (!BusinessString.IsNullOrEmpty(entity.GlobalId) && offPremise.LoadByGlobalId(entity.GlobalId))
                                    {
                                        externalId = offPremise.DomainId.ToString();
                                    }
                                    Broker.RaiseEventNotification(BrokerEventType.Error, String.Format("Upload {0}. {1}={2} : {3}", bo.SyncResult, bo.GetType().Name, externalId, bo.SyncReason));
                                    break;
                                default:
                                    numSuccessful++;
                                    break;
                            }
                        }
                        catch (VSFApplicationException ex)
                        {
                            Logger.LogException(LogCategory.Diagnostic | LogCategory.Sync, ex, "Error importing Results Entity for {0} (Entity number={1})", syncConfig.EntityToken, numDeserialized);
                        }

                        _numProcessed++;
                        if (_numProcessed % 500 == 0)
                        {
                            Broker.RaiseEventNotification(BrokerEventType.Information, String.Format("Downloaded {0} {1} results.  Continuing", _numProcessed, syncConfig.EntityToken));
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (entity != null)
                    {
                        Logger.LogException(LogCategory.Sync, ex, "EntitySyncProcess.ProcessUploadResults - centralEntity {0} (Id {1}, GarlavexId {2}, GlobalId {3})",
                            entity.EntityName, (int)entity.Id, (int)entity.GarlavexId, (string)entity.GlobalId);
                    }
                    else
                    {
                        Logger.LogException(LogCategory.Sync, ex, "EntitySyncProcess.ProcessUploadResults - centralEntity unavailable");
                    }
                    resultsFailure = true;
                }
                finally
                {
                    resultsDto.EndDeserialization();
                }
            } // End Using
            string msg = null;
            if (resultsFailure)
            {
                msg = String.Format("OpId {0} : {3} Results Upload Failed! {1} of {2} download results processed.", SiteOperation.OperationID, numSuccessful, numDeserialized, syncConfig.EntityType.Name);
                Logger.LogNotice(LogCategory.Operations, msg);
                Broker.RaiseEventNotification(BrokerEventType.Warning, msg);
            }
            else if (numDeserialized > 0)
            {
                if (numSuccessful == numDeserialized)
                {
                    msg = String.Format("OpId {0} : {1} {2} uploads successfully processed.", SiteOperation.OperationID, numSuccessful, syncConfig.EntityType.Name);
                }
                else
                {
                    msg = String.Format("OpId {0} : {1} of {2} {3} uploads successfully processed.", SiteOperation.OperationID, numSuccessful, numDeserialized, syncConfig.EntityType.Name);
                }
                Logger.LogNotice(LogCategory.Operations, msg);
                if (numDeserialized > 0)
                {
                    Broker.RaiseEventNotification(BrokerEventType.Information, msg);
                }
            }
            return true;
        }


        /// <summary>
        /// Returns a local entity in the local database(area) that matches against the central object passed in
        /// </summary>
        /// <remarks>
        /// Matches the objects using GarlavexId.  For older objects that didn't exist at the time of replication v0.8, we can match on GlobalId.  
        /// We use DomainId to support dual-id tables used in stored procedures or echoing back removed, but originated items.
        /// </remarks>
        /// <param name="srcEntity"></param>
        /// <returns></returns>
        protected virtual Entity FindLocalEntity(Entity srcEntity)
        {
            Entity targetEntity;
            try
            {
                targetEntity = (Entity)BusinessRegistry.Factory.CreateEntity(srcEntity.GetType());

                if (targetEntity.LoadByGarlavexId(srcEntity.GarlavexId))
                {
                    return targetEntity;
                }
                if (!BusinessString.IsNullOrEmpty(srcEntity.GlobalId) && targetEntity.LoadByGlobalId(srcEntity.GlobalId))
                {
                    return targetEntity;
                }
                if (targetEntity.EntityMapper.LoadByDomainId(targetEntity, srcEntity.DomainId))
                {
                    return targetEntity;
                }
            }
            catch (Exception ex)
            {
                string context = srcEntity.EntityContext;
                string id = srcEntity.GarlavexId.ToString();
                Logger.LogException(LogCategory.Diagnostic | LogCategory.Sync, ex, "FindLocalEntity: Name='{0}' GarlavexId={1}.", context, id);
            }
            return null;
        }


        /// <summary>
        /// Returns the value of the CentralSync on an entity (if non null)
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected virtual DateTime GetCentralSync(Entity entity)
        {
            DateTime value = Timeline.NullDate;
            if (entity != null && entity.CentralSync != null)
            {
                value = entity.CentralSync.Value;
            }
            return value;
        }


        /// <summary>
        /// Sets LastCentralDeleteExport based on the operation id's created date time.
        /// </summary>
        /// <remarks>Used when there were no ExportDeletDTO elements in the download (which normall sets the date automatically),
        /// but we generate results that are successful.</remarks>
        protected void SetLastDeleteExportDate()
        {
            BrokerOperation brokerOperation = new BrokerOperation();
            if (brokerOperation.Load(new BusinessId(this.siteOp.RemoteKey)))
            {
                this.LastCentralDeleteExport = Timeline.AdjustToCentralTime(brokerOperation.Created.Value, this.timeDifference);
            }
            else
            {
                Logger.LogWarning(LogCategory.Sync, 
                    "EntitySyncProcess.ImportDeletedEntities", 
                    "OpId {0} : Unable to find broker operation.  LastCentralDeleteExport will not be set.", this.SiteOperation.OperationID);
            }
        }


        /// <summary>
        /// Sets LastCentralExport based on the operation id's created date time.
        /// </summary>
        /// <remarks>Used when no downloaded entity carried a central sync time.</remarks>
        protected void SetLastExportDateFromOperation()
        {
            BrokerOperation brokerOperation = new BrokerOperation();
            if (brokerOperation.Load(new BusinessId(this.siteOp.RemoteKey)))
            {
                this.LastCentralExport = Timeline.AdjustToCentralTime(brokerOperation.Created.Value, this.timeDifference);
            }
            else
            {
                Logger.LogWarning(Logger.SERVICE | LogCategory.Sync,
                    "EntitySyncProcess.ImportDeletedEntities",
                    "OpId {0} : Unable to find broker operation.  LastCentralDeleteExport will not be set.", this.SiteOperation.OperationID);
            }
        }


        /// <summary>
        /// Verifies that the objects we're about to import match could be matched in the local database(area).
        /// </summary>
        /// <param name="centralEntity"></param>
        /// <returns></returns>
        protected virtual bool CentralCrossCheckOk(Entity centralEntity, ref Entity localEntity)
        {
            if (centralEntity == null)
                throw new ArgumentNullException("centralEntity");

            try
            {
                // Load earlier to cross check everything.
                if (localEntity == null)
                {
                    localEntity = this.FindLocalEntity(centralEntity);
                }

                // Cross Check Id's
                if (localEntity != null)
                {
                    if (!BusinessType.IsNull(localEntity.GarlavexId) && (localEntity.GarlavexId != centralEntity.GarlavexId))
                    {
                        // Id isn't null and they don't match - ID's were tampered with or some other gross error (assuming the central DAL hasn't been hacked in an offline replay)
                        string opId = "(Sync Op)";
                        if (this.SiteOperation != null)
                            opId = this.SiteOperation.OperationID.ToString();
                        Logger.LogError(LogCategory.Diagnostic | LogCategory.Sync, "EntitySyncProcess.CentralCrossCheckOk",
                            "OpId# {0} - {1} import failed.  GarlavexId mismatch. CentralEntity (GarlavexId={2},GlobalId={3}) - LocalEntity (GarlavexId={4},GlobalId={5})",
                            opId, this.EntitySyncConfig.EntityType.Name, (int)centralEntity.GarlavexId, (string)centralEntity.GlobalId, (int)localEntity.GarlavexId,
                            (string)localEntity.GlobalId);
                        localEntity = null;
                        return false;
                    }
                    return true;
                }
                else
                {
                    // Both of the above failed - meaning we really didn't find it - we'll assume we can insert.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.SERVICE | LogCategory.Sync, ex, "EntitySyncProcess.CentralCrossCheck");
                localEntity = null;
                return false;
            }

        }


        /// <summary>
        /// Returns true if the incoming entity is newer than the change in the local entity.
        /// </summary>
        /// <param name="centralEntity"></param>
        /// <param name="localEntity"></param>
        /// <returns></returns>
        protected virtual bool IsNewerDownloadEntity(Entity centralEntity, Entity localEntity)
        {
            if (this.EntityOwner == SyncOwner.Shared && localEntity != null)
            {
                DateTime localSync = localEntity.GetUpdated();
                DateTime centralSync = this.GetCentralSync(centralEntity);
                if (localSync > centralSync)
                {
                    if (MachineConfig.Current.Logging)
                    {
                        string opId = "(Sync Op)";
                        if (this.SiteOperation != null)
                            opId = this.SiteOperation.OperationID.ToString();

                        Logger.LogWarning(LogCategory.Diagnostic | LogCategory.Sync, "EntitySyncProcess.IsNewerDownloadEntity",
                            "OpId# {0} Entity: {1} - Discarding Central Updates for Entity={2}.  Newer update locally.",
                            opId, this.syncConfig.EntityType.Name, localEntity.Id.Value);
                    }
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Updates RemoteId, GlobalId, where Server Id and GlobalId tell us the server one is wrong.
        /// </summary>
        protected virtual bool IsExternalIdUpdateNeeded(Entity centralEntity, out Entity currEntity)
        {
            currEntity = null;

            // GarlavexId is the minimum needed (without proper further verification) to update server ids
            // NOTE: Can't currently return false to import unless it is a fatal error!  We need to signal success, AND Fail (ignore but don't die).
            if (BusinessId.NullId(centralEntity.GarlavexId))
            {
                Logger.LogError(LogCategory.Diagnostic | LogCategory.Sync, "EntitySyncProcess.IsExternalIdUpdateNeeded", "Update not accepted.  GarlavexId is blank from Central");
                return false;
            }

            // Make sure that we're calling this function on the right entity!
            if (centralEntity.GetType().Name != this.EntitySyncConfig.EntityType.Name)
            {
                string errMsg = String.Format("FullSyncCrossCheck - Central entity type is different than expected {0}-{1}", centralEntity.GetType().ToString(),
                    this.EntitySyncConfig.EntityType.ToString());
                throw new VSFException(VSFLayer.DataAccess, errMsg);
            }
            // Load the local entity to see if it exists with the GarlavexId
            currEntity = (Entity)BusinessRegistry.Factory.CreateEntity(this.EntitySyncConfig.EntityType);
            if (currEntity.LoadByGarlavexId(centralEntity.GarlavexId))
            {
                if ((currEntity.GlobalId != centralEntity.GlobalId) || (currEntity.DomainId != centralEntity.DomainId))
                {
                    // This means the local entity matched a different remote entity (the new one) than the one we found via GarlavexId.
                    // We cannot update at this due to
                    // 1 - Multipe Central entities could EXIST with the same GlobalId (which is why it's not the primary key/index)
                    // 2 - Multiple Local entities can try to UPDATE the SAME Central guid (which would leave one with a missing guid)
                    //     2B - This is the more of a concern for mobile ActiveSyncs where we don't perform a 2nd select

                    // Therefore - the findout if this is a fixable error state (updating or recreating a Central guid that is missing)
                    // OR a real error - multiple Central guids (perhaps restored from a slightly old replay)
                    Entity checkEntity = (Entity)BusinessRegistry.Factory.CreateEntity(this.EntitySyncConfig.EntityType);
                    if ((currEntity.GlobalId != centralEntity.GlobalId) && checkEntity.LoadByGlobalId(centralEntity.GlobalId))
                    {
                        Logger.LogError(LogCategory.Diagnostic | LogCategory.Sync, "EntitySyncProcess.IsExternalIdUpdateNeeded",
                            "FullSyncCrossCheckOk - Duplicate GlobalId check failed.  GARLAVEXGarlavexId's match, but GlobalId's don't.  Cannot update. EntityName={0}.  Current (GarlavexId={1}, GlobalId={2} DomainId={3}) Central (GarlavexId={4}, GlobalId={5} DomainId={6})",
                            currEntity.GetType().Name, currEntity.GarlavexId.Value, (string)currEntity.GlobalId, currEntity.DomainId, centralEntity.GarlavexId.Value, (string)centralEntity.GlobalId, centralEntity.DomainId);
                        currEntity = null;
                        return false;
                    }
                    if ((currEntity.DomainId != centralEntity.DomainId) && checkEntity.EntityMapper.LoadByDomainId(currEntity, (string)centralEntity.DomainId))
                    {
                        Logger.LogError(LogCategory.Diagnostic | LogCategory.Sync, "EntitySyncProcess.IsExternalIdUpdateNeeded",
                            "FullSyncCrossCheckOk - Duplicate DomainId check failed.  GARLAVEXGarlavexId's match, but DomainId's don't.  Cannot update. EntityName={0}.  Current (GarlavexId={1}, GlobalId={2} DomainId={3}) Central (GarlavexId={4}, GlobalId={5} DomainId={6})",
                            currEntity.GetType().Name, currEntity.GarlavexId.Value, (string)currEntity.GlobalId, currEntity.DomainId, centralEntity.GarlavexId.Value, (string)centralEntity.GlobalId, centralEntity.DomainId);
                        currEntity = null;
                        return false;
                    }
                    Logger.LogWarning(LogCategory.Diagnostic|LogCategory.Sync, "EntitySyncProcess.IsExternalIdUpdateNeeded",
                        "Id's don't match.  Updating with CentralIds.  EntityName={0}.  Current (GarlavexId={1}, GlobalId={2} DomainId={3}) Central (GarlavexId={4}, GlobalId={5} DomainId={6})",
                        currEntity.GetType().Name, currEntity.GarlavexId.Value, (string)currEntity.GlobalId, currEntity.DomainId, centralEntity.GarlavexId.Value, (string)centralEntity.GlobalId, centralEntity.DomainId);
                    return true;
                }
                // Else they match.
                return false;
            }
            if (currEntity.EntityMapper.LoadByDomainId(currEntity, (string)centralEntity.DomainId))
            {
                if (BusinessId.NullId(currEntity.GarlavexId))
                {
                    if (currEntity.GlobalId != centralEntity.GlobalId)
                    {
                        Logger.LogWarning(LogCategory.Diagnostic | LogCategory.Sync, "EntitySyncProcess.IsExternalIdUpdateNeeded",
                            "FullSyncCrossCheckOk - RemoteId's don't match.  Updating with CentralIds.  EntityName={0}.  Current (GlobalId={1} DomainId={2}) Central (GlobalId={3} DomainId={4})",
                            currEntity.GetType().Name, (string) currEntity.GlobalId, currEntity.DomainId, (string)centralEntity.GlobalId, centralEntity.DomainId);

                    }
                    return true;
                }
                Logger.LogError(LogCategory.Diagnostic | LogCategory.Sync, "EntitySyncProcess.IsExternalIdUpdateNeeded",
                    "FullSyncCrossCheckOk - GarlavexId's don't match, but DomainId's do.  Cannot update. EntityName={0}.  Current (GarlavexId={1}, GlobalId={2} DomainId={3}) Central (GarlavexId={4}, GlobalId={5} DomainId={6})",
                    currEntity.GetType().Name, currEntity.GarlavexId.Value, (string) currEntity.GlobalId, currEntity.DomainId, centralEntity.GarlavexId.Value, (string) centralEntity.GlobalId, centralEntity.DomainId);
                currEntity = null;
                return false;
            }
            if (currEntity.LoadByGlobalId(centralEntity.GlobalId))
            {
                int currGarlavexId = 0;
                if (!BusinessId.NullId(currEntity.GarlavexId))
                {
                    currGarlavexId = (int) currEntity.GarlavexId.Value;
                }
                Logger.LogError(LogCategory.Diagnostic | LogCategory.Sync, "EntitySyncProcess.IsExternalIdUpdateNeeded",
                    "FullSyncCrossCheckOk - RemoteId's match but GarlavexId's and DomainId's don't.  Cannot update. EntityName={0}.  Current (GarlavexId={1}, GlobalId={2} DomainId={3}) Central (GarlavexId={4}, GlobalId={5} DomainId={6})",
                    currEntity.GetType().Name, currGarlavexId, (string) currEntity.GlobalId, currEntity.DomainId, centralEntity.GarlavexId.Value, (string) centralEntity.GlobalId, centralEntity.DomainId);
                currEntity = null;
                return false;
            }
            // Else couldn't find it via the remoteId or GarlavexId or DomainId
            currEntity = null;
            return false;
        }

        protected string[] BuildOperationComments(CSiteOp siteOp)
        {
            if(siteOp != null)
            {
                string[] opComments = new string[2];
                opComments[0] = String.Format("   Op {0}: {1} {2} By Remote server {3}   ", siteOp.OperationID, siteOp.Operation, DateTime.Now, Environment.MachineName);
                opComments[1] = String.Format("   {0}   ", siteOp.Params);
                return opComments;
            }
            return null;
        }

        /// <summary>
        /// Handles entities that didn't appear in a full sync - believed to be deleted centrally & never deleted locally due to a bug in structured lookup table deletes
        /// This happens when someone edits an entity the page before the deletion event
        /// </summary>
        /// <param name="centralEntities"></param>
        private void HandleEntitiesNotInFullSync(Dictionary<int, int> centralEntities)
        {
            DataSet ds = null;
            string[] columns = null;
            Entity entity = null;

            if (centralEntities == null || mapper == null)
            {
                return;
            }
            // There was an issue with promotions and enablers where the delete from central to brokers was not being
            // processed. Without other evidence, this time we're just going to delete things without an garlavexId and
            // leave other things.
            DBPropertyMap keyProperty = this.mapper.FindKeyProperty();
            if (keyProperty != null)
            {
                columns = new string[3];
                columns[2] = keyProperty.PropertyName;
            }
            else
            {
                columns = new string[2];
            }
            columns[0] = "GarlavexId";
            columns[1] = "GlobalId";

            ds = this.mapper.GetAll(columns);
            if (ds != null)
            {
                DataTable entityTable = ds.Tables[0];
                if (entityTable != null)
                {
                    int evtid = 0;
                    int id;
                    string globalId;
                    foreach (DataRow dr in entityTable.Rows)
                    {
                        // For every row, find it in the hashtable - if it isn't there, delete it.
                        if (dr.IsNull("GarlavexId"))
                        {
                            evtid = 0;
                        }
                        else
                        {
                            evtid = (int) dr["GarlavexId"];
                        }
                        // Only process delete if there's no garlavexId (when it's null) and it's export only (so updates ARE expected)
                        if (evtid == 0)
                        {
                            // It's export only - mostly like created at store and graduated up
                            if (this.deleteOnFullSync)
                            {
                                entity = BusinessRegistry.Factory.CreateEntity(this.syncConfig.EntityType);
                                if (keyProperty != null)
                                {
                                    id = (int)dr[keyProperty.PropertyName];
                                    if (entity.Load(new BusinessId(id)))
                                    {
                                        // Found the export only entity to delete - delete it.
                                        Logger.LogNotice(Logger.DATASYNC, "{0} Export only Entity was deleted since it didn't have a local GARLAVEX Id. Id={1}",
                                            this.syncConfig.EntityType.Name, entity.Id);
                                        entity.LoadAssociations();
                                        entity.EntityMapper.DeleteEntity(entity, false);

                                    }
                                }
                                else if (!dr.IsNull("GlobalId"))
                                {
                                    globalId = (string)dr["GlobalId"];
                                    if (entity.LoadByGlobalId(new BusinessString(globalId)))
                                    {
                                        // Found the export only entity to delete - delete it.
                                        Logger.LogNotice(Logger.DATASYNC, "{0} Export only Entity was deleted since it didn't have a local GARLAVEX Id. GlobalId={1}",
                                            this.syncConfig.EntityType.Name, entity.GlobalId);
                                        entity.LoadAssociations();
                                        entity.EntityMapper.DeleteEntity(entity, false);

                                    }
                                }
                            }
                        }
                        else if (centralEntities.ContainsKey(evtid) == false)
                        { // This is a Central updatabe entity that appears to be deleted centrally but we never got the delete.
                            entity = BusinessRegistry.Factory.CreateEntity(this.syncConfig.EntityType);
                            if (entity.LoadByGarlavexId(new BusinessId(evtid)))
                            {
                                // If it was a delete type entity, the delete was probably 'lost' somewhere - delete although it could be a central
                                // remote id problem - but we found it by GarlavexId and we're not supposed to get GarlavexId's wrong.
                                if (this.deleteOnFullSync)
                                {
                                    Logger.LogNotice(Logger.DATASYNC, "{0} Entity was deleted since it didn't exist in central full sync.  GarlavexId={1}, GlobalId={2}",
                                        this.syncConfig.EntityType.Name, evtid.ToString(), entity.GlobalId);
                                    entity.LoadAssociations();
                                    entity.EntityMapper.DeleteEntity(entity, false);
                                }
                                else // it's a local entity that no longer is valid on central - reset the GarlavexId so we can send a delete request if this is
                                {	// a bi-directional type
                                    Logger.LogError(Logger.DATASYNC, "{0} Entity was onpremise but not in central full sync.  Resetting the onpremise GARLAVEXId.  GarlavexId={1}, GlobalId={2}",
                                        this.syncConfig.EntityType.Name, evtid.ToString(), entity.GlobalId);
                                    entity.GarlavexId = new BusinessId(0);
                                    entity.GlobalId = new BusinessString("");
                                    entity.EntityMapper.Save(entity);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
