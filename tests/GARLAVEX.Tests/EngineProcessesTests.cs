/*
 * Drives the broker engine's scheduled work through forced passes and checks the effects in the
 * store database, in the call logs central writes under TestStore.CentralData and in the FTP
 * folder. One engine per class is built lazily by EngineTests.NewEngine and shared by the tests.
 * Scalar, CentralLog and Unique are helpers for direct SQL, for reading central's per-method call
 * logs and for IDs that differ between runs. Each test seeds rows or files, then calls RunUntil,
 * which forces passes until the expected effect appears or the pass limit runs out.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.StoreConnector;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The broker engine's on-site and central processes and the rest of central's control
	/// requests, by forced passes against the stand-ins (bash stubs/start.sh), with the shipped
	/// BrokerProfile.xml (SalesOrderShipped, DiscountTrans, Registration, BackupProcess).
	/// </summary>
	public class EngineProcessesTests
	{
		/// <summary>
		/// Static, so whatever one test leaves in the engine is seen by the next test in this
		/// class.
		/// </summary>
		private static BrokerEngine engine;

		private static BrokerEngine Engine
		{
			// Built on first access; NewEngine also installs the RMS connector into the store.
			get { return engine ?? (engine = EngineTests.NewEngine()); }
		}

		private static bool RunUntil(Func<bool> done)
		{
			return EngineTests.RunUntil(Engine, done);
		}

		private static object Scalar(string sql, params object[] values)
		{
			using (DataAccess da = new DataAccess())
			{
				// Each value becomes a parameter named by its position, @p0, @p1 and so on, with
				// strings sent as NVarChar and anything else as Int. Example: Scalar(sql, 5, "x")
				// binds @p0 = 5 as Int and @p1 = "x" as NVarChar.
				object result = da.ExecuteScalar(sql, values.Select((v, i) => DataAccess.CreateParameter("@p" + i, v is string ? SqlDbType.NVarChar : SqlDbType.Int, v)).ToArray());
				// Complete is called so that inserts made through this helper are kept for the
				// engine's passes to read.
				da.Complete();
				return result;
			}
		}

		private static string CentralLog(string method)
		{
			// Central records each call of a method in calls/<method>.log; a missing log reads as
			// an empty string, so Contains can be used before the first call.
			string file = Path.Combine(Path.Combine(TestStore.CentralData, "calls"), method + ".log");
			return File.Exists(file) ? File.ReadAllText(file) : "";
		}

		private static int Unique()
		{
			// Ticks / 10000 is milliseconds; modulo 10,000,000 plus 80000 gives a value from 80000
			// to 10,079,999 that changes every millisecond and repeats only after about 2.8 hours.
			return 80000 + (int)(DateTime.Now.Ticks / 10000 % 10000000);
		}

		[Fact]
		public void NightlyCleanupDropsOnlyOperationsOlderThanItKeeps()
		{
			Assert.NotNull(Engine);
			// {0} is a day offset for LastUpdated, so -20 makes an operation twenty days old and
			// -10 one ten days old; select @@IDENTITY returns the new Id.
			string insert = "insert into garlavex_BrokerOperation (OpState, Created, LastUpdated) values (0, GETDATE(), DATEADD(day, {0}, GETDATE())); select @@IDENTITY";
			int old = Convert.ToInt32(Scalar(string.Format(insert, -20)));
			int recent = Convert.ToInt32(Scalar(string.Format(insert, -10)));
			// A store machine that writes dates day first.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
			// The culture is changed only around Execute and restored in finally, so later tests
			// run in the original culture.
			try
			{
				new OperationCleanupProcess().Execute();
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			// The twenty-day row must be gone and the ten-day row kept, so the cut-off has to fall
			// between the two ages.
			Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from garlavex_BrokerOperation where Id = @p0", old)));
			Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from garlavex_BrokerOperation where Id = @p0", recent)));
		}

		[Fact]
		public void BackupAtTheBackupHourWritesABackupAndPrunesOldOnes()
		{
			Assert.NotNull(Engine);
			string folder = MachineConfig.Current.BackupDatabasesPath;
			Directory.CreateDirectory(folder);
			// The three old backups are dated 10, 9 and 8 days back (i - 10 for i = 0, 1, 2); with
			// BackupCount 2 the asserts expect the oldest, old1, removed and the newest, old3,
			// kept.
			string[] old = new[] { "old1.bck", "old2.bck", "old3.bck" }.Select(n => Path.Combine(folder, n)).ToArray();
			for (int i = 0; i < old.Length; i++)
			{
				File.WriteAllText(old[i], "old");
				File.SetLastWriteTime(old[i], DateTime.Now.AddDays(i - 10));
			}
			string log = Path.Combine(MachineConfig.Current.LogPath, DBHelper.BackupLogName);
			if (File.Exists(log))
			{
				// An existing backup log is given yesterday's write time, so its time stamp is not
				// today's.
				File.SetLastWriteTime(log, DateTime.Now.AddDays(-1));
			}
			// The current hour is used so this pass falls in the backup hour; hour 0 is given as
			// 24, since 0 is the value finally writes back.
			MachineConfig.Current.BackupHour = DateTime.Now.Hour == 0 ? 24 : DateTime.Now.Hour;
			MachineConfig.Current.BackupCount = 2;
			try
			{
				string prefix = MachineConfig.Current.DatabaseConfig.Database + "_";
				// New backups are named after the database followed by an underscore and end in
				// .bck; the first one found ends RunUntil.
				Assert.True(RunUntil(() => Directory.GetFiles(folder, prefix + "*.bck").Length > 0));
				Assert.False(File.Exists(old[0]));
				Assert.True(File.Exists(old[2]));
			}
			finally
			{
				MachineConfig.Current.BackupHour = 0;
			}
		}

		[Fact]
		public void ShippedWorkOrderIsMarkedShippedAtCentral()
		{
			Assert.NotNull(Engine);
			// The new Register row's Id becomes the POS entry of MachineConfig.Current.RegisterId.
			int register = Convert.ToInt32(Scalar("insert into Register (CurrentBatchNumber) values (0); select @@IDENTITY"));
			MachineConfig.Current.RegisterId[(int)SalesChannel.POS] = register;
			// The package's central ID is the order's plus one, so both belong to this run only.
			int orderCentralId = Unique(), packageCentralId = orderCentralId + 1;
			// The tracking number is built from the order ID, so this run's call can be picked out
			// of ProcessOrder.log.
			string tracking = "1Z" + orderCentralId;

			SalesOrder order = BusinessRegistry.Factory.CreateEntity<SalesOrder>();
			order.PaymentStatus = PaymentStatus.OnOrder;
			order.GarlavexId = new BusinessId(orderCentralId);
			order.GlobalId = new BusinessString("SO." + orderCentralId);
			order.EntityMapper.Save(order);
			// The OrderHistory row ties the shipment to the saved order through OrderID.
			int history = Convert.ToInt32(Scalar("insert into OrderHistory (OrderID) values (@p0); select @@IDENTITY", (int)order.Id));
			Shipment shipment = BusinessRegistry.Factory.CreateEntity<Shipment>();
			shipment.OrderHistoryId = new BusinessId(history);
			shipment.TrackingNumber = new BusinessString(tracking);
			shipment.GarlavexId = new BusinessId(packageCentralId);
			// Delivered starts false, so the check below shows the engine set it.
			shipment.Delivered = false;
			shipment.EntityMapper.Save(shipment);

			// Once the tracking number reaches central, the call must also carry the order's
			// central ID, the local shipment must be delivered and the order shipped.
			Assert.True(RunUntil(() => CentralLog("ProcessOrder").Contains(">" + tracking + "</TrackingNum>")));
			Assert.Contains(">" + orderCentralId + "</OrderID>", CentralLog("ProcessOrder"));
			Assert.True(BusinessRegistry.Factory.LoadByGarlavexId<Shipment>(new BusinessId(packageCentralId)).Delivered);
			Assert.Equal(ShipStatus.Shipped, BusinessRegistry.Factory.Load<SalesOrder>(order.Id).ShipStatus);
		}

		[Fact]
		public void DiscountTransactionsReachCentralAndAreDeleted()
		{
			Assert.NotNull(Engine);
			int centralId = Unique();
			Customer customer = BusinessRegistry.Factory.CreateEntity<Customer>();
			customer.FirstName = new BusinessString("Emmy");
			customer.LastName = new BusinessString("Noether" + centralId);
			customer.GarlavexId = new BusinessId(centralId);
			customer.EntityMapper.Save(customer);
			// The customer was given a central ID first, and the check below looks for that ID in
			// central's DiscountTrans log.
			DiscountRuleTransaction.CreateLoyaltyAmountUpdateTrans(customer.Id, new BusinessId(0), 12.5m);

			Assert.True(RunUntil(() => CentralLog("DiscountTrans").Contains(">" + centralId + "</CustomerID>")));
			// After upload, no garlavex_DiscountRuleTrans row for the customer's local Id may
			// remain.
			Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from garlavex_DiscountRuleTrans where CustomerId = @p0", (int)customer.Id)));
		}

		/// <summary>Queues control requests at central and runs passes until a new log file reaches the FTP server.</summary>
		private static bool RequestUntilLogsUploaded(string requests)
		{
			// The marker is a new log file with a unique name; finding it on the FTP side shows
			// that logs were uploaded after the requests were queued.
			string marker = "Marker" + Unique() + ".log";
			File.WriteAllText(Path.Combine(MachineConfig.Current.LogPath, marker), requests);
			string folder = Path.Combine(TestStore.CentralData, "requests");
			Directory.CreateDirectory(folder);
			// Central's queue for this broker is a file named by the broker ID that holds the
			// request names; writing it replaces any earlier queue.
			File.WriteAllText(Path.Combine(folder, VSFStatus.GetCurrent().BrokerId.ToString()), requests);
			return RunUntil(() => Directory.GetFiles(Path.Combine(TestStore.Stubs, "ftp"), "*" + marker, SearchOption.AllDirectories).Length > 0);
		}

		[Fact]
		public void ClearSyncCountDebugLogSelfTestAndRegisterNowAreObeyed()
		{
			// Waits until the engine has a broker ID and has left Initializing, so the queue file
			// is named after a registered broker.
			Assert.True(RunUntil(() => Engine.BrokerId > 0 && Engine.BrokerState != BrokerState.Initializing));
			Scalar("insert into garlavex_EntitySyncStatus (Name) values (@p0)", "ClearMe");
			// Entries in Register.log are counted by splitting on '#'; a higher count afterwards
			// shows that RegisterNow registered again.
			int registrations = CentralLog("Register").Split('#').Length;

			Assert.True(RequestUntilLogsUploaded("ClearSyncCount ImportDebugLog RegisterNow"));
			Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from garlavex_EntitySyncStatus where Name = @p0", "ClearMe")));
			Assert.True(CentralLog("Register").Split('#').Length > registrations);
			Assert.True(RequestUntilLogsUploaded("RunSelfTest"));
			// The self test's output must turn up in an uploaded Log.* file.
			Assert.Contains(Directory.GetFiles(Path.Combine(TestStore.Stubs, "ftp"), "Log.*", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("BROKER SELF TEST"));
		}
	}
}
