/*
 * Wraps the broker's conversation with the Central web service: registering the site, asking
 * Central what to do next, exchanging checkpoint batches of site operations, and confirming or
 * closing each operation. It also builds outgoing request operations, and each of these is first
 * saved locally as a queued BrokerOperation whose database id becomes the request's RemoteKey.
 * Register must succeed before the other calls, because it fills registrationInfo and most other
 * members read its BrokerID or BrokerKey without a null check. Register also sets timeDifference,
 * which Checkin uses to stamp Central time. Checkin keeps the batchNum and failureCount counters.
 */
#region System Includes
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
#endregion
#region GARLAVEX Framework Includes
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Logging;
#endregion
#region Local Project Includes
//...none
#endregion
namespace GARLAVEX.StoreConnector
{
    /// <summary>
    /// Class containing helper methods for abstracting the 
    /// mechanism of confirming operations with Central.
    /// </summary>
    public class CentralProtocol
    {
        //=====================================
        // Class Attributes/Constructors
        //=====================================
        private int failureCount;
        /// <summary>
        /// Web service proxy taken from GlobalRegistry once, at construction; its timeout is set
        /// only when it is non-null.
        /// </summary>
        private Central garlavexCentral;
        /// <summary>
        /// Null until Register succeeds. Register clears it first, so a failed registration leaves
        /// it null, and BrokerId then reports 0 and Control skips Central.
        /// </summary>
        private CRegOut registrationInfo;
        /// <summary>
        /// Offset between local time and Central time, recomputed by each Register and used by
        /// Checkin to turn local time into Central time; it stays zero if registration fails.
        /// </summary>
        private TimeSpan timeDifference;
        /// <summary>
        /// Last batch number handed out; Checkin pre-increments it, so the first new batch is
        /// numbered 1.
        /// </summary>
        private int batchNum;
        public IServiceBroker Engine { get { return engine; } }
        private IServiceBroker engine;
        /// <summary>
        /// callTimeout is in seconds; engine supplies the broker state reported in each checkpoint.
        /// </summary>
        public CentralProtocol(IServiceBroker engine, int callTimeout)
        {
            this.engine = engine;
            failureCount = 0;
            garlavexCentral = GlobalRegistry.GetCentralWebService();
            SetWebServiceTimeout(callTimeout);
            registrationInfo = null;
            timeDifference = TimeSpan.Zero;
            batchNum = 0;
        }

        private void SetWebServiceTimeout(int callTimeout)
        {
            if (garlavexCentral != null)
            {
                // The proxy timeout is in milliseconds, so a callTimeout of 30 gives 30000.
                garlavexCentral.Timeout = callTimeout * 1000;
            }
        }

        private FTPClient ftpClient;
        public FTPClient FtpClient
        {
            get
            {

                // The client is built on first access from the registration's FTP settings and
                // then cached, so a later Register does not rebuild it; reading this before
                // Register dereferences a null registrationInfo.
                if (ftpClient == null)
                {
                    // Convert.ToUInt16 throws if the port value does not fit 0..65535.
                    ftpClient = new FTPClient(
                        registrationInfo.FTPServer,
                        Convert.ToUInt16(registrationInfo.FTPPort),
                        registrationInfo.FTPUsername,
                        registrationInfo.FTPPassword);
                }
                return ftpClient;
            }
        }

        //=====================================
        // Public Methods
        //=====================================
        #region Broker Methods

        public int FailureCount
        {
            get { return failureCount; }
        }

        public TimeSpan TimeDifference
        {
            get { return timeDifference; }
        }

        /// <summary>
        /// Returns GlobalRegistry.GetCentralWebService().
        /// </summary>
        public Central CentralWebService
        {
            get { return garlavexCentral; }
        }

        /// <summary>
        /// Obtains the broker ID from the current registration info.
        /// </summary>
        public int BrokerId
        {
            get
            {
                // Reports 0 while no registration has succeeded.
                if (registrationInfo != null)
                {
                    return registrationInfo.BrokerID;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Determines whether or not a given operation name is a download type.
        /// </summary>
        /// <param name="operation">The name of the operation.</param>
        /// <returns>True, if the operation is a download operation.  False otherwise.</returns>
        public bool IsDownloadOperation(string operation)
        {
            bool isDownload = false;
            // Null yields false; otherwise a case-sensitive prefix test, so "Export_Entity" is a
            // download and "export_entity" is not.
            if (operation != null)
                isDownload = operation.StartsWith("Export");
            return isDownload;
        }

        /// <summary>
        /// Determines whether or not a given operation name is an upload type.
        /// </summary>
        /// <param name="operation">The name of the operation.</param>
        /// <returns>True, if the operation is an upload operation.  False otherwise.</returns>
        public bool IsUploadOperation(string operation)
        {
            // Same rule with the "Import" prefix: "Import_FileStore" is true, null is false.
            return operation != null && operation.StartsWith("Import");
        }

        /// <summary>
        /// Sends a registration to Central.
        /// </summary>
        /// <param name="vsfStatus">Status of the Site to be registered.</param>
        public CRegOut Register(VSFStatus vsfStatus)
        {
            // Start with no registration info.
            registrationInfo = null;
            // Prepare request for Central.
            CRegIn request = new CRegIn();
            // Builds the registration request from the site status, this assembly's version, the
            // machine name and IP address, and the broker identity in the machine configuration.
            request.SiteID = vsfStatus.SiteId;
            request.BrokerVersion = this.GetType().Assembly.GetName().Version.ToString();
            request.SourceMachine = System.Environment.MachineName;
            request.SourceAddress = NetUtils.GetIPAddress();
            request.CentralRev = 18;
            request.FormatRev = 19;
            // Local time in month/day/year form with a 24-hour clock and the invariant culture, so
            // the text does not depend on the machine's regional settings.
            request.RemoteTime = DateTime.Now.ToString("M/d/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            request.AccessKey = vsfStatus.AccessKey;
            request.SiteKey = vsfStatus.SiteKey;
            // The configured broker id wins; a configured 0 falls back to the id stored in the
            // site status.
            request.BrokerID = MachineConfig.Current.BrokerGarlavexId;
            request.BrokerCode = MachineConfig.Current.BrokerCode;
            request.IsPrimary = MachineConfig.Current.BrokerIsPrimary;

            // Check for Legacy Broker Support
            if (request.BrokerID == 0)
            {
                request.BrokerID = vsfStatus.BrokerId;
            }
            // Only a primary broker with no configured remote id gets one: it reuses the status
            // value unless that is empty or "0", in which case a new global id is created. The
            // value is written to both places, and the status copy is persisted by the Save at the
            // end.
            if (String.IsNullOrEmpty(MachineConfig.Current.BrokerRemoteId) && MachineConfig.Current.BrokerIsPrimary)
            {
                if (String.IsNullOrEmpty(vsfStatus.BrokerRemoteId) || vsfStatus.BrokerRemoteId == "0")
                {
                    vsfStatus.BrokerRemoteId = DBEntityMapper.CreateSystemGlobalId();
                }
                MachineConfig.Current.BrokerRemoteId = vsfStatus.BrokerRemoteId;
            }
            // A non-primary broker with no configured remote id sends an empty or null RemoteID.
            request.RemoteID = MachineConfig.Current.BrokerRemoteId;
            // Cleared before Central is contacted so that any exception below leaves the offset at
            // zero rather than stale.
            timeDifference = TimeSpan.Zero;

            // Log the risk able info:
            Logger.LogNotice(LogCategory.Protocol,
                "CentralProtocol.Register - Machine={0}, SourceIP={1}, SiteKey={2:0000}-{3}, BrokerId={4} BrokerRemoteId={5} IsPrimary={6} BrokerCode={7}",
                request.SourceMachine, request.SourceAddress, request.SiteID, request.SiteKey, request.BrokerID,
                request.RemoteID, request.IsPrimary, request.BrokerCode);

            // Try to update the registration, but if we get a mismatch error try to re-register.
            int retries = 0;
            // At most two attempts. A null reply throws at once. A BrokerMismatch on the first
            // attempt clears BrokerID to 0 and retries, letting Central resolve the broker itself.
            // Any other failure, or a mismatch on the second attempt, throws, so the loop only
            // exits normally on Success.
            CRegOut rtnInfo;
            do
            {
                retries++;
                // Contact the Web Service
                rtnInfo = garlavexCentral.Register(request);
                // Check Register Validation Results
                if (rtnInfo == null)
                    throw new VSFException(VSFLayer.Broker, "Central registration failed.  Central returned NULL!");
                else if (rtnInfo.ResultCode != CTRLResult.Success)
                {
                    // Trace: attempt 1 returns BrokerMismatch with retries 1, BrokerID becomes 0,
                    // and the loop test (not Success, 1 < 2) runs attempt 2; if that returns
                    // Success the loop ends.
                    if ((rtnInfo.ResultCode == CTRLResult.BrokerMismatch) && (retries == 1))
                    {
                        request.BrokerID = 0;
                    }
                    else
                    {
                        throw new VSFException(VSFLayer.Broker,
                            String.Format("Unable to register with Central ResultCode={0}", rtnInfo.ResultCode));
                    }
                }
            } while ((rtnInfo.ResultCode != CTRLResult.Success) && (retries < 2));

            if (rtnInfo.ResultCode != CTRLResult.Success)
                throw new VSFException(VSFLayer.Broker,
                      String.Format("Unable to register with Central ResultCode={0}", rtnInfo.ResultCode));
            // Save the registration info
            registrationInfo = rtnInfo;

            // Recalculate the time difference so everyone knows it
            timeDifference = Timeline.CalculateTimeDifference(DateTime.Parse(rtnInfo.CentralTime), rtnInfo.ProcessTime);
            // Logged once the offset from Central's reported time and processing time has been
            // stored for later checkpoints.
            Logger.LogTrace(LogCategory.Protocol, "CentralProtocal.Register", "Time Difference Computed as {0}!", timeDifference);

            // Update BrokerID in case it was changed via server side registration or it was the first time a broker was created.
            MachineConfig.Current.BrokerGarlavexId = rtnInfo.BrokerID;
            // Central may hand back a new access key; an empty reply keeps the current one.
            if (!String.IsNullOrEmpty(rtnInfo.AccessKey))
            {
                vsfStatus.AccessKey = rtnInfo.AccessKey;
            }
            // Only the primary broker records the broker id and key in the site status; a
            // secondary keeps the stored values, although the machine configuration id is updated
            // either way.
            if (MachineConfig.Current.BrokerIsPrimary)
            {
                vsfStatus.BrokerId = rtnInfo.BrokerID;
                vsfStatus.BrokerKey = rtnInfo.BrokerKey;
            }
            // Persists any new access key, broker id and key, and remote id set above.
            vsfStatus.Save();

            return rtnInfo;
        }

        /// <summary>
        /// Contacts WebService to find out what to do.
        /// </summary>
        /// <returns>CentralControls for BrokerControl.</returns>
        public CTRLControl Control()
        {
            // Before registration no call is made and ContinueFast is returned.
            CTRLControl ctrl = CTRLControl.ContinueFast;
            if (registrationInfo == null)
                return CTRLControl.ContinueFast;
            try
            {
                // Any exception from the service call propagates to the caller.
                ctrl = garlavexCentral.Control(registrationInfo.BrokerID);
            }
            catch (Exception e)
            {
                throw e;
            }
            return ctrl;
        }

        /// <summary>
        /// Sends CheckPoint operations to Central.
        /// </summary>
        /// <param name="ops">Site operations to send.</param>
        /// <param name="newBatch">True to start a new batch number.</param>
        /// <param name="returnOps">True to ask Central to return operations.</param>
        /// <returns>The checkpoint result, or null if Central returned nothing.</returns>
        public CCheckOut Checkin(List<CSiteOp> ops, bool newBatch, bool returnOps)
        {
            // ops must be non-null; its count sizes the array copied into the request.
            int numOps = ops.Count;
            // Batch 0 is sent when newBatch is false. Otherwise batchNum advances first, e.g. from
            // 4 to 5, and 5 is sent.
            int batch = 0;

            //  Update the Batch Number. 
            if (newBatch)
            {
                batch = ++batchNum;
            }

            // Send checkpoint to central.
            CCheckOut checkout = null;
            CCheckIn checkIn = new CCheckIn();
            // Requires a prior successful Register; registrationInfo is dereferenced without a
            // check.
            checkIn.BrokerID = registrationInfo.BrokerID;
            checkIn.BatchNum = batch;
            checkIn.BrokerKey = registrationInfo.BrokerKey;
            checkIn.BrokerMode = this.GetBrokerModeFromBrokerState(engine.BrokerState);
            checkIn.SiteOps = new CSiteOp[numOps];
            // Reads the access key from the current status, which Register may have just replaced.
            checkIn.AccessKey = VSFStatus.GetCurrent().AccessKey;
            checkIn.ReturnOps = returnOps;
            // The copy fits because the array was sized from ops.Count.
            ops.CopyTo(checkIn.SiteOps);

            try
            {
                // One timestamp serves twice: it stamps the request, and it is the start point for
                // measuring how long the Central call took.
                DateTime remoteTimeStart = DateTime.Now;
                checkIn.RemoteTime = remoteTimeStart.ToString("M/d/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                // The same instant shifted by the registration offset gives Central's clock, in
                // the same invariant format as RemoteTime.
                checkIn.CentralTime = Timeline.AdjustToCentralTime(remoteTimeStart, timeDifference).ToString("M/d/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                checkout = garlavexCentral.Checkpoint(checkIn);
                TimeSpan centerCallDuration = DateTime.Now - remoteTimeStart;
                // A null reply counts as one failure and returns null without throwing.
                if (checkout == null)
                {
                    failureCount++;
                    return null;
                }
                // Success checks the offset and rewrites CentralTime; TooBusy only logs and
                // returns the reply as is; every other code throws, and the catch below counts it.
                switch (checkout.ResultCode)
                {
                    case CTRLResult.Success:
                        Timeline.ValidateTimeDifference(DateTime.Parse(checkout.CentralTime), checkout.ProcessTime, timeDifference);
                        // Replaces the reply's CentralTime with Central's time advanced by the
                        // measured round-trip, so callers get an estimate of Central's clock at
                        // the moment the reply arrived.
                        checkout.CentralTime = Timeline.AdjustForCallDuration(DateTime.Parse(checkout.CentralTime), centerCallDuration).ToString("M/d/yyyy HH:mm:ss");
                        break;
                    case CTRLResult.BadTimeSync:
                        throw new Exception("Checkin failed. Bad Time Sync returned by Central from Checkpoint!");
                    case CTRLResult.TooBusy:
                        Logger.LogNotice(GARLAVEX.RetailFramework.Logging.LogCategory.Protocol, "CentralProtocol.Checkin", "Central is too busy to process checkpoint.  No operations to process.");
                        break;
                    case CTRLResult.Deactivated:
                        throw new Exception("Checkin failed. Central has been deactivated and cannot process Checkpoint!");
                    case CTRLResult.BadAccessKey:
                        throw new Exception("Checkin failed. Site AccessKey is not valid!");
                    case CTRLResult.CentralError:
                        throw new Exception("Checkin failed. General CentralError returned");
                    default:
                        String error = String.Format("Checkin failed. Unknown Central Result Value {0}", (int)checkout.ResultCode);
                        throw new Exception(error);
                }
            }
            catch (Exception e)
            {
                // Every exception, whether from the service call, a date parse or the switch
                // above, adds exactly one failure before being rethrown.
                failureCount++;
                throw e;
            }
            return checkout;
        }

        #endregion

        #region Central Confirm Operation Methods
        //=====================================
        // Public Methods
        //=====================================

        /// <summary>
        /// Asks Central to confirm an operation for processed operations.
        /// </summary>
        /// <param name="siteOp">Site operation to confirm.</param>
        public void CloseOperationSuccess(CSiteOp siteOp)
        {
            // Closing with success carries no result text and no results file; the six-argument
            // overload supplies zero elapsed time and zero bytes.
            ConfirmOperation(siteOp, CentralTokens.OperationStatus.Status_Close, null, true, null, false);
        }

        /// <summary>
        /// Asks Central to confirm an operation for failed operations.
        /// </summary>
        /// <param name="siteOp">Site operation to confirm.</param>
        /// <param name="result">Result of the operation to confirm.</param>
        public void CloseOperationFail(CSiteOp siteOp, String result)
        {
            // Closing with failure passes the caller's result text; the local operation is looked
            // up by RemoteKey and marked Failed.
            ConfirmOperation(siteOp, CentralTokens.OperationStatus.Status_Close, null, false, result, false);
        }

        /// <summary>
        /// Asks Central to confirm an operation for successful transactions.
        /// </summary>
        /// <param name="siteOp">Site operation to confirm.</param>
        /// <param name="result">Result of the operation to confirm.</param>
        public void ConfirmOperationSuccess(CSiteOp siteOp, String result, bool fResultsFile, int elapsedTime, long numBytesXfer)
        {
            // No BrokerOperation is passed, so ConfirmOperation looks one up by siteOp.RemoteKey
            // after Central accepts.
            ConfirmOperation(siteOp, CentralTokens.OperationStatus.Status_Confirm, null, true, result, fResultsFile, elapsedTime, numBytesXfer);
        }

        /// <summary>
        /// Asks Central to confirm an operation for successful operations.
        /// </summary>
        /// <param name="operation">BrokerOperation being confirmed.</param>
        /// <param name="result">Result of the operation to confirm.</param>
        public void ConfirmOperationSuccess(CSiteOp siteOp, BrokerOperation operation,
                                String result, bool fResultsFile, int elapsedTime, long numBytesXfer)
        {
            // Passing the already loaded BrokerOperation skips the database lookup in
            // ConfirmOperation.
            ConfirmOperation(siteOp, CentralTokens.OperationStatus.Status_Confirm, operation, true,
                result, fResultsFile, elapsedTime, numBytesXfer);
        }

        /// <summary>
        /// Asks Central to confirm an operation for failed transactions.
        /// </summary>
        /// <param name="siteOp">Site operation to confirm.</param>
        /// <param name="result">Result of the operation to confirm.</param>
        public void ConfirmOperationFail(CSiteOp siteOp, String result, bool fResultsFile, int elapsedTime, long numBytesXfer)
        {
            // Failure variant of the confirm; the local operation found by RemoteKey is marked
            // Failed.
            ConfirmOperation(siteOp, CentralTokens.OperationStatus.Status_Confirm, null, false, result, fResultsFile, elapsedTime, numBytesXfer);
        }

        /// <summary>
        /// Asks Central to confirm an operation for failed operations.
        /// </summary>
        /// <param name="operation">BrokerOperation being confirmed.</param>
        /// <param name="result">Result of the operation to confirm.</param>
        public void ConfirmOperationFail(CSiteOp siteOp, BrokerOperation operation,
                                String result, bool fResultsFile, int elapsedTime, long numBytesXfer)
        {
            // Failure variant that updates the supplied BrokerOperation directly.
            ConfirmOperation(siteOp, CentralTokens.OperationStatus.Status_Confirm, operation,
                false, result, fResultsFile, elapsedTime, numBytesXfer);
        }

        /// <summary>
        /// Retail Database Query for an operation.
        /// </summary>
        /// <param name="remoteKey">Remote key of the broker operation.</param>
        /// <returns>The broker operation, or null if not found.</returns>
        public BrokerOperation FindBrokerOperation(int remoteKey)
        {
            // Validate with RemoteKey.
            BrokerOperation brokerOp = new BrokerOperation();
            // RemoteKey is the local BrokerOperation id assigned when the request was created; a
            // failed Load yields null.
            if (brokerOp.Load(new BusinessId(remoteKey)))
            {
                return brokerOp;
            }
            return null;
        }

        /// <summary>
        /// Process a Broker Communication.
        /// </summary>
        /// <param name="siteOp">CSiteOp Broker Protocol.</param>
        /// <param name="operation">BrokerOperation internal Broker object</param>
        /// <returns>OperationState Broker Operation State Machine</returns>
        public OperationState GetNextOperationState(CSiteOp siteOp, BrokerOperation operation)
        {
            OperationState localState = OperationState.Failed;
            // A missing local record is reported as Failed; siteOp must still be non-null for the
            // log message.
            if ((operation == null))
            {
                GARLAVEX.RetailFramework.Logging.Logger.LogWarning(LogCategory.Protocol, "CentralProtocol.GetNextOperationState",
                    "OpId {0} : Received operation not found.  This operation will be ignored.", siteOp.OperationID);
                return OperationState.Failed;
            }
            // Central's state arrives as text and is compared with the enum member names exactly
            // and case-sensitively.
            if (siteOp.State == CentralTokens.OperationStates.OperationPassed.ToString())
            {
                // A finished operation keeps its stored state. An unfinished download still has
                // local work to do, so it moves to Processing, while an unfinished upload is done
                // once Central reports it passed.
                if (operation.IsComplete())
                {
                    // Already Complete.  Check the state.
                    localState = operation.OpState;
                }
                else if (IsDownloadOperation(siteOp.Operation))
                {
                    localState = OperationState.Processing;
                }
                else
                {
                    localState = OperationState.Succeeded;
                }
            }
            else if (siteOp.State == CentralTokens.OperationStates.TransmitApproved.ToString())
            {
                // Approval to transmit is only meaningful for unfinished work; on a completed
                // operation it is logged as an error and failed.
                if (operation.IsComplete())
                {
                    GARLAVEX.RetailFramework.Logging.Logger.LogError(LogCategory.Protocol, "CentralProtocol.GetNextOperationState",
                      "Broker received a TransmitApproved request for an operation marked as complete. OpState={0} Central Params={1}",
                      operation.OpState.ToString(), siteOp.Params);
                    localState = OperationState.Failed;
                }
                else
                {
                    localState = OperationState.Processing;
                }
            }
            else if (siteOp.State == CentralTokens.OperationStates.TransmitConfirmed.ToString())
            {
                // Already confirmed for transmission, so nothing more is done locally.
                localState = OperationState.Ignore;
            }
            else if (siteOp.State == CentralTokens.OperationStates.OperationQueued.ToString())
            {
                // Still waiting at Central, so nothing is done yet.
                localState = OperationState.Ignore;
            }
            else if (siteOp.State == CentralTokens.OperationStates.OperationFailed.ToString())
            {
                // Central's failure is logged and mirrored locally as Failed.
                GARLAVEX.RetailFramework.Logging.Logger.LogWarning(LogCategory.Protocol, "CentralProtocol.GetNextOperationState",
                           "OpId {0} : Central failed Operation.", siteOp.OperationID);
                localState = OperationState.Failed;
            }
            else
            {
                // Any other state string fails the operation rather than leaving it pending.
                GARLAVEX.RetailFramework.Logging.Logger.LogWarning(LogCategory.Protocol, "CentralProtocol.GetNextOperationState",
                               "OpId {0} : {1}-Operation state not supported. The operation will be failed.",
                              siteOp.OperationID, siteOp.State.ToString());
                localState = OperationState.Failed;
            }
            return localState;
        }
        #endregion

        #region UploadEntity Operation Request Helpers
        public CSiteOp NewUploadEntityOperation(CentralTokens.Entities entityToken,
            SyncOwner syncOwner, CentralTokens.Formats formatToken, 
            DateTime lastCentralSyncTime)
        {
            // Defaults to an Update action with no options or comment and forwards to the full
            // overload.
            CentralTokens.Actions actionToken = CentralTokens.Actions.Update;
            CentralTokens.Options optionToken = CentralTokens.Options.NullToken;
            return NewUploadEntityOperation(entityToken, syncOwner,
                formatToken, actionToken, optionToken, null, lastCentralSyncTime);
        }
        public CSiteOp NewUploadEntityOperation(CentralTokens.Entities entityToken,
            SyncOwner syncOwner, CentralTokens.Formats formatToken,
            CentralTokens.Actions actionToken, DateTime lastCentralSyncTime)
        {
            // Caller chooses the action; options default to none and there is no comment.
            CentralTokens.Options optionToken = CentralTokens.Options.NullToken;
            return NewUploadEntityOperation(entityToken, syncOwner,
                formatToken, actionToken, optionToken, null, lastCentralSyncTime);
        }
        public CSiteOp NewUploadEntityOperation(CentralTokens.Entities entityToken,
            SyncOwner syncOwner, CentralTokens.Formats formatToken,
            CentralTokens.Actions actionToken, CentralTokens.Options optionToken,
            DateTime lastCentralSyncTime)
        {
            // Forwards with no comment.
            return NewUploadEntityOperation(entityToken, syncOwner,
                formatToken, actionToken, optionToken, null, lastCentralSyncTime);
        }
        public CSiteOp NewUploadEntityOperation(CentralTokens.Entities entityToken,
            SyncOwner syncOwner, CentralTokens.Formats formatToken,
            CentralTokens.Actions actionToken, CentralTokens.Options optionToken, 
            String comment, DateTime lastCentralSyncTime)
        {
            // Saves a queued local BrokerOperation first, because its database id becomes the
            // RemoteKey that Central echoes back and that FindBrokerOperation later loads.
            CSiteOp op = new CSiteOp();
            StringBuilder sb = new StringBuilder(64);

            String etoken = entityToken.ToString();
            String ftoken = formatToken.ToString();
            String atoken = actionToken.ToString();

            // Create a new broker operation.
            BrokerOperation op2 = new BrokerOperation();
            op2.BrokerId = registrationInfo.BrokerID;
            op2.OpState = OperationState.Queued;
            op2.OperationId = 0;
            op2.EntityToken = new BusinessString(etoken);
            // A null comment leaves the record's comment unset.
            if (comment != null)
            {
                op2.Comment = new BusinessString(comment);
            }
            // A Delete action is recorded as ImportDelete; every other action is recorded as
            // Import.
            if (actionToken == CentralTokens.Actions.Delete)
            {
                op2.EntityOp = EntityOperation.ImportDelete;
            }
            else
            {
                op2.EntityOp = EntityOperation.Import;
            }
            // The save assigns the id read on the next line; OperationId stays 0 until
            // ConfirmOperation stores Central's id.
            EntityContext<BrokerOperation>.Save(op2);
            op.RemoteKey = (int)op2.Id;

            // Convert to Central.
            op.Operation = CentralTokens.Operations.Import_Entity.ToString();
            // Timeline.NullDate means no previous sync, so /Since is left out; e.g.
            // "/Entity:Customer /Owner:Broker /Format:CustomerRegistration /Action:Update".
            // Otherwise /Since uses a 12-hour clock with milliseconds and AM/PM.
            if (lastCentralSyncTime == Timeline.NullDate)
                sb.AppendFormat("/Entity:{0} /Owner:{1} /Format:{2} /Action:{3}", etoken, syncOwner, ftoken, atoken);
            else
                sb.AppendFormat("/Entity:{0} /Owner:{1} /Format:{2} /Action:{3} /Since:{4}", etoken, syncOwner, ftoken, atoken, lastCentralSyncTime.ToString("M/d/yyyy hh:mm:ss.fff tt", CultureInfo.InvariantCulture));

            // Every enum member whose bits overlap the option value is appended in Enum.GetValues
            // order and joined by "|"; with two such flags set the text is "
            // /Options:First|Second". Members whose value is 0 never match.
            if (optionToken != 0)
            {
                bool needSep = false;
                sb.Append(" /Options:");
                foreach (CentralTokens.Options flag in Enum.GetValues(typeof(CentralTokens.Options)))
                {
                    if ((flag & optionToken) != 0)
                    {
                        if (needSep)
                            sb.Append("|");
                        sb.Append(flag.ToString());
                        needSep = true;
                    }
                }
            }
            op.Params = sb.ToString();
            return op;
        }
        #endregion

        #region UploadFileStore Operation Request Helpers
        /// <summary>
        /// Builds an upload request for a whole file store, backed by a queued local record with no
        /// entity or comment.
        /// </summary>
        public CSiteOp NewUploadFileStoreOperation(CentralTokens.FileStore fileStoreToken)
        {
            CSiteOp op = new CSiteOp();
            String ftoken = fileStoreToken.ToString();

            // Create a new broker operation.
            BrokerOperation op2 = new BrokerOperation();
            op2.BrokerId = registrationInfo.BrokerID;
            op2.OpState = OperationState.Queued;
            op2.OperationId = 0;
            EntityContext<BrokerOperation>.Save(op2);
            op.RemoteKey = (int)op2.Id;

            // Convert to Central.
            op.Operation = CentralTokens.Operations.Import_FileStore.ToString();
            // Only the store name is sent, e.g. "/FileStore:" followed by the enum member's name.
            op.Params = String.Format("/FileStore:{0}", ftoken);
            return op;
        }
        #endregion

        #region DownloadEntity Operation Request Helpers
        /// <summary>
        /// Builds a download request; like the upload helpers it saves the queued local record
        /// first and uses its id as RemoteKey.
        /// </summary>
        public CSiteOp NewDownloadEntityOperation(CTRLSyncItem syncItem, SyncOwner syncOwner, CentralTokens.Entities entityToken,
                    CentralTokens.Formats formatToken, CentralTokens.Actions actionToken, DateTime lastCentralSyncTime,
                    String comment)
        {
            // Create central request.
            CSiteOp op = new CSiteOp();
            String parmsStr;

            String etoken = entityToken.ToString();
            String ftoken = formatToken.ToString();
            String atoken = actionToken.ToString();

            // Create a new broker operation
            BrokerOperation op2 = new BrokerOperation();
            op2.BrokerId = registrationInfo.BrokerID;
            op2.OpState = OperationState.Queued;
            op2.EntityToken = new BusinessString(etoken);
            // A Delete action is recorded as ExportDelete; every other action is recorded as
            // Export.
            if (actionToken == CentralTokens.Actions.Delete)
            {
                op2.EntityOp = EntityOperation.ExportDelete;
            }
            else
            {
                op2.EntityOp = EntityOperation.Export;
            }
            op2.OperationId = 0;
            // The comment is stored unconditionally, unlike the upload helper, which skips a null
            // comment.
            op2.Comment = new BusinessString(comment);
            EntityContext<BrokerOperation>.Save(op2);
            op.RemoteKey = (int)op2.Id;
            op.Operation = CentralTokens.Operations.Export_Entity.ToString();
            // Same /Since rule as uploads: omitted for NullDate, otherwise 12-hour time with
            // milliseconds.
            if (lastCentralSyncTime == Timeline.NullDate)
                parmsStr = String.Format("/Entity:{0} /Owner:{1} /Format:{2} /Action:{3}", etoken, syncOwner, ftoken, atoken);
            else
                parmsStr = String.Format("/Entity:{0} /Owner:{1} /Format:{2} /Action:{3} /Since:{4}", etoken, syncOwner, ftoken, atoken, lastCentralSyncTime.ToString("M/d/yyyy hh:mm:ss.fff tt", CultureInfo.InvariantCulture));
            op.Params = parmsStr;
            return op;
        }
        #endregion

        #region UploadProcess (INSERT...SELECT) Operation Request Helpers
        /// <summary>
        /// Builds an upload request for a process; the local record keeps the queued file path.
        /// </summary>
        public CSiteOp NewUploadProcessOp(CentralTokens.Processes processToken, CentralTokens.Entities entityToken, 
            String outqueueFile)
        {
            CSiteOp csOp = new CSiteOp();
            String paramStr;

            String ptoken = processToken.ToString();
            String etoken = entityToken.ToString();

            BrokerOperation op2 = new BrokerOperation();
            op2.BrokerId = registrationInfo.BrokerID;
            op2.OpState = OperationState.Queued;
            op2.QueuedFile = new BusinessString(outqueueFile);
            op2.OperationId = 0;
            EntityContext<BrokerOperation>.Save(op2);
            csOp.RemoteKey = (int)op2.Id;

            csOp.Operation = CentralTokens.Operations.Import_Process.ToString();
            // NullToken sends only the process name. Customer adds the Broker owner and the
            // CustomerRegistration format. Any other entity is sent without a format and logged as
            // an error, but the request is still returned.
            switch (entityToken)
            {
                case CentralTokens.Entities.NullToken:
                    paramStr = "/Process:" + ptoken;
                    break;
                case CentralTokens.Entities.Customer:
                    paramStr = String.Format("/Process:{0} /Entity:{1} /Owner:{2} /Format:{3}",
                        ptoken, etoken, SyncOwner.Broker, CentralTokens.Formats.CustomerRegistration.ToString());
                    break;
                default:
                    paramStr = String.Format("/Process:{0} /Entity:{1} /Owner:{2}", ptoken, etoken, SyncOwner.Broker);
                    Logger.LogError(LogCategory.Protocol, "CentralProtocol.NewUploadProcessOp", "Unhandled Upload Entity Format {0} with paramStr={1}!", entityToken.ToString(), paramStr);
                    break;
            }
            csOp.Params = paramStr;
            return csOp;
        }
        #endregion

        #region DownloadFileStore Operation Request Helpers
        /// <summary>
        /// Builds a file store download request, optionally asking for the manifest and restricting
        /// files by a mask.
        /// </summary>
        public CSiteOp NewDownloadFileStoreOperation(int[] syncCounters, int iSyncCounter,
              CentralTokens.FileStore filestoreName, bool downloadManifest, String fileMask)
        {
            CSiteOp op = new CSiteOp();
            String parmsStr;
            var filestoreToken = filestoreName.ToString();

            // Create BrokerOperation
            BrokerOperation op2 = new BrokerOperation();
            op2.BrokerId = registrationInfo.BrokerID;
            op2.OpState = OperationState.Queued;
            op2.OperationId = 0;
            EntityContext<BrokerOperation>.Save(op2);
            // Reads the id's Value directly, where the other helpers cast it to int.
            op.RemoteKey = op2.Id.Value;

            // Create Central Request
            op.Operation = CentralTokens.Operations.Export_FileStore.ToString();
            // Parameters are appended in a fixed order; with a manifest and the mask "*.xml" the
            // text ends " /Manifest /Mask:*.xml". A null mask leaves /Mask out.
            parmsStr = "/FileStore:" + filestoreToken;
            if (downloadManifest)
            {
                parmsStr += " /Manifest";
            }
            if (fileMask != null)
            {
                parmsStr += " /Mask:" + fileMask;
            }
            op.Params = parmsStr;
            return op;
        }
        #endregion

        //=====================================
        // Private Methods
        //=====================================

        /// <summary>
        /// maps BrokerState to WS Extern representation
        /// </summary>
        private CTRLBrokerMode GetBrokerModeFromBrokerState(BrokerState brokerState)
        {
            // Initializing, Processing and ActiveIdle are all reported as Active and Sleeping as
            // Sleeping; any other state is sent as Unknown.
            switch (brokerState)
            {
                case BrokerState.Initializing:
                case BrokerState.Processing:
                case BrokerState.ActiveIdle:
                    return CTRLBrokerMode.Active;
                case BrokerState.Sleeping:
                    return CTRLBrokerMode.Sleeping;
                default:
                    return CTRLBrokerMode.Unknown;
            }
        }

        /// <summary>
        /// Asks Central to confirm an operation.
        /// </summary>        
        private void ConfirmOperation(CSiteOp siteOp, CentralTokens.OperationStatus confirmStatus,
             BrokerOperation operation, bool isSuccess, String result, bool fResultsFile)
        {
            // Used by the Close calls, which report no timing or transfer size.
            ConfirmOperation(siteOp, confirmStatus, operation, isSuccess, result, fResultsFile, 0, 0);
        }

        /// <summary>
        /// Asks Central to confirm an operation.
        /// </summary>        
        private void ConfirmOperation(CSiteOp siteOp, CentralTokens.OperationStatus confirmStatus, 
             BrokerOperation operation, bool isSuccess, String result, bool fResultsFile,
             int elapsedTime, long numBytesXfer)
        {
            // Sends exactly one operation status per call, carrying Central's OperationID and the
            // broker's RemoteKey so both sides can match it.
            CTRLResult checkResult;
            CConfirm confirm = new CConfirm();
            confirm.BrokerID = registrationInfo.BrokerID;
            confirm.BrokerKey = registrationInfo.BrokerKey;
            confirm.AccessKey = VSFStatus.GetCurrent().AccessKey;
            confirm.SetOps = new CSetOp[1];
            confirm.SetOps[0] = new CSetOp();
            confirm.SetOps[0].Success = isSuccess;
            confirm.SetOps[0].Status = confirmStatus.ToString();
            confirm.SetOps[0].Result = result;
            confirm.SetOps[0].HasResults = fResultsFile;
            confirm.SetOps[0].LoadTime = elapsedTime;
            // The byte count is narrowed to int; in the default unchecked context a value above
            // int.MaxValue keeps only its low 32 bits.
            confirm.SetOps[0].NumBytes = (int)numBytesXfer;
            confirm.SetOps[0].OperationID = siteOp.OperationID;
            confirm.SetOps[0].RemoteKey = siteOp.RemoteKey;

            try
            {
                //  We do not want to ignore ConfirmResult.
                checkResult = garlavexCentral.ConfirmOps(confirm);
                // Only BadAccessKey is turned into an exception here; any other result code is
                // accepted and the local update still runs.
                if (checkResult == CTRLResult.BadAccessKey)
                {
                    throw new Exception("BadAccessKey returned from ConfirmOps.");
                }
            }
            catch (Exception e)
            {
                // On any failure the error is logged with the broker's id and key and rethrown, so
                // the local operation is left unchanged.
                Logger.LogError(LogCategory.Protocol, "CentralProtocol.ConfirmOperation",
                    "Confirm Operations Failed for BrokerID={0} and BrokerKey={1}.  Exception={2}", 
                    registrationInfo.BrokerID, registrationInfo.BrokerKey, e.Message);
                throw e;
            }

            // Callers that did not pass the operation have it loaded by RemoteKey; if none is
            // found no local update is made and no error is raised.
            if (operation == null)
            {
                operation = FindBrokerOperation(siteOp.RemoteKey);
            }
            
            //  After Confirm set OperationId and State.
            if (operation != null)
            {
                // Records Central's operation id and sets the local state from isSuccess alone, so
                // Close and Confirm both end in Succeeded or Failed.
                operation.OperationId = siteOp.OperationID;
                if (isSuccess)
                {
                    operation.OpState = OperationState.Succeeded;
                }
                else
                {
                    operation.OpState = OperationState.Failed;
                }
                operation.EntityMapper.Save(operation);
            }
        }
    }
}
