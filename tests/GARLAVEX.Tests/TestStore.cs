using System;
using System.IO;
using GARLAVEX.AppConnectors.RMS;
using GARLAVEX.RetailFramework;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// Points the suite's settings at the stand-ins through the code's own save methods, once per
	/// test run: the Folder setting at a fresh folder, the store database at the SQL Server
	/// stand-in (bash stubs/start.sh) and MachineConfig's central server at the central stand-in.
	/// tests/run.sh gives the run a registry of its own (MONO_REGISTRY_PATH).
	/// </summary>
	public static class TestStore
	{
		public const string Root = "SOFTWARE\\BeldaVex";
		public const string Database = "GarlavexTest";
		public static readonly string Stubs = Environment.GetEnvironmentVariable("GARLAVEX_STUBS") ?? "/tmp/garlavex-stubs";
		public static readonly string CentralData = Path.Combine(Stubs, "central");
		private static readonly object sync = new object();
		private static string folder;
		private static bool installed;

		/// <summary>
		/// The store database with the RMS connector's libraries and tables, installed once per
		/// run through the connector's own install path (without its DatabaseUI).
		/// </summary>
		public static void InstallRms()
		{
			lock (sync)
			{
				if (Folder != null && !installed && GlobalRegistry.SolutionManifest.ConnectorModules.Count == 0)
				{
					RMSAppConnector.InstallLibraries();
					GlobalRegistry.SolutionManifest.AddModule("RMS_Connector", VSFLayer.Connector, ModuleLocation.Connector, typeof(RMSAppConnector).Assembly, null, null);
					new ConnectorAdmin().InstallDatabase();
				}
				installed = true;
			}
		}

		public static string Folder
		{
			get
			{
				lock (sync)
				{
					if (folder == null)
					{
						folder = Path.Combine(Path.GetTempPath(), "garlavex-test-" + Guid.NewGuid().ToString("N").Substring(0, 8));
						Directory.CreateDirectory(Path.Combine(Path.Combine(folder, "Machine"), "Config"));
						Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Root + "\\Settings");
						Registry.SetStringKey(Root, "Settings", "Folder", folder);
						Registry.SetStringKey(Root, "Settings", "ConnectorName", "RMS");
						DatabaseConfig db = new DatabaseConfig();
						db.Server = "127.0.0.1,14330";
						db.Database = Database;
						db.Username = "sa";
						db.Password = "Garlavex1!";
						db.SaveDatabaseKeys(Root);
						MachineConfig config = MachineConfig.Current;
						config.CentralServer = "127.0.0.1:8080";
						config.CentralProtocol = CentralProtocol.http;
						config.ProxyType = ProxyType.None;
						config.SaveSettings();
					}
					return folder;
				}
			}
		}
	}
}
