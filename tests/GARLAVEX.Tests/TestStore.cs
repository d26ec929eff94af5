using System;
using System.IO;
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
		private static readonly object sync = new object();
		private static string folder;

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
