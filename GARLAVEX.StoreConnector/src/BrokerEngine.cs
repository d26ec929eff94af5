/*
 * Drives a store-side broker that registers and checks in with a central web service, exchanging
 * site operations and acting on central's control requests. Each Execute call first runs local
 * housekeeping processes, then uses timers to decide between polling central's Control endpoint
 * and doing a full check-in pass. A full pass registers if needed, checks in, and dispatches on a
 * BrokerState value that the engine moves between and announces through events. The state handlers
 * fill a shared list of outgoing operations from sync counters, entity configs and pending
 * deletes, and a later check-in submits that list. Sync counters, throttles, retry counts and the
 * protocol object are kept in fields that last across Execute calls, and a separate retry queue
 * re-requests single entities from central with a growing back-off.
 */
using System;
using System.Reflection;
using System.Collections;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Services;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.CentralWebService;
using System.IO;
using System.Text;
using System.Collections.Generic;
using GARLAVEX.StoreConnector.Processes;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.StoreConnector
{

    /// <summary>
    /// Derives from MarshalByRefObject, so callers in another app domain or over remoting work with
    /// this one instance by reference. All broker state lives here, and Execute is the only member
    /// that talks to central on a schedule.
    /// </summary>
    public class BrokerEngine : MarshalByRefObject, IServiceBroker
    {
		/// <summary>
		/// Passed to every CentralProtocol created in RegisterWithCentral.
		/// </summary>
		public const int WebServiceTimeout = 30;
		/// <summary>
		/// CloseProtocol drops the protocol and resets central data once its FailureCount reaches
		/// this value, that is at 5 or more failures.
		/// </summary>
		public const int CheckinFailureLimit = 5;
		/// <summary>
		/// Registration failure count at which RegisterWithCentral starts spacing attempts by
		/// RetryRegisterMinutes; the trace in RegisterWithCentral shows how this limit and the
		/// retry count interact.
		/// </summary>
		public const int MaxCentralRegisterAttempts = 5;
		/// <summary>
		/// Active check-ins granted whenever the broker enters Processing. Execute takes one off
		/// per full pass, and the active throttle applies while any remain.
		/// </summary>
		public const int MaxActiveCheckins = 40;
		/// <summary>
		/// Wait in minutes before the next registration try once failed registrations reach
		/// MaxCentralRegisterAttempts.
		/// </summary>
		public const int RetryRegisterMinutes = 30;
		/// <summary>
		/// Throttles are in seconds, because they feed AddSeconds. DefaultThrottle applies until
		/// central sends values and again after ClearCentralTimers. MinThrottle is the floor that
		/// CheckinThrottle enforces, so a central value of 5 still yields 15.
		/// </summary>
		public const int DefaultThrottle = 60;
		public const int MinThrottle = 15;

		/// <summary>
		/// Current state. It is read through the BrokerState property and changed only in
		/// SetBrokerState, which also raises the change events.
		/// </summary>
		private BrokerState brokerState;
		private CentralProtocol _protocol;
		private int _numProcessing;
		/// <summary>
		/// Multi-pass initialization run. It is created on the first Initializing pass and set back
		/// to null when it reports completion, so a non-null value means initialization is in
		/// progress.
		/// </summary>
		private GARLAVEX.StoreConnector.Processes.InitializationProcess _initializationProcess;
		/// <summary>
		/// Registration attempts since the last success or the last ClearCentralTimers. It goes up
		/// before each attempt and returns to 0 on success.
		/// </summary>
		private int _centralRegisterRetries;
		/// <summary>
		/// File store export requests set from outside through ExportOps.
		/// BuildDownloadFileStoreRequests turns them into download ops and then sets this to null,
		/// and InitCentralData also sets it to null.
		/// </summary>
		private List<ExportFileOperation> _exportOps;
		/// <summary>
		/// Set by Initialize, either directly or through the Initialize control request.
		/// SwitchToInitializingStateIfNeeded clears it when it switches to Initializing or finds
		/// the broker already there.
		/// </summary>
		private bool _forceInitialize;
		/// <summary>
		/// When true, the next Execute does a full central pass whatever _nextCheckinTime says, and
		/// CheckAndSetSyncMode starts an off-hours override.
		/// </summary>
		private bool _wakeOnNextExecute;
		/// <summary>
		/// Remaining active check-ins. While this is above zero, CheckinThrottle uses the active
		/// throttle and Execute ends each pass in ActiveIdle instead of NormalIdle.
		/// </summary>
		private int _activeCheckinTries;
		/// <summary>
		/// Set once the disabled check in Execute matches. Nothing here clears it, so every later
		/// Execute on this instance returns at once.
		/// </summary>
		private bool _disabledForSiteKey;
		/// <summary>
		/// Passes left during which CheckAndSetSyncMode will not enter OffHours. A wake request
		/// sets it, and each CheckAndSetSyncMode call takes one off.
		/// </summary>
		private int _offHoursOverrideIterations;

        /// <summary>
        /// Raised by SetBrokerState on every call, even when the state is unchanged. Subscribers
        /// that throw are removed, as OnBrokerStateChange shows.
        /// </summary>
        public event EventHandler BrokerStateChange;

		// Event Notification to anyone that needs to be alerted
		public event BrokerEventHandler EventNotification;

		private void CreateDirectory(string path)
		{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}

		/// <summary>
		/// Set by callers to ask for a full central pass on the next Execute. Execute reads it once
		/// at the start, passes it to CheckAndSetSyncMode and clears it in its finally block, so it
		/// applies to one pass only.
		/// </summary>
		public bool WakeOnNextExecute
		{
			get
			{
				return _wakeOnNextExecute;
			}
			set
			{
				_wakeOnNextExecute = value;
			}
		}

		/// <summary>
		/// Last sync counter seen from central for each CTRLSyncItem. A value of -1 differs from
		/// any other central value, so it forces a request. InitCentralData runs in the constructor
		/// and adds every enum key, so the indexer reads below always find their key.
		/// </summary>
		private Dictionary<CTRLSyncItem, int> _lastSyncCounts = new Dictionary<CTRLSyncItem, int>();
		/// <summary>
		/// Check-in throttles in seconds for normal, active and control polling. Each successful
		/// registration overwrites them, and ClearCentralTimers resets them.
		/// </summary>
		private int _throttleNormal = DefaultThrottle;
		private int _throttleActive = DefaultThrottle;
		private int _throttleControl = DefaultThrottle;
		/// <summary>
		/// Holds either the next daily re-registration time, one day after a success, or the
		/// earliest retry time after repeated failures. Both RegisterWithCentral paths compare it
		/// with the current time.
		/// </summary>
		private DateTime _nextCentralRegistrationDate = (DateTime)BusinessDateTime.NullDate;
		private DateTime _lastCheckin = (DateTime)BusinessDateTime.NullDate;
		private int _brokerId = -1;
		/// <summary>
		/// Time after which Execute does a full central pass. It starts at construction time and is
		/// reset in Execute's finally block after each full pass.
		/// </summary>
		private DateTime _nextCheckinTime = DateTime.Now;
		/// <summary>
		/// Time after which an Execute that is not due for check-in polls central's Control
		/// endpoint. It moves ControlThrottle seconds ahead after each successful poll.
		/// </summary>
		private DateTime _nextControlTime = DateTime.Now;
		/// <summary>
		/// Makes the disabled site check in Execute run only on the first call.
		/// </summary>
		private bool _checkForDisabled = true;

		/// <summary>
		/// Prepares central data and makes sure the machine's in and out queue folders exist,
		/// creating them when missing.
		/// </summary>
		public BrokerEngine()
		{
			// Sets the .NET idle timeout for HTTP service points to 500000 milliseconds, so
			// connections to central can stay pooled between check-ins.
			System.Net.ServicePointManager.MaxServicePointIdleTime = 500000;
			// Must run before any counter lookup: it writes -1 for every CTRLSyncItem and sets the
			// default throttles.
			InitCentralData();
			CreateDirectory(MachineConfig.Current.InQueue);
			CreateDirectory(MachineConfig.Current.OutQueue);
		}

		/// <summary>
		/// Returning null gives this remoted object an infinite lease, so the remoting lifetime
		/// service does not disconnect it.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Seconds between full check-ins for the current state. NormalIdle and Deactived use the
		/// normal throttle, Initializing and ActiveIdle use the active one, and other states use
		/// active only while active tries remain. Each value is floored at MinThrottle, so normal
		/// 60 and active 5 give 60 and 15.
		/// </summary>
		public int CheckinThrottle
		{
			get
			{
				int throttle = 0;
				switch (brokerState)
				{
					case BrokerState.NormalIdle:
					case BrokerState.Deactived:
						throttle = Math.Max(_throttleNormal, MinThrottle);
						break;

					case BrokerState.Initializing:
					case BrokerState.ActiveIdle:
						throttle = Math.Max(_throttleActive, MinThrottle);
						break;

					default:
						if (_activeCheckinTries > 0)
						{
							throttle = Math.Max(_throttleActive, MinThrottle);
						}
						else
						{
							throttle = Math.Max(_throttleNormal, MinThrottle);
						}
						break;
				}

				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CheckinThrottle", "Throttle = {0}", throttle);
				return throttle;
			}
		}

		/// <summary>
		/// Seconds between Control polls. Unlike CheckinThrottle, this value has no MinThrottle
		/// floor.
		/// </summary>
		public int ControlThrottle
		{
			get
			{
				return _throttleControl;
			}
		}

		public DateTime LastCheckin
		{
			get
			{
				return _lastCheckin;
			}
		}

		/// <summary>
		/// Last successful check-in plus the throttle for the current state, so the value can move
		/// when the state changes. Execute schedules with _nextCheckinTime instead.
		/// </summary>
		public DateTime NextCheckin
		{
			get
			{
				return _lastCheckin.AddSeconds(CheckinThrottle);
			}
		}

		public int BrokerId
		{
			get
			{
				return _brokerId;
			}
		}

		public List<ExportFileOperation> ExportOps
		{
			get
			{
				return _exportOps;
			}
			set
			{
				_exportOps = value;
			}
		}

		public BrokerState BrokerState
		{
			get
			{
				lock (this)
				{
					return brokerState;
				}
			}
		}

		/// <summary>
		/// Only sets a flag. The switch to Initializing happens during a later full pass, in
		/// Execute or in SwitchToInitializingStateIfNeeded.
		/// </summary>
		public void Initialize()
		{
			_forceInitialize = true;
		}

		/// <summary>
		/// Saves sleep mode to the machine config at once but does not change the state directly.
		/// CheckAndSetSyncMode reads SleepMode on each full pass, and while it is true an AllHours
		/// profile falls back to the off-hours schedule.
		/// </summary>
		public void SetSleepMode(bool fSleepMode)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.SetSleepMode", "fSleepMode = {0}", fSleepMode);
			MachineConfig.Current.SleepMode = fSleepMode;
			MachineConfig.Current.SaveSettings();

			if (fSleepMode)
			{
				Logger.LogNotice(LogCategory.Application, "BrokerEngine.ProcessControlRequests - Broker SleepMode in MachineConfig is now set to TRUE.  StartHour={0}, EndHour={1}", BrokerProfile.Current.OffHoursStart.Hour.ToString(), BrokerProfile.Current.OffHoursEnd.Hour.ToString());
				return;
			}

			Logger.LogNotice(LogCategory.Application, "BrokerEngine.ProcessControlRequests - Broker SleepMode in MachineConfig is now set to FALSE.  StartHour={0}, EndHour={1}", BrokerProfile.Current.OffHoursStart.Hour.ToString(), BrokerProfile.Current.OffHoursEnd.Hour.ToString());
		}

		/// <summary>
		/// Forces a fresh download of one entity. Deleting its sync status makes
		/// IsEntityDownloadRefreshNeeded choose Refresh, setting its counter to -1 makes it differ
		/// from central's, and clearing active ops lets CreateDownloadEntityRequests add the
		/// request. For an unknown name each step only logs.
		/// </summary>
		public void InitializeEntity(string entityName)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.InitializeEntity", "Entity = {0}", entityName);

			EntitySyncStatus syncStatus = BusinessRegistry.Factory.Find<EntitySyncStatus>("Name", entityName);
			if (syncStatus != null)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.InitializeEntity", "Deleting the sync status for entity = {0}", entityName);
				syncStatus.EntityMapper.DeleteEntity(syncStatus, false);
			}
			else
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.InitializeEntity", "sync status does not exist for entity = {0}", entityName);
			}

			EntitySyncConfig config = BrokerProfile.Current.GetEntitySyncConfigByType(entityName);
			if (config != null)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.InitializeEntity", "Resetting sync counter for {0}", config.SyncCount);
				_lastSyncCounts[config.SyncCount] = -1;

				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.InitializeEntity", "Clearing Active ops for {0}", config.EntityToken);
				BrokerOperation.ClearActiveOperationsForEntityToken(config.EntityToken);
			}
			else
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.InitializeEntity", "Config not found for enitty = {0}", entityName);
			}
		}

		/// <summary>
		/// Stores the new state and raises the change events. Every transition is announced this
		/// way, including a repeat of the same state.
		/// </summary>
		private void SetBrokerState(BrokerState brokerState)
		{
			this.brokerState = brokerState;
			OnBrokerStateChange(new EventArgs());
		}

		/// <summary>
		/// Calls each subscriber separately, working over a copy of the invocation list. A
		/// subscriber that throws is unsubscribed and the rest still run, so a failing listener
		/// does not stop broker work. With no subscribers nothing happens.
		/// </summary>
		public void RaiseEventNotification(BrokerEventType eventType, string message)
		{
			BrokerEventArgs args = new BrokerEventArgs(eventType, message);
			if (EventNotification != null)
			{
				foreach (Delegate del in EventNotification.GetInvocationList())
				{
					BrokerEventHandler handler = (BrokerEventHandler)del;
					try
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.RaiseEventNotification", "Event notification for {0}, message = {1}", handler.Method.Name, message);
						handler(this, args);
					}
					catch (Exception)
					{
						// Removing a handler inside the loop does not disturb it, because
						// GetInvocationList returned a separate array.
						EventNotification -= handler;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same per-handler dispatch as RaiseEventNotification, then sends a Trace
		/// notification naming the new state, so EventNotification listeners also see every
		/// transition.
		/// </summary>
		public void OnBrokerStateChange(EventArgs args)
		{
			if (BrokerStateChange != null)
			{
				foreach (Delegate del in BrokerStateChange.GetInvocationList())
				{
					EventHandler handler = (EventHandler)del;
					try
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.BrokerStateChange", "Broker state change notification for {0}", handler.Method.Name);
						handler(this, args);
					}
					catch (Exception)
					{
						BrokerStateChange -= handler;
					}
				}
			}

			RaiseEventNotification(BrokerEventType.Trace, string.Format("Broker Entering {0} State", this.BrokerState));
		}

		public CentralProtocol CentralProtocol
		{
			get
			{
				return _protocol;
			}
		}

		/// <summary>
		/// Step 1 of execution.  If there are pending operations from the last execute, then Continue them.
		/// Step 2 ... Register if needed, and checkin.
		/// </summary>
		public void Execute()
		{
			//--- If disabled warn user to input a valid site key and halt execution ---//

			// only perform disabled check once
			if (_checkForDisabled)
			{
				// Runs only on the first Execute of this instance. If the status matches, this
				// call and every later one return before doing any work.
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "Checking for disabled broker");

				_checkForDisabled = false;	// clear the check flag

				//--- Only validate site key if it's different than the default and site id is the default ---//
				VSFStatus vsfStatus = VSFStatus.GetCurrent();

				// Compares the current status with one fixed SiteId and SiteKey pair; any other
				// value lets the broker run.
				if (vsfStatus.SiteId == 99999 && vsfStatus.SiteKey == "BELDAVEX")
				{
					Logger.LogWarning(LogCategory.Application, "BrokerEngine.Execute", "Broker is disabled");
					RaiseEventNotification(BrokerEventType.Information, "Please enter a registered Site Key.");

					_disabledForSiteKey = true;
				}
			}

			if (_disabledForSiteKey)
			{
				return;
			}

			// Equivalent to WakeOnNextExecute or the current time being past _nextCheckinTime.
			// That field starts at construction time, so the first Execute is normally due.
			bool processCentralOps = ((!WakeOnNextExecute && DateTime.Now.CompareTo(_nextCheckinTime) > 0) || WakeOnNextExecute);

			bool checkMoreInput = false;

			try
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "Running on site processes");
				// Local processes run on every call before any timer check, so housekeeping and
				// local import and export go on even when central is not due.
				RunOnSiteProcesses();

				if (!processCentralOps)
				{
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "processCentralOps = false");
					// Between full check-ins, a Control call runs every ControlThrottle seconds. A
					// DoCheckIn answer turns this call into a full pass.
					if (DateTime.Now.CompareTo(_nextControlTime) > 0)
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "Passed next control time - so registering");
						if (RegisterWithCentral(false))
						{
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "Registered - calling control");
							CTRLControl result = CentralProtocol.Control();
							if (result == CTRLControl.DoCheckIn)
							{
								Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "Control returned checkin - processing ops");
								RaiseEventNotification(BrokerEventType.Information, "Central requested an ASAP Checkpoint");
								processCentralOps = true;
							}

							// _nextControlTime moves only after a successful registration. If
							// registration fails, the Control poll is tried again on every
							// following Execute.
							_nextControlTime = DateTime.Now.AddSeconds(ControlThrottle);
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "Next procesing time = {0}", _nextControlTime);
						}
					}

					if (!processCentralOps)
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.Execute", "Not processing ops right now");
						// Returning inside the try still runs the finally block. Because
						// processCentralOps is false, it leaves the state and the next check-in
						// time alone and only closes the protocol.
						return;
					}
				}

				//--- Either central was forced or it's time to checkin.  Lets get it over with ---//
				if (!RegisterWithCentral(false))
				{
					// Central work needs a registered protocol. When registration fails, the
					// finally block still sets the next check-in time, so the retry waits one
					// throttle interval.
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "Register failed");
					return;
				}

				// Each full pass uses up one active check-in. With 40 set on entering Processing,
				// the active throttle holds for up to 40 passes unless the end-of-pass check below
				// drops the broker to NormalIdle sooner.
				if (_activeCheckinTries > 0)
				{
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "activeCheckinTries = {0}", _activeCheckinTries);
					_activeCheckinTries--;
				}

				//--- If we processed control requests, then we may need to do an initialization ---//
				if (BrokerState == BrokerState.ActiveIdle || BrokerState == BrokerState.NormalIdle)
				{
					// NormalIdle becomes NormalProcessing and ActiveIdle becomes Processing, so
					// the switch below can run a processing handler in this same pass.
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "Before ProcessIdleState - Currently in {0} state", BrokerState);
					// 4/29/2007 - Moved call to ProcessIdleState here so that we will initialize as soon as we get notice from 
					//  Central that we are ready for initialization or other state chances.
					ProcessIdleState();
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "After ProcessIdleState - Current in {0} state", BrokerState);

					if (BrokerState == BrokerState.ActiveIdle || BrokerState == BrokerState.NormalIdle)
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.Execute", "Still in {0} state - returning", BrokerState);
						return;
					}
				}

				//--- Checkin with central getting count of requests ---//
				List<CSiteOp> inputOps = new List<CSiteOp>();
				// inputOps is still empty here, so this first check-in only polls central;
				// returnOps true asks central to send site ops back. Checkin throws on a null or
				// unsuccessful result, and that goes to the catch below.
				CCheckOut checkOut = Checkin(inputOps, true);
				// Set only after Checkin returns normally, so LastCheckin and NextCheckin always
				// refer to a successful check-in.
				_lastCheckin = DateTime.Now;

				//--- If we are in NormalProcessing mode, and something new is required switch to Processing
				//---  Also, if a server sync was requested, we need to switch to Initializing state. 
				SwitchToInitializingStateIfNeeded();

				if (checkOut != null)
				{
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute",
						"Checkin (1) returned {0} - {1} SiteOps, {2} Requests", checkOut.ResultCode,
						(checkOut.SiteOps == null) ? 0 : checkOut.SiteOps.Length, checkOut.Requests);

					// Requests is a bit mask that ProcessControlRequests decodes. Requests such as
					// ImportDebugLog add ops to inputOps, and the second check-in below submits
					// them.
					if (checkOut.Requests != 0)
					{
						ProcessControlRequests(checkOut.Requests, inputOps);
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.Execute", "After processing control requesst - {0} inputOps", (inputOps == null) ? 0 : inputOps.Count);
						checkMoreInput = true;

						//--- Go into Initializing right now if a request like ResetPos happened! ---//
						if (_forceInitialize)
						{
							// Initialize() set the flag while the requests were processed, after
							// SwitchToInitializingStateIfNeeded had already run. Switching here
							// lets the switch below run ProcessInitializingState in this same
							// pass. SwitchToInitializingStateIfNeeded clears the flag on the next
							// pass.
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "Forcing initialize");
							SetBrokerState(BrokerState.Initializing);
						}
					}

					// Site ops from central mean there is work. NormalProcessing moves to
					// Processing with a full set of active tries, so the following passes use the
					// active throttle, while a broker already in Processing keeps the tries it has
					// left.
					if (checkOut.SiteOps != null && (checkOut.SiteOps.Length > 0))
					{
						//--- Process stuff in the Initalizing state right now ---//
						checkMoreInput = true;

						if (BrokerState == BrokerState.NormalProcessing)
						{
							_activeCheckinTries = BrokerEngine.MaxActiveCheckins;
							SetBrokerState(BrokerState.Processing);
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.Execute", "Found site ops, so changing broker state to Processing, ActiveCheckinTries = {0}", _activeCheckinTries);
						}
					}
				}

				//--- set/reset the next checkin time ---//
				CheckAndSetSyncMode(WakeOnNextExecute);

				// Dispatches on the state left after SwitchToInitializingStateIfNeeded and
				// CheckAndSetSyncMode. The retry queue runs before the handler in both processing
				// states and in Initializing.
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.Execute", "Processing in state {0}", BrokerState);
				switch (BrokerState)
				{

					case BrokerState.Processing:
					case BrokerState.NormalProcessing:
						ProcessRetryQueue();
						ProcessProcessingState(inputOps, checkOut);
						break;

					case BrokerState.Initializing:
						ProcessRetryQueue();
						ProcessInitializingState(inputOps, checkOut);
						checkMoreInput = true;	// we always check more input while Initializing, because the initializer will be returning input ops next
						break;

					case BrokerState.Sleeping:
						// The Sleeping and OffHours handlers only log, so these passes process no
						// site ops and no retry queue. With checkMoreInput false the pass still
						// submits any ops already collected but asks for nothing back.
						ProcessSleepingState(inputOps, checkOut);
						checkMoreInput = false;
						break;

					case BrokerState.OffHours:
						ProcessOffHoursState(inputOps, checkOut);
						checkMoreInput = false;
						break;
				}

				//--- At this point, it's time to close up this iteration.  So clear the check out
				//---  because we will catch check in again if we need to. ---//
				checkOut = null;

				// The first check-in cleared inputOps, so anything here was built by the state
				// handler or the control requests in this pass. Submitting it is a second
				// check-in, with returnOps following checkMoreInput.
				if (inputOps.Count > 0)
				{
					checkMoreInput = true;
					if (BrokerState == BrokerState.NormalProcessing)
					{
						_activeCheckinTries = BrokerEngine.MaxActiveCheckins;
						SetBrokerState(BrokerState.Processing);
					}

					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.Execute", "Pending {0} input ops, checking in again in state {1}", inputOps.Count, BrokerState);
					checkOut = Checkin(inputOps, checkMoreInput);

					//--- On very rare occasions, the initialization process may detect we were lost/etc and needs to return stuff
					//--- on RetDat - so process control and check again. ---//
					if ((checkOut != null) && checkOut.Requests != 0)
					{
						// Control requests carried by the second checkout are handled into a fresh
						// list. A third check-in happens only if they added ops.
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.Execute", "Checking (2) found {0} requests - processing control requests again", checkOut.Requests);
						inputOps = new List<CSiteOp>();
						ProcessControlRequests(checkOut.Requests, inputOps);

						//--- Go ahead and force the state change now ----//
						if (_forceInitialize)
						{
							SetBrokerState(BrokerState.Initializing);
						}

						if (inputOps.Count > 0)
						{
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.Execute", "Found {0} input ops, checking in (3rd time)", inputOps.Count);
							checkOut = Checkin(inputOps, checkMoreInput);
						}

					}
				}

				//--- This might be the last iteration on ActiveCheckin - lets process again ---//
				if (BrokerState == BrokerState.ActiveIdle || BrokerState == BrokerState.Processing)
				{
					// Active mode ends when this pass found nothing more to exchange or the active
					// tries are used up. The broker drops to NormalIdle and makes one more empty
					// check-in that does not ask for ops back.
					if (!checkMoreInput || _activeCheckinTries == 0)
					{
						_activeCheckinTries = 0; // make sure 0 here

						//--- If it's time to go to sleep, then Initializing/Sleeping will leave w/out checkin ---//
						if (BrokerState != BrokerState.Initializing && BrokerState != BrokerState.Sleeping)
						{
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Execute", "Setting state back to Normal Idle");
							SetBrokerState(BrokerState.NormalIdle);
							List<CSiteOp> lastInput = new List<CSiteOp>();
							checkOut = Checkin(lastInput, false);
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any failure in the pass is logged and notified, and the protocol is closed and
				// dropped so the next Execute registers again. The exception then goes to the
				// caller after the finally block runs.
				Logger.LogException(LogCategory.Application, e, "BrokerEngine.Execute");
				RaiseEventNotification(BrokerEventType.Error, e.Message);
				CloseProtocol();
				_protocol = null;
				throw e;
			}
			finally
			{
				// Runs on every exit, including the early returns and exceptions above, so a wake
				// request never lasts beyond one call.
				WakeOnNextExecute = false;
				if (processCentralOps)
				{
					// Unless Initializing or Sleeping, a full pass ends in an idle state:
					// ActiveIdle while active tries remain, otherwise NormalIdle. The next pass's
					// ProcessIdleState turns these back into Processing or NormalProcessing.
					// Example: right after entering Processing with 40 tries, this sets
					// ActiveIdle, so the next check-in waits the active throttle.
					if (BrokerState != BrokerState.Initializing && BrokerState != BrokerState.Sleeping)
					{
						if (_activeCheckinTries > 0)
						{
							SetBrokerState(BrokerState.ActiveIdle);
						}
						else
						{
							SetBrokerState(BrokerState.NormalIdle);
						}
					}

					//--- Note - set this regardless of active checkin tries so everything gets honored ---//
					_nextCheckinTime = DateTime.Now.AddSeconds(this.CheckinThrottle);
				}

				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.Execute", "Finishing in {0} state, next checkin at {1}", BrokerState, _nextCheckinTime);
				CloseProtocol();

			}
		}

        /// <summary>
        /// Execute calls this only in NormalIdle or ActiveIdle. NormalIdle goes to
        /// NormalProcessing, and the other case goes to Processing.
        /// </summary>
        private void ProcessIdleState()
		{
			if (brokerState == BrokerState.NormalIdle)
			{
				SetBrokerState(BrokerState.NormalProcessing);
			}
			else
			{
				SetBrokerState(BrokerState.Processing);
			}

			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessIdleState", "Now in {0} state", this.BrokerState);

		}

		/// <summary>
		/// Builds the outgoing operation list for a processing pass. It handles the site ops
		/// central returned, runs the process-based requests, adds download requests when the
		/// checkout carries sync counters, then adds upload requests and queued file store exports.
		/// Operations are only added to inputOps here, and Execute submits them in its next
		/// check-in.
		/// </summary>
		private void ProcessProcessingState(List<CSiteOp> inputOps, CCheckOut checkOut)
		{
			//--- Switch our process priority to LOWER ---//
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessProcessingState", "Lowering Thread Priority to Lowest - current number processed {0}", _numProcessing);
			// Runs the sync work at the lowest thread priority so it yields to other work on the
			// machine.
			System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Lowest;

			_numProcessing++;
			if (_numProcessing >= int.MaxValue)
				_numProcessing = 0;

			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessProcessingState", "Lowering Thread Priority to Lowest - current number processing {0}", _numProcessing);

			// Runs dependent-entity cleanup on the first processing pass and then on every 200th:
			// for _numProcessing values 1, 201 and 401, (n-1) % 200 is 0.
			if (((_numProcessing - 1) % 200) == 0)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessProcessingState", "Cleaning up dependents");
				CleanUpDependentEntities();
			}

			//--- Process site operations ---//
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessProcessingState", "Processing site ops - requests {0}", checkOut.Requests);
			ProcessSiteOperations(checkOut);

			//--- Build central request operations (shipping, registration, etc) ---//
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessProcessingState", "Building CentralProcessRequests");
			// Shipped orders and discount transactions are sent straight away through
			// ExecuteProcess. Only customer registrations add operations to inputOps.
			BuildCentralProcessRequests(inputOps);

			//--- Do file store and entity sync checks if we are in a check-in where I got counters ---//
			if (checkOut != null && checkOut.SyncCnt != null)
			{
				//--- Build download entity operations ---//
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessProcessingState", "Building up download requests");
				// Data, delete and file store manifest requests all compare central's counters in
				// SyncCnt with _lastSyncCounts. Without counters, none of them run this pass.
				CreateDownloadEntityRequests(checkOut.SyncCnt, inputOps, checkOut);
				CreateDeleteEntityDownloadOperations(checkOut.SyncCnt, inputOps, checkOut);
				BuildDownloadManifestRequests(checkOut.SyncCnt, inputOps);
			}

			//--- Build upload entity and file store operations ---//
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessProcessingState", "Building up upload requests");
			// Upload, upload-from-file and delete-upload requests run on every processing pass,
			// whether or not counters came back.
			CreateUploadEntityRequests(inputOps, checkOut);
			CreateUploadEntityRequestsFromFiles(inputOps);
			CreateDeleteEntityUploadOperations(inputOps, checkOut);

			//--- Build download fileStore operations ---//
			BuildDownloadFileStoreRequests(inputOps);

			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessProcessingState", "Complete");
		}

		/// <summary>
		/// Decides between OffHours and Processing on each full pass. A wake request sets an
		/// override count and leaves OffHours at once. An AllHours profile with sleep mode off also
		/// leaves OffHours; otherwise the current hour is tested against the profile's off-hours
		/// window. Only moves into or out of OffHours happen here.
		/// </summary>
		private void CheckAndSetSyncMode(bool wakeOnNextExecute)
		{
			// Counts the wake override down once per full pass, before a new wake request can
			// refill it.
			if (_offHoursOverrideIterations > 0)
				_offHoursOverrideIterations--;

			if (wakeOnNextExecute)
			{
				// The override length comes from MachineConfig.MaxActiveCheckins, not the class
				// constant. The return below skips the off-hours schedule for this pass.
				_offHoursOverrideIterations = MachineConfig.Current.MaxActiveCheckins;

				if (BrokerState == BrokerState.OffHours)
				{
					SetBrokerState(BrokerState.Processing);
					Logger.LogNotice(LogCategory.Application, "BrokerEngine.CheckAndSetSyncMode - Broker manually awakened for {0} broker execute iterations", _offHoursOverrideIterations);
				}

				return;
			}

			//--- If we are in Active Mode and central has not put us to sleep - go into sync mode ---//
			if (BrokerProfile.Current.SyncMode == SyncMode.AllHours && !MachineConfig.Current.SleepMode)
			{
				if (BrokerState == BrokerState.OffHours)
				{
					SetBrokerState(BrokerState.Processing);
					Logger.LogNotice(LogCategory.Application, "BrokerEngine.CheckAndSetSyncMode - Broker going from OffHours mode to Processing state");
				}
			}
			else
			{
				DateTime now = DateTime.Now;
				// Only hours are compared; the minutes of OffHoursStart and OffHoursEnd are
				// ignored. With start 22 and end 6, hours 22, 23 and 0 to 5 are off hours. With
				// start 1 and end 5, hours 1 to 4 are. Equal start and end give no off hours at
				// all.
				int startHour = BrokerProfile.Current.OffHoursStart.Hour, endHour = BrokerProfile.Current.OffHoursEnd.Hour;
				// off hours may run past midnight, from an evening start to a morning end
				bool inOffHours = startHour <= endHour ? (now.Hour >= startHour && now.Hour < endHour) : (now.Hour >= startHour || now.Hour < endHour);
				// Entry into OffHours is blocked while Initializing, so an initialization run is
				// not interrupted, and while a wake override is counting down. Leaving OffHours
				// only needs the hour to be outside the window.
				if (inOffHours && (brokerState != BrokerState.OffHours) && (brokerState != BrokerState.Initializing) && (_offHoursOverrideIterations <= 0))
				{
					SetBrokerState(BrokerState.OffHours);
					Logger.LogNotice(LogCategory.Application, "BrokerEngine.CheckAndSetSyncMode entering OffHours Sync Mode.  StartHour={0}, EndHour={1}", BrokerProfile.Current.OffHoursStart.Hour.ToString(), BrokerProfile.Current.OffHoursEnd.Hour.ToString());
				}
				else if (!inOffHours && (BrokerState == BrokerState.OffHours))
				{
					SetBrokerState(BrokerState.Processing);
					Logger.LogNotice(LogCategory.Application, "BrokerEngine.CheckAndSetSyncMode - Broker going from OffHours Sync Mode to Processing state");
				}
			}
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessProcessingState", "Leaving");
		}

		/// <summary>
		/// Only logs; Execute clears checkMoreInput in this state, so the pass only submits ops it
		/// has already collected.
		/// </summary>
		private void ProcessSleepingState(List<CSiteOp> inputOps, CCheckOut checkOut)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessSleepingState", "Entering/Leaving");
		}

		/// <summary>
		/// Only logs; the broker remains in OffHours until CheckAndSetSyncMode moves it back to
		/// Processing.
		/// </summary>
		private void ProcessOffHoursState(List<CSiteOp> inputOps, CCheckOut checkOut)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessOffHoursState", "Entering/Leaving");
		}

		/// <summary>
		/// Runs initialization in steps across passes. The first pass creates the process and runs
		/// its first step without checking for completion. Later passes continue it with the ops
		/// central returned, and once it reports complete they clean up dependents and move to
		/// Processing with a full set of active tries.
		/// </summary>
		private void ProcessInitializingState(List<CSiteOp> inputOps, CCheckOut checkOut)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessInitializingState", "Entering");
			if (_initializationProcess == null)
			{
				Logger.LogNotice(LogCategory.Application, "Starting Initialization process");
				RaiseEventNotification(BrokerEventType.Trace, "Broker is Initializing");

				_initializationProcess = new GARLAVEX.StoreConnector.Processes.InitializationProcess(_protocol, this);
				_initializationProcess.Execute(inputOps, checkOut);
				return;
			}

			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.ProcessingInitializingState", "Continuing {0} input ops", inputOps.Count);
			_initializationProcess.Execute(inputOps, checkOut);
			if (_initializationProcess.IsProcessComplete())
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessInitializingState", "Process is complete");
				_initializationProcess = null;
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessInitializingState", "Clean up dependents");
				CleanUpDependentEntities();
				Logger.LogNotice(LogCategory.Application, "Initialization process Complete");
				_activeCheckinTries = BrokerEngine.MaxActiveCheckins;
				SetBrokerState(BrokerState.Processing);
				RaiseEventNotification(BrokerEventType.Trace, "Broker Initialization Complete");
			}
		}

		/// <summary>
		/// Decodes central's bit mask by position: the k-th value from Enum.GetValues, counting
		/// from zero, is tested against bit 2^k whatever its own numeric value. Example: mask 5
		/// (binary 101) selects the first and third values. Requests that need data add operations
		/// to inputOps for the caller's next check-in, and unsupported ones only log.
		/// </summary>
		private void ProcessControlRequests(int requestMask, List<CSiteOp> inputOps)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessingControlRequests", "Entering with mask {0}", requestMask);

			int nextRequest = 1;
			foreach (CTRLRequests request in Enum.GetValues(typeof(CTRLRequests)))
			{
				if ((requestMask & nextRequest) != 0)
				{
					RaiseEventNotification(BrokerEventType.Trace, string.Format("{0} control request received", Enum.GetName(typeof(CTRLRequests), request)));

					switch (request)
					{
						case CTRLRequests.ResetSystem:
							Logger.LogWarning(LogCategory.Application, "BrokerEngine.ProcessControlRequests", "TODO - ResetSystem dosn't restart ServiceBroker yet");
							break;

						case CTRLRequests.RebootSystem:
							Logger.LogWarning(LogCategory.Application, "BrokerEngine.ProcessControlRequests", "RebootSystem Control Request not supported by the Broker");
							break;

						case CTRLRequests.SleepMode:
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.ProcessControlRequests", "Go to Sleep");
							SetSleepMode(true);
							break;

						case CTRLRequests.WakeMode:
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.ProcessControlRequests", "Wake-up call");
							SetSleepMode(false);
							break;

						case CTRLRequests.ImportDebugLog:
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.ProcessControlRequests", "Import debug log request");

							// Each log import adds one Custom_Debug upload. RunSelfTest adds one
							// too, so a mask with both bits set queues two.
							inputOps.Add(CreateLogImportOperation());
							break;

						case CTRLRequests.ClearSyncCount:
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.ProcessControlRequests",
								"Clear sync counters");
							ProcessClearSyncCountRequest();
							break;

						case CTRLRequests.RevertSystem:
							Logger.LogWarning(LogCategory.Application, "BrokerEngine.ProcessControlRequests", "RevertSystem Control Request not supported by the Broker");
							break;

						case CTRLRequests.UpgradeSystem:
							Logger.LogWarning(LogCategory.Application, "BrokerEngine.ProcessControlRequests", "UpgradeSystem Control Request not supported by the Broker");
							break;

						case CTRLRequests.Initialize:
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.ProcessControlRequests", "Initialize request");
							// Only sets the flag. Execute checks _forceInitialize right after this
							// method returns and switches to Initializing in the same pass.
							this.Initialize();
							break;

						case CTRLRequests.ImportDB:
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.ProcessControlRequests", "Import DB request");
							ProcessImportDBRequest(inputOps);
							break;

						case CTRLRequests.RunSelfTest:
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.ProcessControlRequests", "Run self-test");
							PerformBrokerSelfTest();

							//--- Also import debug file so that self test information gets updated ---//
							inputOps.Add(CreateLogImportOperation());
							break;

						case CTRLRequests.RegisterNow:
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.ProcessControlRequests", "Register now");

							// A forced registration resets the throttles and the retry count, then
							// registers again even if the current registration is less than a day
							// old.
							RegisterWithCentral(true);
							break;

						default:
							Logger.LogError(LogCategory.Application, "BrokerEngine.ProcessControlRequests", "Unrecognized Central Control Request.  {0}", ((int)request).ToString());
							break;
					}
				}

			// Moves to the next bit on every iteration, whether or not the current bit was set.
			nextRequest = nextRequest * 2;
			}
		}

		/// <summary>
		/// Resets every in-memory counter to -1 and deletes all sync status rows, so each synced
		/// entity is requested again and, with no status row, downloaded as a Refresh. A delete
		/// failure is logged and rethrown, through ProcessControlRequests, to Execute's catch.
		/// </summary>
		private void ProcessClearSyncCountRequest()
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessClearSyncCountRequest", "Clear sync counters");
			ClearSyncCounters();

			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessClearSyncCountRequest", "Clear sync status table");
			EntitySyncStatus entitySyncStatus = new EntitySyncStatus();

			try
			{
				entitySyncStatus.EntityMapper.DeleteTableRows();
				Logger.LogNotice(LogCategory.Application, "Successfully processed the clear sync count request");
			}
			catch (Exception e)
			{
				Logger.LogException(LogCategory.Application, e, "ProcessClearSyncCountRequest");
				throw;
			}
		}

		/// <summary>
		/// Backs up the local database to DbBackup_&lt;SiteId&gt;.bck in the machine folder and
		/// queues an upload of the Custom_Bin file store. Any existing file is deleted first with
		/// errors ignored. A failed backup logs, notifies and adds no operation.
		/// </summary>
		private void ProcessImportDBRequest(List<CSiteOp> inputOps)
		{
			string DatabaseBackupFile = string.Format("DbBackup_{0}.bck", GlobalRegistry.SiteId.ToString());
			string databaseBackupPath = System.IO.Path.Combine(MachineConfig.Current.MachinePath, DatabaseBackupFile);

			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.ProcessImportDBRequest", "File = {0}", databaseBackupPath);

			//--- Always overwrite it if it exists ---//
			try
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessImportDBRequest", "Deleting file");
				File.Delete(databaseBackupPath);
			}
			catch { }

			try
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessImportDBRequest", "Backup Database");
				DBHelper.BackupDatabase(databaseBackupPath);

				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessImportDBRequest", "Add upload operation");
				inputOps.Add(_protocol.NewUploadFileStoreOperation(CentralTokens.FileStore.Custom_Bin));
			}
			catch (Exception e)
			{
				Logger.LogError(LogCategory.Application, "BrokerEngine.ProcessImportDBRequest", "Error Performing Database backup.  Exception={0}", e.ToString());
				RaiseEventNotification(BrokerEventType.Error, "ProcessImportDBRequest failed.  See ServiceBrokerLog for details");
			}
		}

		/// <summary>
		/// Builds the op for a debug log upload and returns it without adding it to any list, so
		/// the caller chooses the list that receives it.
		/// </summary>
		private CSiteOp CreateLogImportOperation()
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.CreateLogImportOperation", "Upload logs");
		    return _protocol.NewUploadFileStoreOperation(CentralTokens.FileStore.Custom_Debug);
        }

		/// <summary>
		/// Writes a diagnostic report to the log as one notice instead of returning it. The report
		/// holds the state and last check-in, synced entities with a direction, each profile
		/// process with its active flag, the count of failed discount rule transactions, and broker
		/// operations updated in the last 7 days.
		/// </summary>
		private void PerformBrokerSelfTest()
		{
			RaiseEventNotification(BrokerEventType.Trace, "Performing Self Test");
		    StringBuilder sbMsg = new StringBuilder();
            sbMsg.AppendFormat("BROKER SELF TEST:  LastCheckin={0:G}, BrokerState={1}", LastCheckin, BrokerState);
            sbMsg.AppendLine();
            sbMsg.Append("  Entities Supported:");
            foreach (EntitySyncConfig syncConfig in BrokerProfile.Current.EntitiesToSync)
            {
                if (syncConfig.Direction != SyncDir.None)
                {
                    sbMsg.AppendLine();
                    sbMsg.AppendFormat("    {0} - {1}",syncConfig.EntityToken.ToString(),syncConfig.Direction.ToString());
                }
            }
            sbMsg.Append("  Processes Supported:");
            foreach (ProfileEntry profileEntry in BrokerProfile.Current.CentralProcesses)
            {
                sbMsg.AppendLine();
                if (profileEntry != null && profileEntry.Active == true)
                    sbMsg.AppendFormat("    {0} - Active)", profileEntry.EntryName);
                else
                    sbMsg.AppendFormat("    {0} - InActive)", profileEntry.EntryName); ;
            }
            foreach (ProfileEntry profileEntry in BrokerProfile.Current.TransferProcesses)
            {
                sbMsg.AppendLine();
                if (profileEntry != null && profileEntry.Active == true)
                    sbMsg.AppendFormat("    {0} - Active)", profileEntry.EntryName);
                else
                    sbMsg.AppendFormat("    {0} - InActive)", profileEntry.EntryName); ;
            }
            foreach (ProfileEntry profileEntry in BrokerProfile.Current.OnSiteProcesses)
            {
                sbMsg.AppendLine();
                if (profileEntry != null && profileEntry.Active == true)
                    sbMsg.AppendFormat("    {0} - Active)", profileEntry.EntryName);
                else
                    sbMsg.AppendFormat("    {0} - InActive)", profileEntry.EntryName);
            }
            sbMsg.AppendFormat("-----------------------------------------------------");
            sbMsg.AppendLine();

            // A failing count query is written into the report instead of stopping the self test.
            try
            {
                //--- How many failed discount rule transactions are there? ---//
                int numFailed = DBEntityMapper.GetMapper<DiscountRuleTransaction>().GetCount("CentralFailed", 1);
                sbMsg.AppendFormat("  Number of Failed DiscountRuleTransactions: {0}", numFailed.ToString());
                sbMsg.AppendLine();
            }
            catch (Exception ex)
            {
                sbMsg.AppendFormat("  Number of Failed DiscountRuleTransactions: FAILED TO RUN QUERY e={0}", ex.Message);
                sbMsg.AppendLine();
            }
            sbMsg.AppendFormat("-----------------------------------------------------");
            sbMsg.AppendLine();

            //--- Display any error operations in the past 7 days ---//
            DateTime sinceDate = DateTime.Now.Subtract(TimeSpan.FromDays(7));
            sbMsg.AppendFormat("  Broker since: {0}", sinceDate.ToString());

            //--- !!! NOTE - without bending rules here (e.g. Entity.Active) the entire table will be 
            //--- loaded into memory - so that's why comparison is here ---//

            BrokerOperation brokerOp = new BrokerOperation();
            // Every BrokerOperation row is read and the 7-day cutoff is applied in the loop below,
            // so the cost grows with the whole table.
            ArrayList brokerOps = DBEntityMapper.GetMapper<BrokerOperation>().GetAll("Updated");
            foreach (BrokerOperation op in brokerOps)
                if (op.Updated.Value.CompareTo(sinceDate) >= 0)
                {
                    sbMsg.AppendLine();
                    sbMsg.AppendFormat("    Id:{0}-OpId:{1} - {2}-{3}-{4}-Updated:{5:G}-File:{6}-Comment:{7} "
                        , op.Id.Value.ToString()
                        , op.OperationId.ToString()
                        , op.OpState.ToString()
                        , op.EntityToken
                        , op.EntityOp.ToString()
                        , op.Updated.Value
                        , op.QueuedFile
                        , op.Comment
                        );
                }
            Logger.LogNotice(LogCategory.Application, sbMsg.ToString());

            RaiseEventNotification(BrokerEventType.Trace, "Self Test Complete.  See ServiceBroker.Log for details");
        }

		/// <summary>
		/// Returns true when a usable registration exists after the call. Unforced calls reuse a
		/// protocol less than a day old and replace an older one. With no protocol they attempt
		/// registration unless the failure limit was passed and the retry time has not come. A
		/// success stores the broker id and all three throttles from central and sets the next
		/// registration one day ahead.
		/// </summary>
		private bool RegisterWithCentral(bool fForceRegistration)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.RegisterWithCentral", "Forced = {0}", fForceRegistration);

			if (fForceRegistration)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.RegisterWithCentral", "Clearing central timers on force");
				ClearCentralTimers();
			}
			else
			{
				//--- Use these rules to determine register action ---//
				// 1) If we have no registration (protocol == null) and we've failed too many times - ignore
				// 2) If we don't have registration (protocol == null), but we are under the limit we will register
				// 3) If we are registered, and it's been 24 hour since reg, we will re-register
				// 4) If we are registered and its been less than 24 hours, we will skip this
				if (_protocol == null)
				{
					// Retries rise from 1 to 5 with failures. After the fifth failure (5 >= 5) the
					// retry time is set 30 minutes ahead, but 5 is not > 5, so the next unforced
					// call still attempts. After the sixth failure calls return false until that
					// time passes; then ClearCentralTimers resets retries to 0 and attempts
					// resume.
					if (_centralRegisterRetries > MaxCentralRegisterAttempts)
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.RegisterWithCentral", "Tried {0} times, next try after {1}", _centralRegisterRetries, _nextCentralRegistrationDate);
						if (DateTime.Compare(DateTime.Now, _nextCentralRegistrationDate) > 0)
						{
							//--- Time to try again - even if we've exceeded the limit ---//
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.RegisterWithCentral", "Time to retry");
							// Clearing also resets the throttles to DefaultThrottle until the next
							// successful registration overwrites them.
							ClearCentralTimers();
						}
						else
						{
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.RegisterWithCentral", "Still not registered");
							return false;
						}
					}
				}

				if (_protocol != null)
				{
					//--- Only re-register out when we are due - once every day ---//
					//--- CHANGE 05/2009 - we do not conform to central state anymore, so we will always do register so changes
					//--- to sync on site change will be picked up and other important process to activate.
					DateTime now = DateTime.Now;
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.RegisterWithCentral", "Register once a day - now = {0}, next registration = {1}", now, _nextCentralRegistrationDate);
					// A protocol past its date is discarded and a new one is registered below,
					// which picks up any changed throttles or broker id.
					if (now > _nextCentralRegistrationDate)
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.RegisterWithCentral", "Clearing protocol and timers to force re-register");
						ClearCentralTimers();
						_protocol = null;
					}
					else
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.RegisterWithCentral", "Registration is still good");
						return true;
					}
				}
			}

			bool fSuccessful = false;
			try
			{
				// Counted before the attempt, so the attempt numbers shown in the notification
				// start at 1.
				_centralRegisterRetries++;
				RaiseEventNotification(BrokerEventType.Information, string.Format("Registering SiteId {0} with Central. Attempt #{1}", GlobalRegistry.SiteId, _centralRegisterRetries));
				// A new protocol object replaces any earlier one before Register runs. If Register
				// throws, the catch sets _protocol to null, so no unregistered protocol is left in
				// place.
				_protocol = new CentralProtocol(this, WebServiceTimeout);
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.RegisterWithCentral", "Registering broker {0}", _protocol.BrokerId);
				CRegOut registerOut = _protocol.Register(VSFStatus.GetCurrent());
				_brokerId = registerOut.BrokerID;
				_throttleActive = registerOut.ThrottleActive;
				_throttleNormal = registerOut.ThrottleNormal;
				_throttleControl = registerOut.ThrottleControl;
				_centralRegisterRetries = 0;

				// also make sure we don't call central to register more than daily.
				_nextCentralRegistrationDate = DateTime.Now.AddDays(1);

				string strResult = string.Format("Central Registration Successful!  TimeDifference={0}", _protocol.TimeDifference);
				RaiseEventNotification(BrokerEventType.Trace, strResult);
				fSuccessful = true;
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.RegisterWithCentral", "Registered successfully");
			}
			catch (Exception ex)
			{
				Logger.LogException(LogCategory.Application, ex, "BrokerEngine.RegisterWithCentral");
				_protocol = null;
				RaiseEventNotification(BrokerEventType.Error, "Error Registering with Central.  See ServiceBroker.log for details");
			}

			// Only failures at or above the limit set the 30-minute retry time; earlier failures
			// leave the date unchanged.
			if (!fSuccessful && (_centralRegisterRetries >= MaxCentralRegisterAttempts))
			{
				_nextCentralRegistrationDate = DateTime.Now.AddMinutes(RetryRegisterMinutes);
				Logger.LogError(LogCategory.Application, "BrokerEngine.RegisterWithCentral", "Too Many Failures on Central Register.  {0:F} for next retry!", _nextCentralRegistrationDate.ToString());
			}

			return fSuccessful;
		}

		/// <summary>
		/// Runs at the end of each Execute. A protocol stays open across passes until its
		/// FailureCount reaches CheckinFailureLimit. Then it is dropped and InitCentralData clears
		/// export ops, sets every sync counter to -1 and restores the default throttles, so the
		/// next pass registers again and requests every counter-driven download again.
		/// </summary>
		private void CloseProtocol()
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.CloseProtocol", "Entering");
			if (_protocol != null)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CloseProtocol", "Failures {0} - Limit {1}", _protocol.FailureCount, CheckinFailureLimit);
				if (_protocol.FailureCount >= CheckinFailureLimit)
				{
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CloseProtocol", "Initializing Central Data");
					_protocol = null;
					InitCentralData();
				}
			}
		}

		/// <summary>
		/// Holds the dictionary lock while writing -1 for every enum value; writing a key that is
		/// missing adds it.
		/// </summary>
		private void ClearSyncCounters()
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ClearSyncCounters", "Entering");

			lock (_lastSyncCounts)
			{
				foreach (CTRLSyncItem item in Enum.GetValues(typeof(CTRLSyncItem)))
				{
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ClearSyncCounters", "Clearing item {0}", item);
					_lastSyncCounts[item] = -1;
				}
			}
		}

		/// <summary>
		/// Public reset of one entity's data counter, not its delete counter, so the entity's next
		/// counter check requests a download.
		/// </summary>
		public void ClearSyncCounter(CentralTokens.Entities entityToken)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ClearSyncCounter", "Entering for entity {0}", entityToken);

			EntitySyncConfig config = BrokerProfile.Current.GetEntitySyncConfig(entityToken.ToString());
			_lastSyncCounts[config.SyncCount] = -1;
		}


		/// <summary>
		/// Restores all three throttles to DefaultThrottle and zeroes the registration retry count.
		/// Used on forced registration, on daily re-registration, on retry after the wait, and by
		/// InitCentralData.
		/// </summary>
		private void ClearCentralTimers()
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ClearCentralTimers", "Resetting all throttles to {0}", DefaultThrottle);
			_throttleControl = DefaultThrottle;
			_throttleNormal = DefaultThrottle;
			_throttleActive = DefaultThrottle;
			_centralRegisterRetries = 0;
		}


		/// <summary>
		/// Resets what was learned from central apart from the protocol and the broker id. Called
		/// by the constructor and by CloseProtocol after too many failures.
		/// </summary>
		private void InitCentralData()
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.InitCentralData", "Entering");

			this._exportOps = null;
			this.ClearSyncCounters();
			this.ClearCentralTimers();
		}

		/// <summary>
		/// Submits inputOps to central and returns its checkout; returnOps asks central to send
		/// site ops back. A null or unsuccessful result throws VSFException and leaves inputOps
		/// untouched, which in Execute ends the pass through its catch.
		/// </summary>
		protected CCheckOut Checkin(List<CSiteOp> inputOps, bool returnOps)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.Checkin", "Entering with input ops count = {0}, returnOps = {1}", inputOps.Count, returnOps);

			if (inputOps.Count > 0)
			{
				this.RaiseEventNotification(BrokerEventType.Trace, string.Format("Submitting {0} Operation Requests to Central", inputOps.Count));
			}
			else
			{
				this.RaiseEventNotification(BrokerEventType.Trace, "Checking in with Central");
			}

			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.Checkin", "centralProtocol.Checkin");
			CCheckOut rtnOps = _protocol.Checkin(inputOps, true, returnOps);
			if (rtnOps == null)
			{
				Logger.LogWarning(LogCategory.Application, "BrokerEngine.Checkin", "Central checkin failed.  CheckOut = null");
				throw new VSFException(VSFLayer.Business, "Central Checkin failed.  CheckOut=null");
			}
			else if (rtnOps.ResultCode != CTRLResult.Success)
			{
				string errMsg = string.Format("Central Checkin failed.  ResultCode={0}", rtnOps.ResultCode.ToString());
				throw new VSFException(VSFLayer.Business, errMsg);
			}

			//--- This seems to be necessary because the inputOps is different than what is in the _checkinQueue any more and we
			//--- can duplicate things on checkin
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ClearSyncCounters", "Checkin succeeded, clearing inputOps");

			// On success the caller's list is emptied, so Execute can refill the same list and
			// check in again without sending the same ops twice.
			inputOps.Clear();

			return rtnOps;
		}

		/// <summary>
		/// Runs the dependent-entity cleanup synchronously between two trace notifications.
		/// Exceptions are not caught here and reach the calling pass.
		/// </summary>
		private void CleanUpDependentEntities()
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.CleanUpDependentEntities", "Entering");

			this.RaiseEventNotification(BrokerEventType.Trace, "Cleaning up dependent entities");
			DependentEntityCleanupProcess cleanupProcess = new DependentEntityCleanupProcess();
			cleanupProcess.Execute();
			this.RaiseEventNotification(BrokerEventType.Trace, "Dependent entity cleanup finished.");

			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.CleanUpDependentEntities", "Leaving");
		}

		/// <summary>
		/// Acts on each site op central returned, using the next state the protocol derives from
		/// the op and its local BrokerOperation. Queued or Processing ops run their handler unless
		/// their retry time is still ahead. Succeeded ops are closed, Failed and unrecognized ones
		/// are closed as failed, and Ignore only reports. Handler failures for one op are caught,
		/// so the following ops in the array are still processed.
		/// </summary>
		private void ProcessSiteOperations(CCheckOut checkOut)
		{

			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessSiteOperations", "Checkout requests = {0}", checkOut.Requests);

			CSiteOp[] siteOps = checkOut.SiteOps;
			if (siteOps == null)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessSiteOperations", "No siteOps to process - returning");
				return;
			}

			this.RaiseEventNotification(BrokerEventType.Trace, "Processing Site Operations");

			foreach (CSiteOp siteOp in siteOps)
			{
				if (siteOp == null)
				{
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessSiteOperations", "siteOp is null - skipping");
					continue;
				}

				//--- Get processing Status ---//
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessSiteOperations", "FindBrokerOperation for {0}", siteOp.RemoteKey);
				// Ops are matched to local records by RemoteKey. An op with no local record is
				// forced to Failed, which is why brokerOp is non-null in the Queued, Processing
				// and Ignore cases.
				BrokerOperation brokerOp = _protocol.FindBrokerOperation(siteOp.RemoteKey);

				OperationState nextState;
				if (brokerOp == null)
				{
					Logger.LogWarning(LogCategory.Application, "BrokerEngine.ProcessSiteOperations",
						"OpId {0} : Received operation not found.  This operation will be ignored.",
						siteOp.OperationID);
					nextState = OperationState.Failed;
				}
				else
				{
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessSiteOperations", "Found broker opid = {0}", brokerOp.OperationId);
					nextState = _protocol.GetNextOperationState(siteOp, brokerOp);
				}

				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessSiteOperations", "Broker op in state {0}", nextState);
				OperationHandler opHandler = null;
				string logMsg = "";
				switch (nextState)
				{
					// An op whose NextRetryTime is still in the future is skipped on this pass and
					// left open.
					case OperationState.Queued:
					case OperationState.Processing:
						//--- This part can be a little risky if the datetime is off between machines, but we have no 
						//---  other way of doing watchdog timer/etc
						if ((DateTime)brokerOp.NextRetryTime > DateTime.Now)
						{
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.ProcessSiteOperations",
								"Operation waiting for retry time: {0}", brokerOp.NextRetryTime);
						}
						else
						{
							try
							{
								Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessSiteOperations",
									"Calling handler execute");
								// CreateHandler picks a handler for the op, Execute does the work,
								// and ConfirmOperationSuccess reports the result. If CreateHandler
								// itself throws, opHandler stays null and the failure goes
								// straight to the protocol below.
								opHandler = OperationHandler.CreateHandler(checkOut, siteOp, this, _protocol, false);
								opHandler.Execute();

								Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessSiteOperations",
										"Calling handler confirm");
								opHandler.ConfirmOperationSuccess(siteOp, null);

							}
							catch (Exception ex)
							{
								string msg = "";
								// A VSFApplicationException is only logged. Other exceptions also
								// send a Warning notification naming the op id.
								if (ex is VSFApplicationException)
								{
									// we don't need to notify anyone about unhandled exceptions
									Logger.LogException(LogCategory.Application, ex, "BrokerEngine.ProcessSiteOperations");
								}
								else
								{
									Logger.LogException(LogCategory.Application, ex, "BrokerEngine.ProcessSiteOperations (OpId={0})", siteOp.OperationID);
									msg = string.Format("OpId {0} :  Operation Failed.  See ServiceBroker.log for details", siteOp.OperationID);
									this.RaiseEventNotification(BrokerEventType.Warning, msg);
								}

								if (opHandler != null)
								{
									if (opHandler.IsRetryNeeded)
									{
										brokerOp.NumRetries++;
										// After the increment, counts up to 6 reschedule the op 2
										// hours ahead and save it, and any count above 6 confirms
										// it as failed. An op starting at 0 therefore gets six
										// two-hour retries and is failed on its seventh failure.
										if (brokerOp.NumRetries > 6)
										{
											opHandler.ConfirmOperationFail(siteOp, ex.Message);
										}
										else
										{
											// Keep the operation open and queued for retry, 2 hours from now.
											brokerOp.NextRetryTime = new BusinessDateTime(DateTime.Now.AddHours(2));
											brokerOp.EntityMapper.Save(brokerOp);
										}
									}
									else
									{
										// Force closure of the broker operation since the operation/result did not specify retry
										opHandler.ConfirmOperationFail(siteOp, ex.Message);
									}
								}
								else
								{
									// opHandler is null - log to central server
									_protocol.ConfirmOperationFail(siteOp, ex.Message, false, 0, 0L);
								}
							}
						}
						break;

					// Closes an op central reports as done. If the handler cannot be created or
					// closing throws, the op is closed as failed instead.
					case OperationState.Succeeded:
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessSiteOperations", "Close operation OpId {0}, RemoteKey {1}",
							siteOp.OperationID, siteOp.RemoteKey);
						try
						{
							opHandler = OperationHandler.CreateHandler(checkOut, siteOp, this, _protocol, false);
							opHandler.CloseOperationSuccess(siteOp, null);
						}
						catch (Exception ex2)
						{
							Logger.LogException(LogCategory.Application, ex2, "BrokerEngine.ProcessSiteOperations (OpId={0})", siteOp.OperationID);
							string msg = string.Format("OpId {0} :  Operation Failed.  See ServiceBroker.log for details",
							siteOp.OperationID);
							this.RaiseEventNotification(BrokerEventType.Warning, msg);
							_protocol.CloseOperationFail(siteOp, null);
						}
						break;

					// Central's state or the missing local record says the op failed, so it is
					// closed and an Error notification is sent.
					case OperationState.Failed:
						_protocol.CloseOperationFail(siteOp, null);
						logMsg = string.Format("OpId {0} : Operation Failed.  See ServiceBroker.log for details.", siteOp.OperationID);
						Logger.LogWarning(LogCategory.Application, "BrokerEngine.ProcessSiteOperations", logMsg);
						this.RaiseEventNotification(BrokerEventType.Error, logMsg);
						break;

					// Only reports that central is still working on the op; the op stays open.
					case OperationState.Ignore:
						logMsg = string.Format("Central still processing OpId {0} for {1}.", siteOp.OperationID, brokerOp.EntityToken);
						Logger.LogNotice(LogCategory.Application, logMsg);
						this.RaiseEventNotification(BrokerEventType.Information, logMsg);
						break;

					default:
						_protocol.CloseOperationFail(siteOp, null);
						Logger.LogError(LogCategory.Application, "BrokerEngine.ProcessSiteOperations", "OpId {0} : Unrecognized operation state '{1}'", siteOp.OperationID, nextState, siteOp);
						break;

				}
			}
		}

		/// <summary>
		/// Queues an upload for each Import-direction entity whose process reports ready, unless an
		/// Import or Export op for that entity is already active. The op carries the process's
		/// LastCentralImport as its starting point.
		/// </summary>
		private void CreateUploadEntityRequests(List<CSiteOp> siteOps, CCheckOut checkOut)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.CreateUploadEntityRequests", "Entering");

			foreach (EntitySyncConfig config in BrokerProfile.Current.EntitiesToSync)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateUploadEntityRequests", "Checking {0}, direction = {1}", config.EntityType.Name, config.Direction);

				if ((config.Direction & SyncDir.Import) != SyncDir.None)
				{
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateUploadEntityRequests", "{0} is import", config.EntityType.Name);

					EntitySyncProcess process = EntitySyncProcess.CreateProcess(this, config);
					if (process.IsProcessReady())
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateUploadEntityRequests", "Process ready for {0}, checking for active ops", config.EntityType.Name);
						if (!BrokerOperation.IsActiveOperation(config.EntityToken, EntityOperation.Import, checkOut)
							&& !BrokerOperation.IsActiveOperation(config.EntityToken, EntityOperation.Export, checkOut))
						{
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateUploadEntityRequests", "Adding operation {0}", config.EntityType.Name);

							siteOps.Add(_protocol.NewUploadEntityOperation(config.EntityToken, config.Owner, config.UpdateFormat, process.LastCentralImport));
						}
					}
				}
			}
		}

		/// <summary>
		/// Hands file-based upload requests, together with the same operation list, to
		/// CentralDataImportProcess.
		/// </summary>
		private void CreateUploadEntityRequestsFromFiles(List<CSiteOp> siteOps)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.CreateUploadEntityRequestFromFiles", "Entering with {0} siteOps", siteOps.Count);
			CentralDataImportProcess.ProcessImportRequest(this, siteOps);
		}

		/// <summary>
		/// Returns false only when a status row exists with a non-null CentralLastExport. A missing
		/// row, or a row without that date, means a full Refresh is needed.
		/// </summary>
		private bool IsEntityDownloadRefreshNeeded(string entityName)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.IsEntityDownloadRefreshNeeded", "Checking {0}", entityName);
			EntitySyncStatus status = BusinessRegistry.Factory.Find<EntitySyncStatus>("Name", entityName);
			if ((status != null) && (!BusinessType.IsNull(status.CentralLastExport)))
				return false;

			// if status was null - this is a first time active
			// if status found but central last export was never defined - this is a re-active
			// either way, we want a refresh
			return true;
		}

		/// <summary>
		/// Requests downloads for Export or ExportHeaders entities whose central data counter
		/// differs from the one recorded. Example: local 12 and central 13 queue the op and record
		/// 13, so a later checkout still reporting 13 adds nothing. If an Import or Export op is
		/// active, the counter is not recorded and the request is tried again on a later pass.
		/// </summary>
		private void CreateDownloadEntityRequests(int[] syncCounters, List<CSiteOp> siteOps, CCheckOut checkOut)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.CreateDownloadEntityRequest", "Entering");

			foreach (EntitySyncConfig config in BrokerProfile.Current.EntitiesToSync)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateDownloadEntityRequest", "Checking {0}, direction = {1}", config.EntityType.Name, config.Direction);

				// syncCounters is indexed by the numeric value of the config's SyncCount, so
				// central's array must cover every counter the profile uses.
				int counter = syncCounters[(int)config.SyncCount];
				if ((config.Direction & (SyncDir.Export | SyncDir.ExportHeaders)) != SyncDir.None)
				{
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateDownloadEntityRequests", "{0} is download - central ctr {1}, local ctr {2}", config.EntityType.Name, counter, _lastSyncCounts[config.SyncCount]);
					if (_lastSyncCounts[config.SyncCount] != counter)
					{
						//--- Changes - make sure there are no operations open for this entity before requesting another
						if ((!BrokerOperation.IsActiveOperation(config.EntityToken, EntityOperation.Import, checkOut))
									&& (!BrokerOperation.IsActiveOperation(config.EntityToken, EntityOperation.Export, checkOut)))
						{
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateDownloadEntityRequests", "No active ops found for {0}", config.EntityToken);

							EntitySyncProcess process = EntitySyncProcess.CreateProcess(this, config);
							
							if ((config.Direction & SyncDir.ExportHeaders) != SyncDir.None)
								process.IsProcessReady();

							DateTime lastExport = (DateTime)BusinessDateTime.NullDate;
							CentralTokens.Actions action;

							// Refresh sends the null date as its since-time; Update sends the
							// process's LastCentralExport.
							if (IsEntityDownloadRefreshNeeded(config.EntityType.Name))
							{
								action = CentralTokens.Actions.Refresh;
							}
							else
							{
								action = CentralTokens.Actions.Update;
								lastExport = process.LastCentralExport;
							}

							string msg = string.Format("Requesting central download ({4}) of {2} since {3} (central sync counter {0}, local sync counter {1})",
								counter, _lastSyncCounts[config.SyncCount], config.EntityToken.ToString(), lastExport.ToString("M/d/yyyy hh:mm:ss.fff tt"), action);
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.CreateDownloadEntityRequests", config.SyncCount.ToString(), msg);
							this.RaiseEventNotification(BrokerEventType.Trace, msg);

							string logInfo = string.Format("SyncCounter={0}", counter);

							siteOps.Add(_protocol.NewDownloadEntityOperation(config.SyncCount, config.Owner, config.EntityToken,
								config.UpdateFormat, action, lastExport, logInfo));
							// Recording the counter only after queuing the op is what prevents a
							// second request for the same counter value.
							_lastSyncCounts[config.SyncCount] = counter;
						}
					}
				}
			}
		}

		/// <summary>
		/// Queues a delete upload for entities that have both Import direction and the Import
		/// delete flag, when deletes are pending and no ImportDelete op is active. It uses the
		/// delete format and the Delete action.
		/// </summary>
		private void CreateDeleteEntityUploadOperations(List<CSiteOp> siteOps, CCheckOut checkOut)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.CreateDeleteEntityUploadOperations", "Entering");
			foreach (EntitySyncConfig config in BrokerProfile.Current.EntitiesToSync)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateDeleteEntityUploadOperations", "Checking {0} - direction {1}, delete = {2}", config.EntityToken, config.Direction, config.Delete);
				if (((config.Direction & SyncDir.Import) != SyncDir.None) && (config.Delete & SyncDelete.Import) != SyncDelete.None)
				{
					EntitySyncProcess process = EntitySyncProcess.CreateProcess(this, config);
					if (process.IsDeletesPending())
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateDeleteEntityUploadOperations", "Deletes are pending for {0}, checking for active ops", config.EntityToken);
						if (!BrokerOperation.IsActiveOperation(config.EntityToken, EntityOperation.ImportDelete, checkOut))
						{
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateDeleteEntityUploadOperations", "Deletes are pending for {0}, no active ops exist, creating", config.EntityToken);
							siteOps.Add(_protocol.NewUploadEntityOperation(config.EntityToken, config.Owner, config.DeleteFormat, CentralTokens.Actions.Delete, process.LastCentralImport));
						}
					}
				}
			}
		}

		/// <summary>
		/// Requests delete downloads for export entities that have any delete flag and a changed
		/// delete counter, unless an ExportDelete op is active. Counters are not recorded per
		/// entity here. If any request was added, the delete counters of all export entities are
		/// then set to central's values.
		/// </summary>
		private void CreateDeleteEntityDownloadOperations(int[] syncCounters, List<CSiteOp> siteOps, CCheckOut checkOut)
		{
			bool needsClear = false;
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.CreateDeleteEntityDownloadOperations", "Entering with {0} counters", syncCounters.Length);
			foreach (EntitySyncConfig config in BrokerProfile.Current.EntitiesToSync)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateDeleteEntityDownloadOperations", "Checking {0} - direction {1}, delete = {2}", config.EntityToken, config.Direction, config.Delete);
				if (((config.Direction & (SyncDir.Export | SyncDir.ExportHeaders)) != SyncDir.None) && (config.Delete != SyncDelete.None))
				{
					int counter = syncCounters[(int)config.DelSyncCount];
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateDeleteEntityDownloadOperations", "Checking {0} downloads deletes - central ctr {1}, local ctr {2}", config.EntityToken, counter, _lastSyncCounts[config.DelSyncCount]);
					if (_lastSyncCounts[config.DelSyncCount] != counter)
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.CreateDeleteEntityDownloadOperations", "{0} needs download, checking for active ops", config.EntityToken);
						if (!BrokerOperation.IsActiveOperation(config.EntityToken, EntityOperation.ExportDelete, checkOut))
						{
							EntitySyncProcess process = EntitySyncProcess.CreateProcess(this, config);
							string msg = string.Format("SyncCounter={0}", counter);

							siteOps.Add(_protocol.NewDownloadEntityOperation(config.DelSyncCount, config.Owner, config.EntityToken,
								config.DeleteFormat, CentralTokens.Actions.Delete, process.LastCentralDeleteExport, msg));
							needsClear = true;
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.CreateDeleteEntityDownloadOperations", "Requested download for {0}", config.EntityToken);
						}
					}
				}
			}

			//--- If we requested a delete op, lets do the sync counter clear - idea is that each time we see a data download request
			//--- we are polling the delete sync counter - so if it changes - we just request data and try to clear the delete - its
			//--- as good as we can do without extra infrastructure, and it optimizes our polling after entity creation
			if (needsClear)
			{
				//--- Sync the counters, so we don't request this again just because
				//--- we started up and the clear deletes are pending
				foreach (EntitySyncConfig config in BrokerProfile.Current.EntitiesToSync)
				{
					// Example: entities A and B both have new delete counters, but B has an active
					// ExportDelete op. Only A is requested, yet both counters are recorded, so B
					// is not requested again until its counter changes once more.
					if ((config.Direction & (SyncDir.Export | SyncDir.ExportHeaders)) != SyncDir.None)
					{
						Logger.LogTrace(LogCategory.Application, LogTraceLevel.Whisper, "BrokerEngine.CreateDeleteEntityDownloadOperations", "{0} delete sync counter cleared", config.EntityToken);
						_lastSyncCounts[config.DelSyncCount] = syncCounters[(int)config.DelSyncCount];
					}
				}
			}
		}

		/// <summary>
		/// Queues one upload of the Custom_Debug file store when a protocol exists; with no
		/// protocol the list is unchanged.
		/// </summary>
		private void BuildUploadFileStoreRequests(List<CSiteOp> siteOps)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.BuildUploadFileStoreRequests", "Entering");
			if (_protocol != null)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.BuildUploadFileStoreRequests", "Adding Op");
				siteOps.Add(_protocol.NewUploadFileStoreOperation(CentralTokens.FileStore.Custom_Debug));
			}
		}

		/// <summary>
		/// Runs the profile's central processes in a fixed order: shipped orders, customer
		/// registrations, then discount transactions. The first and last send their data through
		/// ExecuteProcess, which logs errors without rethrowing. Registrations only build
		/// operations into inputOps, and only when ready.
		/// </summary>
		private void BuildCentralProcessRequests(List<CSiteOp> inputOps)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.BuildCentralProcessRequests", "Entering");

			//--- ShippedOrders - Do if our profile says we should ---//
			if (BrokerProfile.Current.IsProcessHandled(WebServiceProcess.SalesOrderShipped))
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.BuildCentralProcessRequests", "Sales Order Shipped");
				ProcessShippedSalesOrders shippedProc = new ProcessShippedSalesOrders(this.CentralProtocol);
				this.ExecuteProcess("ProcessShippedOrders", shippedProc);
			}

			//--- Import Registrations - ---//
			if (BrokerProfile.Current.IsProcessHandled(TransferProcessType.Registration))
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.BuildCentralProcessRequests", "Customer Registrations");
				ImportCustomerRegistrations regProcess = new ImportCustomerRegistrations(_protocol, true);
				if (regProcess.IsProcessReady())
				{
					regProcess.BuildOperationRequests(inputOps);
				}
			}

			//--- Process Loyalty transactions up to central server ---//
			if (BrokerProfile.Current.IsProcessHandled(WebServiceProcess.DiscountTrans))
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.BuildCentralProcessRequests", "Executing Process Loyalty Transactions");
				ProcessDiscountTransactions processDiscTransactions = new ProcessDiscountTransactions(this.CentralProtocol);
				this.ExecuteProcess("ProcessLoyaltyTransactions", processDiscTransactions);
			}
		}

		/// <summary>
		/// Turns export requests set through ExportOps into file store downloads, then discards the
		/// list even if it was empty, so each request is queued once. When the profile does not
		/// handle file store exports, the list is kept as it is.
		/// </summary>
		private void BuildDownloadFileStoreRequests(List<CSiteOp> siteOps)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.BuildDownloadFileStoreRequests", "Entering");
			if (BrokerProfile.Current.IsProcessHandled(TransferProcessType.ExportFileStores))
			{
				if (_exportOps != null && _exportOps.Count > 0)
				{
					foreach (ExportFileOperation exportOp in _exportOps)
					{
						if (exportOp != null)
						{
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.BuildDownloadFileStoreRequests", "Adding {0}", exportOp.Name);
							siteOps.Add(_protocol.NewDownloadFileStoreOperation(null, 0, exportOp.FileStoreToken, false, exportOp.Name));
						}
					}
				}

				_exportOps = null;
			}
		}

		/// <summary>
		/// Runs a process only when IsProcessReady is true. Exceptions from Execute are logged by
		/// message and notified but not rethrown, so one failing process does not stop the pass.
		/// IsProcessReady itself is called outside the try.
		/// </summary>
		private void ExecuteProcess(string processName, BusinessProcess process)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ExecuteProcess", "Checking process {0}", processName);
			if (process.IsProcessReady())
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ExecuteProcess", "Executing process {0}", processName);
				this.RaiseEventNotification(BrokerEventType.Trace, "Executing Process " + processName);
				try
				{
					process.Execute();
					this.RaiseEventNotification(BrokerEventType.Trace, "Process " + processName + " Completed successfully");
				}
				catch (Exception e)
				{
					Logger.LogError(LogCategory.Application, "BrokerEngine.ExecuteProcess", "Error Executing Process {0}.  Exception={1}", processName, e.Message);
					this.RaiseEventNotification(BrokerEventType.Error, "Process " + processName + " failed.  See ServiceBrokerLog for details");
				}
			}
			else
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ExecuteProcess", "Process {0} - not ready", processName);
			}
		}

		/// <summary>
		/// Local processes run in order: operation cleanup always, backup if the profile handles
		/// it, local import and export when the machine config enables them, and last an optional
		/// registration process loaded from a kiosk assembly.
		/// </summary>
		private void RunOnSiteProcesses()
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.RunOnSiteProcesses", "Entering");

			//--- Do housekeeping - cleanup broker operations
			OperationCleanupProcess cleanupProcess = new OperationCleanupProcess();
			this.ExecuteProcess("BrokerOperationCleanup", cleanupProcess);

			if (BrokerProfile.Current.IsProcessHandled(OnSiteProcess.BackupProcess))
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.RunOnSiteProcesses", "Executing BackupProcess");
				BackupProcess backup = new BackupProcess();
				this.ExecuteProcess("BackupProcess", backup);
			}

			if (MachineConfig.Current.ImportData)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.RunOnSiteProcesses", "Executing LocalDataImportProcess");
				LocalDataImportProcess processLocalData = new LocalDataImportProcess();
				this.ExecuteProcess("LocalImportProcess", processLocalData);
			}

			if (MachineConfig.Current.ExportData)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.RunOnSiteProcesses", "Executing LocalDataExportProcess");
				LocalDataExportProcess exportProcess = new LocalDataExportProcess();
				this.ExecuteProcess("LocalExportProcess", exportProcess);
			}

			if (BrokerProfile.Current.IsProcessHandled(TransferProcessType.Registration))
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.RunOnSiteProcesses", "Executing Kiosk Registration");

				try
				{
					//--- Check for existance of kiosk, if not found, then this will throw
					Assembly currentAssembly = Assembly.GetExecutingAssembly();
					// The kiosk assembly is looked up in the same folder as the running assembly.
					// A missing file raises FileNotFoundException, which the first catch below
					// handles quietly.
					string filespec = Path.Combine(Path.GetDirectoryName(currentAssembly.Location), "GARLAVEXKiosk.exe");
					Assembly extAssembly = Assembly.LoadFile(filespec);
					Type registerProcessType = extAssembly.GetType("GARLAVEXKiosk.RegistrationProcess");
					if (registerProcessType == null)
					{
						// A missing type ends the method; this is the last step, so no other
						// process is skipped.
						return;
					}
					object registerProcess = System.Activator.CreateInstance(registerProcessType);
					// If the type does not implement IBrokerProcess, iProcess is null and the call
					// below throws; the general catch logs it.
					IBrokerProcess iProcess = registerProcess as IBrokerProcess;
					iProcess.Execute();
				}
				catch (FileNotFoundException)
				{
					//--- Not a problem - just return ---//
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.RunOnSiteProcesses", "Kiosk Registration not found");
				}
				catch (Exception e)
				{
					Logger.LogException(LogCategory.Application, e, "Cannot Load External Registration Process");
				}
			}
		}

		/// <summary>
		/// When the shared FileStores counter changes, queues downloads for all nine file stores
		/// (common, client and custom, each with bin, config and kiosk) and records the counter.
		/// Each op receives the whole counters array and the FileStores index.
		/// </summary>
		private void BuildDownloadManifestRequests(int[] syncCounters, List<CSiteOp> siteOps)
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.BuildDownloadManifestRequests", "Entering");
			if (BrokerProfile.Current.IsProcessHandled(TransferProcessType.ExportFileStores))
			{
				//--- Build up all the common one download operations --//

				int counter = syncCounters[(int)CTRLSyncItem.FileStores];		// all handled under one
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.BuildDownloadManifestRequests",
					"Download File Stores is handled - check counters, central ctr {0}, local ctr {1}", counter, _lastSyncCounts[CTRLSyncItem.FileStores]);

				if (_lastSyncCounts[CTRLSyncItem.FileStores] != counter)
				{
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.BuildDownloadManifestRequests",
						"Download File Stores counters changed - adding download ops");

					siteOps.Add(this._protocol.NewDownloadFileStoreOperation(syncCounters, (int)CTRLSyncItem.FileStores, CentralTokens.FileStore.Common_Bin, true, null));
					siteOps.Add(this._protocol.NewDownloadFileStoreOperation(syncCounters, (int)CTRLSyncItem.FileStores, CentralTokens.FileStore.Common_Config, true, null));
					siteOps.Add(this._protocol.NewDownloadFileStoreOperation(syncCounters, (int)CTRLSyncItem.FileStores, CentralTokens.FileStore.Common_Kiosk, true, null));
					siteOps.Add(this._protocol.NewDownloadFileStoreOperation(syncCounters, (int)CTRLSyncItem.FileStores, CentralTokens.FileStore.Client_Bin, true, null));
					siteOps.Add(this._protocol.NewDownloadFileStoreOperation(syncCounters, (int)CTRLSyncItem.FileStores, CentralTokens.FileStore.Client_Config, true, null));
					siteOps.Add(this._protocol.NewDownloadFileStoreOperation(syncCounters, (int)CTRLSyncItem.FileStores, CentralTokens.FileStore.Client_Kiosk, true, null));
					siteOps.Add(this._protocol.NewDownloadFileStoreOperation(syncCounters, (int)CTRLSyncItem.FileStores, CentralTokens.FileStore.Custom_Bin, true, null));
					siteOps.Add(this._protocol.NewDownloadFileStoreOperation(syncCounters, (int)CTRLSyncItem.FileStores, CentralTokens.FileStore.Custom_Config, true, null));
					siteOps.Add(this._protocol.NewDownloadFileStoreOperation(syncCounters, (int)CTRLSyncItem.FileStores, CentralTokens.FileStore.Custom_Kiosk, true, null));

					//--- Sync the counters, so we don't request this again just because
					//--- because we started on the system and the manifest changed
					_lastSyncCounts[CTRLSyncItem.FileStores] = syncCounters[(int)CTRLSyncItem.FileStores];
				}
			}
		}

		/// <summary>
		/// Decides whether this pass must go to Initializing, checking in priority order. If
		/// already Initializing it only clears the force flag. Otherwise a forced request, then a
		/// broker id that differs from the one central assigned, then a database flag each switch
		/// the state, and the first one that applies ends the check.
		/// </summary>
		private void SwitchToInitializingStateIfNeeded()
		{
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.SwitchToInitializingStateIfNeeded", "Entering with BrokerState = {0}", brokerState);
			if (brokerState == BrokerState.Initializing)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.SwitchToInitializingStateIfNeeded", "Already in  initialization state, remove the forceInitialization flag");
				this.RaiseEventNotification(BrokerEventType.Trace, string.Format("Broker is Initializing"));
				_forceInitialize = false;
				return;
			}

			if (_forceInitialize)
			{
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.SwitchToInitializingStateIfNeeded", "User initiated initialization, remove the forceInitialization flag");
				_forceInitialize = false;
				string msg = "Initializing Broker.  User initiated.";
				Logger.LogNotice(LogCategory.Application, msg);
				this.RaiseEventNotification(BrokerEventType.Information, msg);
				SetBrokerState(BrokerState.Initializing);
				return;
			}

			//--- Check _protocol existance first - if it's null, then broker hasn't checked in yet
			//--- and doesn't have a broker id to be set
			if (_protocol != null && BrokerProfile.Current.BrokerId != _protocol.BrokerId)
			{
				// The new id is saved to the profile before the switch, so the next pass finds
				// matching ids and does not initialize again.
				Logger.LogWarning(LogCategory.Application, "BrokerEngine.SwitchToInitializingStateIfNeeded", "Initializing Broker.  BrokerId has changed (Old value={0},  New value={1}).",
					BrokerProfile.Current.BrokerId.ToString(), _protocol.BrokerId.ToString());

				BrokerProfile.Current.BrokerId = _protocol.BrokerId;
				BrokerProfile.Current.Save();
				SetBrokerState(BrokerState.Initializing);

				return;
			}

			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.SwitchToInitializingStateIfNeeded", "Check for database request to initialize");
			VSFStatus vsfStatus = VSFStatus.GetCurrent();
			if (vsfStatus != null && vsfStatus.InitializeBroker)
			{
				// clear flag in db to avoid this setting over and over
				vsfStatus.InitializeBroker = false;
				vsfStatus.Save();

				string msg = "Initializing Broker from database request";
				Logger.LogNotice(LogCategory.Application, msg);
				this.RaiseEventNotification(BrokerEventType.Information, msg);

				SetBrokerState(BrokerState.Initializing);
			}
		}

		/// <summary>
		/// Returns the live dictionary, not a copy, so callers see the engine's counters and can
		/// change them.
		/// </summary>
		public Dictionary<CTRLSyncItem, int> SyncCounts
		{
			get
			{
				return _lastSyncCounts;
			}
		}

		/// <summary>
		/// Returns null when no status row exists or when the lookup throws for any reason.
		/// </summary>
		public MonitorSyncStatus SyncStatus(string entityName)
		{
			MonitorSyncStatus monitor = null;
			try
			{
				EntitySyncStatus syncStatus = BusinessRegistry.Factory.Find<EntitySyncStatus>("Name", entityName);
				if (syncStatus != null)
				{
					monitor = new MonitorSyncStatus(syncStatus);
				}
			}
			catch	// not a true error, since this may be called before table exists
			{
			}
			return monitor;
		}

		/// <summary>
		/// Returns -1 when the entity cannot be created or counted; every exception is swallowed.
		/// </summary>
		public int EntityCount(string entityName)
		{
			int count = -1;
			try
			{
				Entity entity = BusinessRegistry.Factory.CreateEntity(entityName);
				count = entity.GetCount();
			}
			catch	// not a true error, since this may be called before table exists
			{
			}
			return count;
		}
		#region Retry Queue Processing

		/// <summary>
		/// Retries single entities from the queue entries GetReadyOps returns. Each one is
		/// requested from central by GarlavexId and name, applied through its entity sync process,
		/// and the outcome is reported back with ProcessResults. An entry is deleted when the
		/// entity was already deleted, was applied, is past its last attempt, is not returned by
		/// central, or when an exception occurs; otherwise it is rescheduled.
		/// </summary>
		public void ProcessRetryQueue()
		{
			List<EntitySyncQueue> retryQueue = BusinessRegistry.Factory.CreateEntity<EntitySyncQueue>().Query.GetReadyOps();
			EntitySyncService entitySyncService = new EntitySyncService();

			int count = 0;
			Logger.LogTrace(LogCategory.Application, LogTraceLevel.Basic, "BrokerEngine.ProcessRetryQueue", "Processing {0} queue items", retryQueue.Count);
			foreach (EntitySyncQueue retryItem in retryQueue)
			{
				count++;
				Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessRetryQueue", "Retry Entity {0}", count);

				// Sleeps 100 ms on every 10th entry (10, 20, ...), so a queue of 25 entries adds
				// 200 ms.
				if ((count % 10) == 0)
					// give up some cpu time every 10 entities - no logic to this, but I was seeing a corrupt data file while I was processing
					// a shipping hang - so I thought maybe this would yield the cpu so we don't overwrite the file before we
					// had finished parsing it.
					System.Threading.Thread.Sleep(100);

				if (retryItem != null)
				{
					Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessRetryQueue",
						"Entity {0}: {1} (evtid {2}) - NextAttempt: {3}, Last Attempt: {4}, Expiration: {5}, Retry Count: {6}, OpId: {7}",
						count, retryItem.EntityName, retryItem.EntityGarlavexId, retryItem.NextAttempt, retryItem.LastAttempt,
						retryItem.Expiration, retryItem.RetryCount, retryItem.OpId);

					try
					{
						// Request the entity from central
						int opId;
						// RequestEntity also returns the central operation id that ProcessResults
						// uses later to report the result.
						Entity entity = entitySyncService.RequestEntity(retryItem.EntityGarlavexId, (string)retryItem.Name, out opId);

						if (entity != null)
						{
							Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessRetryQueue",
								"Request entity {0} found id {1}, evtid {2}, globalid {3} for opId {4}",
								retryItem.Name, entity.Id, entity.GarlavexId, entity.GlobalId, opId);

							// find entity sync config
							EntitySyncConfig config = FindSyncConfig((string)retryItem.Name);
							// FindSyncConfig throws when no config matches, so a missing config
							// reaches the catch below, which logs it and deletes the entry.
							if (config == null)
							{
								string message = string.Format("Retry Sync Failed for {0} (GarlavexId={1}).  SyncConfig not found!", entity.GetType().Name, entity.GarlavexId);
								Logger.LogError(LogCategory.Sync, "ProcessRetryQueue", message);
								RaiseEventNotification(BrokerEventType.Error, message);
								retryItem.EntityMapper.DeleteEntity(retryItem, false);
								continue;
							}

							EntitySyncProcess syncProcess = EntitySyncProcess.CreateProcess(this, config);
							// Checked first: an entity already deleted locally is marked
							// AlreadyDone and its entry is removed without applying it.
							if (syncProcess.IsEntityDeleted(entity))
							{
								Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessRetryQueue", "Retry Entity {0}: evtid {1} was deleted", count, retryItem.EntityGarlavexId);
								retryItem.EntityMapper.DeleteEntity(retryItem, false);
								entity.SetSyncResult(DataSyncResult.AlreadyDone, "Entity already deleted locally");
							}
							else if (entity.SyncResult == DataSyncResult.None && syncProcess.ProcessDownloadObject(entity))
							{
								// ProcessDownloadObject runs only when the entity has no sync
								// result yet. A false return, or a result that was already set,
								// falls through to the expiry and reschedule checks.
								Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessRetryQueue", "Retry Entity {0}: evtid {1} was successfully processed", count, retryItem.EntityGarlavexId);

								string successMessage = string.Format("Retry Sync Successful for {0} (GarlavexId={1})", entity.GetType().Name, entity.GarlavexId);
								Logger.LogNotice(LogCategory.Sync, successMessage);
								RaiseEventNotification(BrokerEventType.Information, successMessage);
								retryItem.EntityMapper.DeleteEntity(retryItem, false);
							}
							else if (retryItem.NextAttempt >= retryItem.LastAttempt)
							{
								// A NextAttempt at or past LastAttempt ends the retries: the entry
								// is deleted and an Error notification is sent.
								Logger.LogTrace(LogCategory.Application, LogTraceLevel.Expanded, "BrokerEngine.ProcessRetryQueue", "Retry Entity {0}: evtid {1} failed - next attempt {2} >= expiration {3}", count, retryItem.EntityGarlavexId, retryItem.NextAttempt, retryItem.LastAttempt);

								string failureMessage = string.Format("Retry Sync Failed for {0} (GarlavexId={1})", entity.GetType().Name, entity.GarlavexId);
								Logger.LogError(LogCategory.Sync, "ProcessRetryQueue", failureMessage);
								RaiseEventNotification(BrokerEventType.Error, failureMessage);
								retryItem.EntityMapper.DeleteEntity(retryItem, false);
							}
							else
							{
								// CalcNextAttemptTime reads RetryCount before the increment, so
								// the new count only affects the delay after this one.
								retryItem.NextAttempt = CalcNextAttemptTime(retryItem);
								retryItem.RetryCount++;
								retryItem.EntityMapper.Save(retryItem);
								string message = string.Format("Retry Sync Failed for {0} (GarlavexId={1}). Retry again at: {2}", retryItem.Name, retryItem.EntityGarlavexId, retryItem.NextAttempt.ToString());
								Logger.LogError(LogCategory.Sync, "ProcessRetryQueue", message);
								RaiseEventNotification(BrokerEventType.Warning, message);
							}

							// notify central server of the result
							if (!entitySyncService.ProcessResults(opId, entity))
							{
								// Every branch after the config lookup reports to central,
								// including failures and reschedules. A false result is only
								// logged and notified.
								string failureResultsMessage = string.Format("ProcessResults failed for {0} (GarlavexId={1}) Sync operation {2}", entity.GetType().Name, entity.GarlavexId, opId);
								Logger.LogError(LogCategory.Sync, "ProcessRetryQueue", failureResultsMessage);
								RaiseEventNotification(BrokerEventType.Error, failureResultsMessage);
							}

						}
						else
						{
							// Central returned no entity, so there is nothing to retry and the
							// entry is dropped.
							retryItem.EntityMapper.DeleteEntity(retryItem, false);
						}
					}
					catch (Exception e)
					{
						string exceptionMessage = string.Format("Retry Sync Failed for {0} Exception occurred!.", (string)retryItem.Name);
						Logger.LogException(LogCategory.Application, e, exceptionMessage);
						RaiseEventNotification(BrokerEventType.Error, exceptionMessage);
						// Any exception, including a missing config, deletes the entry, so it is
						// not retried.
						retryItem.EntityMapper.DeleteEntity(retryItem, false);
					}

				}
			}
		}

		/// <summary>
		/// Matches on the entity type's short name, and the first matching config wins.
		/// </summary>
		private EntitySyncConfig FindSyncConfig(string entityName)
		{
			foreach (EntitySyncConfig config in BrokerProfile.Current.EntitiesToSync)
			{
				if (config.EntityType.Name == entityName)
					return config;
			}
			// The throw goes to the caller; in ProcessRetryQueue that is the catch that deletes
			// the queue entry.
			throw new VSFApplicationException(string.Format("Unable to sync {0}.  EntitySyncConfig does not exist", entityName));
		}
        /// <summary>
        /// Back-off by retries so far: counts 0 to 3 wait 15 minutes, 4 to 7 wait one hour, and 8
        /// or more wait four hours. Example: an entry with RetryCount 4 is next tried one hour
        /// later.
        /// </summary>
        private BusinessDateTime CalcNextAttemptTime(EntitySyncQueue retryItem)
        {
            if (retryItem.RetryCount < 4)
                return new BusinessDateTime(DateTime.Now.AddMinutes(15));

            if (retryItem.RetryCount < 8)
                return new BusinessDateTime(DateTime.Now.AddHours(1));

            return new BusinessDateTime(DateTime.Now.AddHours(4));

        }
		#endregion Retry Queue Processing
	}
}
