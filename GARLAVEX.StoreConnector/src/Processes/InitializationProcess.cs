/*
 * Drives broker initialization across repeated Execute calls. It first requests a refresh of the
 * broker profile, then reads that profile from disk and requests a refresh of each entity
 * configured for export. Each call increments an iteration count and first feeds the check-out's
 * site operations through ProcessInitializationOps. That method matches them to tracked entities
 * by remote key, runs or closes them through the protocol, and marks entities complete.
 * IsProcessComplete reports done when every entry in entitiesToInit is complete, or after more
 * than 50 iterations.
 */
using System;
using System.Collections.Generic;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.StoreConnector.Operations;

namespace GARLAVEX.StoreConnector.Processes
{
	public class InitializationProcess : BusinessProcess
	{
        /// <summary>
        /// Tracks one entity's refresh: the remote key of its download operation, whether it has
        /// finished (passed or failed), and an operation-state string.
        /// </summary>
        private class InitializedEntity
        {
            public string EntityName;
            public bool Complete;
            public int RefreshOpId;
            public string OpResult;

            public InitializedEntity(string entityName)
            {
                EntityName = entityName;
                Complete = false;
                // The value -1 matches no operation until the real RemoteKey is assigned after the
                // request is built.
                RefreshOpId = -1;
                OpResult = CentralTokens.OperationStates.NullToken.ToString();
            }
        };

        private BrokerEngine broker;
        private CentralProtocol protocol;
        /// <summary>
        /// Counts Execute calls; IsProcessComplete reads it as a cap.
        /// </summary>
        private int numIterations;
        private List<InitializedEntity> entitiesToInit;

        public InitializationProcess(CentralProtocol protocol, BrokerEngine broker)
        {   
            this.protocol = protocol;
            this.broker = broker;

            numIterations = 0;
            entitiesToInit = new List<InitializedEntity>();
        }

        /// <summary>
        /// Return true when the broker is fully initialized.
        /// </summary>
        /// <returns></returns>
        public override bool IsProcessComplete()
        {
            // An empty list counts as complete, including before the first Execute call.
            bool allComplete = true;

            foreach (InitializedEntity ent in entitiesToInit)
            {
                if( !ent.Complete )
                {
                    allComplete = false;
                    break;
                }
            }

            //Failsafe to exit on error
            if (!allComplete && numIterations > 50)
            {
                // Example: once Execute has run 51 times with an entity still incomplete,
                // completion is forced and an error is logged instead of waiting indefinitely.
                allComplete = true;
                Logger.LogError(LogCategory.ServiceBroker, "InitializationProcess.IsProcessComplete", "Initializing failed.  Max iterations ({0}) exceeded.", numIterations);
            }

            return allComplete;
        }

        /// <summary>
        /// siteOps collects new requests for the caller to send. checkOut holds the operations
        /// returned since the last call and may be null.
        /// </summary>
        public void Execute(List<CSiteOp> siteOps, CCheckOut checkOut)
        {
            numIterations++;
			// Incoming results are applied before deciding what to request, so a completion
			// received in this call can trigger the next stage within the same call.
			ProcessInitializationOps( checkOut, entitiesToInit );
			
			// An empty list marks the first stage: the entity sync status is reset and only the
			// broker profile refresh is requested. If a later stage leaves the list empty, the
			// next call starts over here.
			if( entitiesToInit.Count == 0 )
            {
				DBEntityMapper.ResetEntitySyncStatus();

                //Writes the broker file
                InitializedEntity initEntity = new InitializedEntity(typeof(BrokerProfile).Name);
                
                CSiteOp siteOp = protocol.NewDownloadEntityOperation(
                    CTRLSyncItem.BrokerProfile,
                    SyncOwner.Central,
                    CentralTokens.Entities.BrokerProfile,
                    CentralTokens.Formats.BrokerProfile,
                    CentralTokens.Actions.Refresh,
                    (DateTime)BusinessDateTime.NullDate, 
                    null
                    );

                // Storing the remote key lets ProcessInitializationOps match the reply to this
                // entry.
                initEntity.RefreshOpId = siteOp.RemoteKey;
                siteOps.Add(siteOp);
                entitiesToInit.Add(initEntity);
			}
			else
            {
				// Only the head of the list is examined, and only while it is the profile entry.
				// Complete is set on failure as well as success, so this stage begins whether the
				// profile refresh passed or failed. Once the profile entry is replaced, this
				// branch requests nothing further.
				InitializedEntity initEntity = entitiesToInit[0];

				//once the centralProfile refresh is complete
				if( initEntity.EntityName.CompareTo( typeof(BrokerProfile).Name ) == 0 &&
					initEntity.Complete )
				{
					//Read the broker file
					BrokerProfile profile = BrokerProfile.CreateFromFile( MachineConfig.Current.MachineConfigPath );

					//and stop initializing entities from there
					entitiesToInit.RemoveAt(0);

					// Example: an entity whose Direction includes ExportHeaders but not Export
					// still qualifies. An entity with neither flag, or the BrokerProfile entry
					// itself, gets no refresh. Entries are added in profile order.
					foreach (EntitySyncConfig config in profile.EntitiesToSync)
                    {
                        //Skip brokerProfile - gets returned with setup operation
                        if (typeof(BrokerProfile).Name.CompareTo(config.EntityToken.ToString()) != 0 && 
                            (config.Direction & (SyncDir.Export | SyncDir.ExportHeaders)) != 0)
                        {
                            initEntity = new InitializedEntity(config.EntityToken.ToString());

                            // Each request uses the entity's own sync counter item, owner and
                            // update format, with BusinessDateTime.NullDate as the date, the same
                            // as the profile request.
                            CSiteOp siteOp = protocol.NewDownloadEntityOperation(
                                config.SyncCount,
                                config.Owner,
                                config.EntityToken,
                                config.UpdateFormat,
                                CentralTokens.Actions.Refresh,
                                (DateTime)BusinessDateTime.NullDate,
                                null
                                );

						    initEntity.RefreshOpId = siteOp.RemoteKey;
						    siteOps.Add( siteOp );
                            entitiesToInit.Add(initEntity);
                        }
                    }
				}
			}
        }

        /// <summary>
        /// Applies each operation in the check-out to the tracked entities, and returns at once
        /// when checkOut or its SiteOps is null. Null entries in the array are skipped.
        /// </summary>
        private void ProcessInitializationOps(CCheckOut checkOut, List<InitializedEntity> initEntities)
        {
			CSiteOp[] siteOps = null;

			if( checkOut != null )
				siteOps = checkOut.SiteOps;

			if( siteOps == null )
				return;

            //Process Each Operation:
            foreach (CSiteOp siteOp in siteOps)
            {
                if (siteOp != null)
                {
                    InitializedEntity initEntity = null;

                    // A linear search by RemoteKey. An operation with no match leaves initEntity
                    // null, meaning initialization did not request it.
                    foreach( InitializedEntity entity in initEntities )
                    {
                        if (entity.RefreshOpId == siteOp.RemoteKey)
                        {
                            initEntity = entity;
                            break;
                        }
                    }

                    BrokerOperation op = protocol.FindBrokerOperation( siteOp.RemoteKey );
                    // The protocol derives the state from the site operation and the broker's own
                    // record of it; the switch below acts on that state.
                    OperationState opState = protocol.GetNextOperationState(siteOp, op);
                    string message = "";
                    OperationHandler opHandler = null;

                    switch (opState)
                    {
                        case OperationState.Queued:
                        case OperationState.Processing: //already processing so process the action at hand
                            // Unmatched operations are refused with a fail confirmation instead of
                            // being run during initialization.
                            if (initEntity == null)
                            {
                                protocol.ConfirmOperationFail(siteOp, "Broker Initializating", false, 0, 0);
                                message = string.Format("OpId {0} : Received operation is not valid during broker initializtion.  Operation ignored.", siteOp.OperationID);
                                Logger.LogNotice(LogCategory.ServiceBroker, message);
                                broker.RaiseEventNotification(BrokerEventType.Information, message);
                                break;
                            }

                            try
                            {
                                // The final true is the isInitializing argument. Success is
                                // confirmed once Execute returns, but the entity stays incomplete
                                // until a later Succeeded state arrives.
                                opHandler = OperationHandler.CreateHandler(checkOut, siteOp, broker, protocol, true);  
                                opHandler.Execute();
                                opHandler.ConfirmOperationSuccess(siteOp, null);
                            }
                            catch (Exception ex)
                            {
                                //Only allow 1 download per entity at a time to minimize check in (rebuild 1st) and 
                                //primary key conflicts during import.
                                ImportEntityOperationHandler entityImportOp = opHandler as ImportEntityOperationHandler;

                                // opHandler is null when CreateHandler itself threw, so the cast
                                // yields null and no sync counter is cleared.
                                if( entityImportOp != null )
                                    broker.ClearSyncCounter(entityImportOp.Parameters.EntityToken);

                                message = "";

                                // VSFApplicationException messages are shown as they are; other
                                // exceptions are wrapped in a generic failure text.
                                if (ex is VSFApplicationException )
                                    message = string.Format("OpId {0} : {1}", siteOp.OperationID, ex.Message);
                                else
                                    message = string.Format("OpId {0} :  Operation Failed with Exception = {1}", siteOp.OperationID, ex.Message);

                                broker.RaiseEventNotification( BrokerEventType.Warning, message );                                
                                Logger.LogError(LogCategory.ServiceBroker, "InitializationProcess.ProcessInitializationOps", message);

                                if (opHandler != null)
                                    opHandler.ConfirmOperationFail(siteOp, ex.Message);
                                else
                                    protocol.ConfirmOperationFail(siteOp, ex.Message, false, 0, 0);

                                // initEntity is non-null here because unmatched operations break
                                // out earlier. The entity is finished with a failed result, so it
                                // no longer holds up completion.
                                initEntity.Complete = true;
                                initEntity.OpResult = CentralTokens.OperationStates.OperationFailed.ToString();
                            }							
                            break;
                        case OperationState.Succeeded:  //successfully completed the action
                            Logger.LogTrace(LogCategory.ServiceBroker, LogTraceLevel.Verbose, "BrokerEngine.ProcessInitializationOps",
                                "Close operation OpId {0}, RemoteKey {1}", siteOp.OperationID, siteOp.RemoteKey);

                            try
                            {
                                // Unmatched succeeded operations are still closed, just not
                                // recorded.
                                if (initEntity != null)
                                {
                                    // The entity is marked passed before closing, so it stays
                                    // complete even if closing throws below.
                                    initEntity.Complete = true;
                                    initEntity.OpResult = CentralTokens.OperationStates.OperationPassed.ToString();
                                }

                                opHandler = OperationHandler.CreateHandler(checkOut, siteOp, broker, protocol, true);
                                opHandler.CloseOperationSuccess(siteOp, null);
                            }
                            catch (Exception ex)
                            {
                                Logger.LogException(LogCategory.ServiceBroker, ex, "BrokerEngine.ProcessInitializationOps (OpId={0})", siteOp.OperationID);

                                message = string.Format("OpId {0} :  Operation Failed.  See ServiceBroker.log for details", siteOp.OperationID );
                                broker.RaiseEventNotification( BrokerEventType.Warning, message );
                                protocol.CloseOperationFail(siteOp, null);
                            }
                            break;

                        // A failure leaves the entity complete with a failed result, so
                        // IsProcessComplete does not wait on it.
                        case OperationState.Failed:  //Error during validating op
                            if (initEntity != null)
                            {
                                initEntity.Complete = true;
                                initEntity.OpResult = CentralTokens.OperationStates.OperationFailed.ToString();
                            }
                            
                            message = string.Format("OpId {0} : Operation Failed.  See ServiceBroker.log for details.", siteOp.OperationID);
                            Logger.LogWarning(LogCategory.ServiceBroker, "InitializationProcess.ProcessInitializationOps", message);
                            broker.RaiseEventNotification( BrokerEventType.Error, message );
                            protocol.CloseOperationFail(siteOp, null);
                            break;
                        case OperationState.Ignore:  //Received NACK from Central that the operation was already completed
                            {   //Only process if its not on the same entity
                                // Only unmatched operations are refused. A matched operation keeps
                                // its entity incomplete, so later calls wait for another state.
                                if (initEntity == null)
                                {
                                    protocol.ConfirmOperationFail(siteOp, "Broker Initializating", false, 0, 0);
                                    message = string.Format("OpId {0} : Received operation is not valid during broker initializtion.  Operation ignored.", siteOp.OperationID);
                                    Logger.LogNotice(LogCategory.ServiceBroker, message);
                                }
                                else
                                {//still waiting for central's queue to procss it.
                                    message = string.Format("Central still processing OpId {0} for {1}.", siteOp.OperationID, op.EntityToken);
                                    Logger.LogNotice(LogCategory.ServiceBroker, message);
                                    broker.RaiseEventNotification(BrokerEventType.Information, message);
                                }
                            }
                            break;
                        default:    //Unrecognized message so close it
                            // Any unrecognized state ends the entity as failed and closes the
                            // operation.
                            if (initEntity != null)
                            {
                                initEntity.Complete = true;
                                initEntity.OpResult = CentralTokens.OperationStates.OperationFailed.ToString();
                            }
                            protocol.CloseOperationFail(siteOp, null);
                            message = string.Format("OpId {0} : ProcessInitializationOps - OperationState '{1}' not recognized.", siteOp.OperationID, opState.ToString());
                            Logger.LogNotice(LogCategory.ServiceBroker, message);
                            broker.RaiseEventNotification(BrokerEventType.Error, message);
                            break;
                    }
                }
            }
        }
    }
}
