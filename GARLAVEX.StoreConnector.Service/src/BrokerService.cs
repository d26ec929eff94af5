/*
 * Runs a Windows service that publishes one BrokerEngine over a loopback TCP remoting channel and
 * calls its Execute from a timer. The constructor sets up remoting. OnStart starts a timer whose
 * first tick comes after 5 seconds. Each tick disables the timer, runs Execute when a minute has
 * passed or the engine's wake flag is set, then re-arms at 12 seconds. The stopped flag, guarded
 * by timerLock, keeps a tick that finishes after OnStop from re-enabling the timer.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Timers;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.ServiceProcess;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector
{
	[ServiceProcessDescription("Manages communications with GARLAVEX Retail Central")]
	public class BrokerService : ServiceBase
	{
		private System.ComponentModel.IContainer components;
		private System.Timers.Timer timer;
		private BrokerEngine serviceBroker;
		private TcpChannel tcpChannel;
		/// <summary>
		/// MinValue makes the first tick run Execute at once.
		/// </summary>
		private DateTime nextExecute = DateTime.MinValue;
		private readonly object timerLock = new object();
		/// <summary>
		/// Written in OnStart and OnStop and read in Process, always under timerLock.
		/// </summary>
		private bool stopped;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			if (disposing)
			{
				// Remoting is released only on disposal because it is created in the constructor,
				// so stopping and restarting the service keeps the same engine and channel.
				DisconnectRemoting();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ServiceName = "VSFServiceBroker";
		}

		public BrokerService()
		{
			InitializeComponent();

			InitializeRemoting();
		}

		protected override void OnStart(string[] args)
		{
			Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

			lock (timerLock)
			{
				stopped = false;
			}
			timer = new System.Timers.Timer();
			timer.Elapsed += new ElapsedEventHandler(this.timer_Elapsed);
			// The first check-in comes 5 s after start, and Process then switches the interval to
			// 12 s.
			timer.Interval = 5000;
			timer.Start();

			Logger.LogNotice(LogCategory.Status, "Starting BeldaVex Store Connector. Checkin Interval = {0}", timer.Interval / 1000.0);
		}

		protected override void OnStop()
		{
			lock (timerLock)
			{
				stopped = true;
				timer.Stop();
			}

			Logger.LogNotice(LogCategory.Status, "BeldaVex Store Connector Stopped.");
		}

		private void InitializeRemoting()
		{
			BinaryServerFormatterSinkProvider formatter = new BinaryServerFormatterSinkProvider();
			// Full: the monitor subscribes to the engine's events, which passes its delegates in.
			formatter.TypeFilterLevel = TypeFilterLevel.Full;

			IDictionary properties = new Hashtable();
			properties["port"] = 4000;
			// Together with rejectRemoteRequests, this limits callers to processes on this
			// machine.
			properties["bindTo"] = "127.0.0.1";
			properties["rejectRemoteRequests"] = true;
			tcpChannel = new TcpChannel(properties, null, formatter);
			ChannelServices.RegisterChannel(tcpChannel, false);

			// Publish the one engine the timer runs (a well-known service type registered under
			// the same URI would take the URI and make an engine of its own).
			serviceBroker = new BrokerEngine();
			RemotingServices.Marshal(serviceBroker, "ServiceBroker", typeof (BrokerEngine));
		}

		private void DisconnectRemoting()
		{
			if (serviceBroker != null)
			{
				RemotingServices.Disconnect(serviceBroker);
				serviceBroker = null;
			}

			if (tcpChannel != null)
			{
				ChannelServices.UnregisterChannel(tcpChannel);
				tcpChannel = null;
			}
		}

		private void timer_Elapsed(object sender, ElapsedEventArgs eventArgs)
		{
			Process();
		}

		private void Process()
		{
			try
			{
				// Disabling first keeps a slow Execute from overlapping further Elapsed callbacks,
				// and the finally block re-enables the timer.
				timer.Enabled = false;

				// A true WakeOnNextExecute forces a run even before the minute is up.
				if (DateTime.Now > nextExecute || serviceBroker.WakeOnNextExecute)
				{
					serviceBroker.Execute();
				}
			}
			catch (Exception exc)
			{
				Logger.LogException(LogCategory.Status, exc, "BrokerService.Process");
			}
			finally
			{
				// The schedule is reset only once it has lapsed, so a wake run does not push back
				// the next regular run. A run at t sets t+60s, and a wake run at t+30s leaves that
				// value unchanged.
				if (DateTime.Now > nextExecute)
				{
					nextExecute = DateTime.Now.AddMinutes(1);
				}

				// The check and the re-enable sit under one lock so OnStop cannot slip in between
				// them.
				lock (timerLock)
				{
					if (!stopped)
					{
						timer.Interval = 12000;
						timer.Enabled = true;
					}
				}
			}
		}
	}
}
