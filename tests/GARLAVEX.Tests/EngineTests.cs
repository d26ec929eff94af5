/*
 * Builds a broker engine over the test store with the shipped profile and checks what forced
 * passes achieve: registration with central, customer download into the point-of-sale tables,
 * product upload, off-hours detection and obedience to queued control requests. NewEngine,
 * EngineWithShippedProfile and RunUntil are internal so the other engine tests and the HQ domain
 * can reuse them. The tests reach central only through files: they drop XML into its outbox or a
 * request file named by the broker ID, and they read what it wrote under entities or what reached
 * the FTP folder.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Synchronization;
using GARLAVEX.StoreConnector;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The broker engine's passes against the stand-ins (bash stubs/start.sh): the store database
	/// with the RMS connector installed, the central stand-in and the FTP server.
	/// </summary>
	public class EngineTests
	{
		private static BrokerEngine engine;

		private static BrokerEngine Engine
		{
			get { return engine ?? (engine = NewEngine()); }
		}

		/// <summary>An engine over the suite's store, with the shipped BrokerProfile.xml.</summary>
		internal static BrokerEngine NewEngine()
		{
			TestStore.InstallRms();
			return EngineWithShippedProfile();
		}

		/// <summary>An engine over the current store, with the shipped BrokerProfile.xml in its config folder.</summary>
		internal static BrokerEngine EngineWithShippedProfile()
		{
			// The profile is copied from the Config folder beside the test binaries only when
			// missing, so a profile already in the machine config folder is kept as it is.
			string profile = Path.Combine(MachineConfig.Current.MachineConfigPath, BrokerProfile.BrokerFile);
			if (!File.Exists(profile))
			{
				File.Copy(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config"), BrokerProfile.BrokerFile), profile);
			}
			// The engine is not initialized here; the HQ domain calls Initialize itself, while
			// these tests go straight to Execute.
			return new BrokerEngine();
		}

		/// <summary>Runs forced passes until the condition holds, at most the given number.</summary>
		internal static bool RunUntil(BrokerEngine engine, Func<bool> done, int passes = 12)
		{
			// Each pass is forced by setting WakeOnNextExecute before Execute, and done is checked
			// only after the pass, so at least one pass always runs; with the default of 12 and a
			// condition never met, it returns false after twelve Execute calls.
			for (int i = 0; i < passes; i++)
			{
				engine.WakeOnNextExecute = true;
				engine.Execute();
				if (done())
				{
					return true;
				}
			}
			return false;
		}

		private static bool RunUntil(Func<bool> done)
		{
			return RunUntil(Engine, done);
		}

		private static object Scalar(string sql, string value)
		{
			using (DataAccess da = new DataAccess())
			{
				// A single string is bound to @p as NVarChar, and Complete keeps any write.
				object result = da.ExecuteScalar(sql, DataAccess.CreateParameter("@p", SqlDbType.NVarChar, value));
				da.Complete();
				return result;
			}
		}

		private static void Request(string name)
		{
			string folder = Path.Combine(TestStore.CentralData, "requests");
			Directory.CreateDirectory(folder);
			// The file is named by the broker ID from VSFStatus and overwritten, so only this
			// request is queued.
			File.WriteAllText(Path.Combine(folder, VSFStatus.GetCurrent().BrokerId.ToString()), name);
		}

		[Fact]
		public void OnePassRegistersWithCentralAndStoresTheBrokerId()
		{
			// One forced pass must register the broker: VSFStatus stores a positive ID equal to
			// the engine's and a non-empty broker key.
			Engine.WakeOnNextExecute = true;
			Engine.Execute();
			VSFStatus status = VSFStatus.GetCurrent();
			Assert.True(status.BrokerId > 0);
			Assert.Equal(status.BrokerId, Engine.BrokerId);
			Assert.False(String.IsNullOrEmpty(status.BrokerKey));
		}

		[Fact]
		public void CustomerFileAtCentralEndsInThePointOfSaleCustomerTable()
		{
			// The tick digits from the eleventh on make the last name unique to this run, so the
			// counts below find only these customers.
			string last = "Lovelace" + DateTime.Now.Ticks.ToString().Substring(10);
			Customer customer = BusinessRegistry.Factory.CreateEntity<Customer>();
			customer.FirstName = new BusinessString("Ada");
			customer.LastName = new BusinessString(last);
			// The central ID is 70000 plus the current millisecond (0 to 999); first adds 1000 to
			// it, so the two never collide.
			customer.GarlavexId = new BusinessId(70000 + DateTime.Now.Millisecond);
			customer.GlobalId = new BusinessString("C." + last);
			// The year 2090 is what the final assertion looks for, and it must not become the
			// customers' CentralLastExport.
			customer.CentralSync = new BusinessDateTime(new DateTime(2090, 1, 1));
			// One before it carries its remote time but no central sync time.
			Customer first = BusinessRegistry.Factory.CreateEntity<Customer>();
			first.FirstName = new BusinessString("Charles");
			first.LastName = new BusinessString(last + "B");
			first.GarlavexId = new BusinessId(customer.GarlavexId.Value + 1000);
			first.GlobalId = new BusinessString("C." + last + "B");
			first.Updated = new BusinessDateTime(DateTime.Now);
			string outbox = Path.Combine(TestStore.CentralData, "outbox");
			Directory.CreateDirectory(outbox);
			string file = Path.Combine(outbox, "Customer.xml");
			// The document is written under a .tmp name and moved into place only once complete,
			// so the outbox never shows a partly written Customer.xml.
			using (StreamWriter writer = new StreamWriter(file + ".tmp"))
			{
				CustomerDTO dto = new CustomerDTO(DTOPurpose.Payload);
				dto.BeginSerialization(writer, TimeSpan.Zero, null);
				dto.SerializeObject(first);
				dto.SerializeObject(customer);
				dto.EndSerialization();
			}
			// and a record after them that cannot be read
			File.WriteAllText(file + ".tmp", File.ReadAllText(file + ".tmp").Replace("</Customers>", "<Customer><FName>Bad</FName><LoyaltyPoints>many</LoyaltyPoints></Customer></Customers>"));
			File.Move(file + ".tmp", file);

			// Exactly one Customer row must match the name: customer's; first's last name carries
			// an extra "B" and does not match.
			Assert.True(RunUntil(() => Convert.ToInt32(Scalar("select count(*) from Customer where LastName = @p", last)) == 1));
			// The join through garlavex_Customer.RMSId shows the central ID was stored against the
			// new point-of-sale row.
			Assert.Equal(customer.GarlavexId.Value, Convert.ToInt32(Scalar(
				"select g.GarlavexId from garlavex_Customer g join Customer c on c.ID = g.RMSId where c.LastName = @p", last)));
			// A download that broke off does not move the customers' central export time on to the time it read.
			Assert.NotEqual(2090, (Scalar("select CentralLastExport from garlavex_EntitySyncStatus where Name = @p", "Customer") as DateTime?)?.Year ?? 0);
		}

		[Fact]
		public void ProductSavedInTheStoreIsUploadedAndGetsItsCentralId()
		{
			Assert.NotNull(Engine);
			Product product = BusinessRegistry.Factory.CreateEntity<Product>();
			product.LookupCode = new BusinessString("ENG-" + DateTime.Now.Ticks.ToString().Substring(10));
			product.Description = new BusinessString("Teapot");
			product.Price = new Price();
			product.Price.Base = new BusinessMoney(12m);
			product.EntityMapper.Save(product);

			// Passes run until the reloaded product has a non-null GarlavexId; central then holds
			// the item as entities/ProductItem/<id>.xml.
			Assert.True(RunUntil(() => !BusinessId.NullId(BusinessRegistry.Factory.Load<Product>(product.Id).GarlavexId)));
			int centralId = BusinessRegistry.Factory.Load<Product>(product.Id).GarlavexId.Value;
			Assert.True(File.Exists(Path.Combine(Path.Combine(Path.Combine(TestStore.CentralData, "entities"), "ProductItem"), centralId + ".xml")));
		}

		[Fact]
		public void OffHoursFromAnEveningStartRunPastMidnight()
		{
			Assert.NotNull(Engine);
			// A separate engine is used, so the state change below leaves the shared engine
			// untouched.
			BrokerEngine fresh = EngineWithShippedProfile();
			BrokerProfile profile = BrokerProfile.Current;
			int hour = DateTime.Now.Hour;
			try
			{
				// from this hour to the hour before it, through midnight
				profile.SyncMode = SyncMode.OffHours;
				// The window runs from this hour to the hour before, mod 24: at 22:00 it is 22 to
				// (22 + 23) % 24 = 21, so it wraps through midnight and the current time falls
				// inside.
				profile.OffHoursStart = DateTime.Today.AddHours(hour);
				profile.OffHoursEnd = DateTime.Today.AddHours((hour + 23) % 24);
				// CheckAndSetSyncMode is private, so it is invoked through reflection with the
				// argument false.
				typeof(BrokerEngine).GetMethod("CheckAndSetSyncMode", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(fresh, new object[] { false });
				Assert.Equal(BrokerState.OffHours, fresh.BrokerState);
			}
			finally
			{
				// The shared profile is set back to all hours in finally, so later tests can sync
				// at any time.
				profile.SyncMode = SyncMode.AllHours;
				profile.OffHoursStart = profile.OffHoursEnd = DateTime.MinValue;
			}
		}

		[Fact]
		public void QueuedControlRequestsAreObeyed()
		{
			// Requests are addressed by broker ID, so the engine must have one first.
			Assert.True(RunUntil(() => Engine.BrokerId > 0));
			Request("SleepMode");
			Assert.True(RunUntil(() => MachineConfig.Current.SleepMode));
			Request("WakeMode");
			Assert.True(RunUntil(() => !MachineConfig.Current.SleepMode));

			// ImportDB: the store database is backed up and the backup uploaded to central's FTP.
			Request("ImportDB");
			// Central receives the backup as DbBackup_<SiteId>.bck, found in any folder under the
			// FTP root.
			string backup = string.Format("DbBackup_{0}.bck", GlobalRegistry.SiteId);
			Assert.True(RunUntil(() => Directory.GetFiles(Path.Combine(TestStore.Stubs, "ftp"), backup, SearchOption.AllDirectories).Length > 0));
		}
	}
}
