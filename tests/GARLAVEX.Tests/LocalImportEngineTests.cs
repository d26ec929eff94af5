using System;
using System.Data;
using System.IO;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.StoreConnector;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The engine's on-site pass with ImportData and ExportData set: the shipped definitions in
	/// Machine/Config import a dropped customer CSV and order CSV through the helpers (customer helper: address,
	/// order helper: amounts, Director helper: save) into the RMS point-of-sale tables, and the export writes its file.
	/// </summary>
	public class LocalImportEngineTests
	{
		private static DataRow Row(string sql, string value)
		{
			using (DataAccess da = new DataAccess())
			{
				DataTable table = new DataTable();
				using (IDataReader reader = da.ExecuteReader(sql, DataAccess.CreateParameter("@p", SqlDbType.NVarChar, value)))
					table.Load(reader);
				da.Complete();
				return table.Rows.Count == 1 ? table.Rows[0] : null;
			}
		}

		[Fact]
		public void EnginePassImportsDroppedCustomerAndOrderFilesAndWritesTheExportFile()
		{
			BrokerEngine engine = EngineTests.NewEngine();
			MachineConfig config = MachineConfig.Current;
			string dir = config.MachineConfigPath, shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
			foreach (string f in new[] { "ImportData.xml", "ExportData.xml" })
				if (!File.Exists(Path.Combine(dir, f)))
					File.Copy(Path.Combine(shipped, f), Path.Combine(dir, f));
			// Order Import Settings: the seeded register and cashier take the orders
			config.PosRegisterId = config.WebStoreRegisterId = 1;
			config.PosCashierId = config.WebStoreCashierId = 1;
			config.PosDepleteInventory = config.WebStoreDepleteInventory = false;
			config.SaveSettings();
			// a running engine: registered with central, which the Director import helper exports each entity to
			EngineTests.RunUntil(engine, () => engine.BrokerId > 0, 6);
			MachineConfig.Current.ImportData = MachineConfig.Current.ExportData = true;
			string account = "IMP" + DateTime.Now.Ticks.ToString().Substring(9), number = int.Parse(account.Substring(3)).ToString();
			File.WriteAllText(Path.Combine(dir, "customers-" + account + ".csv"),
				"Account,FirstName,LastName,Address1,Address2,City,State,Zip,Country\n" + account + ",Ann,\"O'Neil, Jr.\",12 St James Sq,Flat 2,Ogden,UT,84401,US\n");
			File.WriteAllText(Path.Combine(dir, "orders-" + account + ".csv"),
				"Account,OrderNumber,OrderDate,Price,FullPrice,Quantity,Tax\n" + account + "," + number + ",2024-03-05 14:30:00,8,10,3,1.2\n");

			DataRow order = null;
			try
			{
				EngineTests.RunUntil(engine, () => (order = Row("select o.Total, o.Tax, o.Comment, o.Time from [Order] o join Customer c on c.ID = o.CustomerID where c.AccountNumber = @p", account)) != null, 6);
			}
			finally
			{
				MachineConfig.Current.ImportData = MachineConfig.Current.ExportData = false;
				// Mono's registry reaches its file 3 s after a change, and each store domain reads the file.
				Microsoft.Win32.Registry.LocalMachine.OpenSubKey(TestStore.Root + "\\Settings", true).Flush();
			}

			DataRow customer = Row("select FirstName, LastName, Address, Address2, City, State, Zip, Country from Customer where AccountNumber = @p", account);
			Assert.Equal(new object[] { "Ann", "O'Neil, Jr.", "12 St James Sq", "Flat 2", "Ogden", "UT", "84401", "US" }, customer.ItemArray);
			Assert.NotNull(order);
			Assert.Equal(25.2m, Convert.ToDecimal(order["Total"]));                 // order helper: 8 * 3 + 1.2
			Assert.Equal("Import Reference " + number, order["Comment"]);           // order helper
			Assert.Equal(new DateTime(2024, 3, 5), Convert.ToDateTime(order["Time"])); // order helper: the day only
			Assert.Empty(Directory.GetFiles(dir, "*-" + account + ".csv"));
			Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, "Imported"), "*-" + account + "*").Length);
			Assert.Contains(account + ",Ann,", File.ReadAllText(Path.Combine(dir, "export-customers.csv")));
		}
	}
}
