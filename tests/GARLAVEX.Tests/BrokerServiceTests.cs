/*
 * Tests call a BrokerEngine over .NET Remoting through its IServiceBroker proxy and check what a
 * broker monitor would see. All tests share one engine and one proxy, which the Broker property
 * creates on first use under a lock, so the TCP channel is registered once per process. Most tests
 * set or read a value through the proxy and check it on the engine itself, in a reloaded
 * MachineConfig, or through a BrokerMontor's event handlers. The order-import test works on the
 * RMS entities and MachineConfig without the proxy.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.StoreConnector;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// Drives a BrokerEngine through IServiceBroker as the broker monitor does: the engine is
	/// published on a free local TCP port with the service's channel settings, the test connects
	/// with Activator.GetObject and subscribes a BrokerMontor to the engine's events.
	/// </summary>
	public class BrokerServiceTests
	{
		private static readonly object sync = new object();
		private static BrokerEngine engine;
		private static IServiceBroker broker;

		/// <summary>
		/// Builds the channel, the engine and the proxy only on the first call. Tests can run in
		/// parallel, so the lock stops two of them from registering the same channel twice.
		/// </summary>
		private static IServiceBroker Broker
		{
			get
			{
				lock (sync)
				{
					if (broker == null)
					{
						string folder = TestStore.Folder;
						// Listening on port 0 makes the system choose a free port. The listener is
						// stopped so that the remoting channel can bind to that port.
						TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
						probe.Start();
						int port = ((IPEndPoint)probe.LocalEndpoint).Port;
						probe.Stop();

						BinaryServerFormatterSinkProvider formatter = new BinaryServerFormatterSinkProvider();
						// Full deserialization is needed so that delegates can cross the channel
						// when the proxy's events are subscribed to.
						formatter.TypeFilterLevel = TypeFilterLevel.Full;
						IDictionary properties = new Hashtable();
						properties["port"] = port;
						properties["bindTo"] = "127.0.0.1";
						properties["name"] = "broker-test";
						ChannelServices.RegisterChannel(new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), formatter), false);

						engine = new BrokerEngine();
						// Publishes this instance rather than one the server creates per call, so
						// tests can check the engine directly against what they set through the
						// proxy.
						RemotingServices.Marshal(engine, "ServiceBroker", typeof(BrokerEngine));
						broker = (IServiceBroker)Activator.GetObject(typeof(IServiceBroker), "tcp://127.0.0.1:" + port + "/ServiceBroker");
					}
					return broker;
				}
			}
		}

		[Fact]
		public void MonitorReadsTheUnregisteredBrokersStatus()
		{
			IServiceBroker b = Broker;
			Assert.True(RemotingServices.IsTransparentProxy(b));
			Assert.Equal(-1, b.BrokerId);
			Assert.Equal(BrokerState.NormalIdle, b.BrokerState);
			Assert.Equal(BrokerEngine.DefaultThrottle, b.CheckinThrottle);
			Assert.Equal(Timeline.NullDate, b.LastCheckin);
			Assert.Equal(-1, b.SyncCounts[CTRLSyncItem.CustomerDownload]);
		}

		[Fact]
		public void ConnectNowWakesTheEngineOnItsNextExecute()
		{
			Broker.WakeOnNextExecute = true;
			Assert.True(engine.WakeOnNextExecute);
			Broker.WakeOnNextExecute = false;
			Assert.False(engine.WakeOnNextExecute);
		}

		[Fact]
		public void SleepAndWakeAreSavedInMachineConfig()
		{
			Broker.SetSleepMode(true);
			Assert.True(MachineConfig.CreateSettings().SleepMode);
			Broker.SetSleepMode(false);
			Assert.False(MachineConfig.CreateSettings().SleepMode);
		}

		[Fact]
		public void MonitorReceivesEventsAndStateChangesThroughItsCallback()
		{
			BrokerMontor monitor = new BrokerMontor();
			BrokerEventArgs received = null;
			int stateChanges = 0;
			ManualResetEvent got = new ManualResetEvent(false);
			monitor.EventNotification += delegate(object sender, BrokerEventArgs e) { if (e.Message == "hello monitor") { received = e; got.Set(); } };
			monitor.BrokerStateChange += delegate { Interlocked.Increment(ref stateChanges); };
			Broker.BrokerStateChange += new EventHandler(monitor.ProcessStateChangeEvent);
			Broker.EventNotification += new BrokerEventHandler(monitor.ProcessNotificationEvent);
			try
			{
				Broker.RaiseEventNotification(BrokerEventType.Information, "hello monitor");
				Assert.True(got.WaitOne(5000));
				Assert.Equal(BrokerEventType.Information, received.EventType);
				// The engine is raised on directly, and the count is checked without waiting, so
				// the test relies on the remoted call reaching the monitor before it returns.
				engine.OnBrokerStateChange(EventArgs.Empty);
				Assert.Equal(1, stateChanges);
			}
			finally
			{
				// The engine is shared by all tests, so the handlers are removed even when an
				// assertion fails, and later events then do not reach this monitor.
				Broker.BrokerStateChange -= new EventHandler(monitor.ProcessStateChangeEvent);
				Broker.EventNotification -= new BrokerEventHandler(monitor.ProcessNotificationEvent);
			}
		}

		[Fact]
		public void OrderImportSettingsOfferThePointOfSaleRegistersAndCashiers()
		{
			// ConfigUI fills its lists with these two mapper calls and saves a channel's choice
			// as the sales order mapper reads it (the form itself needs a display).
			TestStore.InstallRms();
			VSFFactory factory = (VSFFactory)BusinessRegistry.Factory;
			Register register = null;
			Cashier cashier = null;
			foreach (Register r in factory.CreateEntity<Register>().EntityMapper.GetAll("Number")) if ((int)r.Id == 1) register = r;
			foreach (Cashier c in factory.CreateEntity<Cashier>().EntityMapper.GetAll()) if ((int)c.Id == 1) cashier = c;
			Assert.Equal("1", cashier.ToString());
			MachineConfig.Current.PhoneRegisterId = (int)register.Id;
			MachineConfig.Current.PhoneCashierId = (int)cashier.Id;
			MachineConfig.Current.SaveSettings();
			MachineConfig saved = MachineConfig.CreateSettings();
			Assert.Equal(1, saved.RegisterId[(int)SalesChannel.Phone]);
			Assert.Equal(1, saved.CashierId[(int)SalesChannel.Phone]);
		}

		[Fact]
		public void UnknownEntitiesAnswerNoCountAndNoStatus()
		{
			Assert.Equal(-1, Broker.EntityCount("NoSuchEntity"));
			Assert.Null(Broker.SyncStatus("NoSuchEntity"));
		}
	}
}
