using System;
using System.Data;
using System.IO;
using System.Reflection;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using Xunit;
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
					new RMSAppConnector().InstallLibraries();
					GlobalRegistry.SolutionManifest.AddModule("RMS_Connector", VSFLayer.Connector, ModuleLocation.Connector, typeof(RMSAppConnector).Assembly, null, null);
					new ConnectorAdmin().InstallDatabase();
				}
				installed = true;
			}
		}

		/// <summary>Central is the stand-in on this machine, reached without a proxy.</summary>
		public static void PointAtCentralStandIn(MachineConfig config)
		{
			config.CentralServer = "127.0.0.1:8080";
			config.CentralProtocol = CentralProtocol.http;
			config.ProxyType = ProxyType.None;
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
						PointAtCentralStandIn(MachineConfig.Current);
						MachineConfig.Current.SaveSettings();
					}
					return folder;
				}
			}
		}
	}

	/// <summary>
	/// A connector's scenarios in an application domain of their own (the framework keeps the
	/// connector, its libraries and its mappers in statics): ConnectorName, a folder and a fresh
	/// store database of their own. Run returns the failure text or null.
	/// </summary>
	public abstract class ConnectorDomain : MarshalByRefObject
	{
		/// <summary>Creates the domain of T once and runs one of its scenarios there.</summary>
		public static void Run<T>(ref T domain, string scenario) where T : ConnectorDomain
		{
			if (domain == null)
			{
				AppDomain d = AppDomain.CreateDomain(typeof(T).Name, null, AppDomain.CurrentDomain.SetupInformation);
				domain = (T)d.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
			}
			string error = domain.Run(scenario);
			Assert.True(error == null, error);
		}

		protected ConnectorDomain(string connector)
		{
			string root = TestStore.Root;
			string folder = Path.Combine(Path.GetTempPath(), "garlavex-" + connector.ToLower() + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(Path.Combine(Path.Combine(folder, "Machine"), "Config"));
			Microsoft.Win32.Registry.LocalMachine.CreateSubKey(root + "\\Settings");
			string oldFolder = RetailFramework.Registry.GetStringKey(root, "Settings", "Folder", "");
			string oldConnector = RetailFramework.Registry.GetStringKey(root, "Settings", "ConnectorName", "");
			RetailFramework.Registry.SetStringKey(root, "Settings", "Folder", folder);
			RetailFramework.Registry.SetStringKey(root, "Settings", "ConnectorName", connector);
			try
			{
				// MachineConfig keeps both settings once read; the rest of the suite gets its own back.
				Assert.Equal(Path.Combine(Path.Combine(folder, "Connectors"), connector), MachineConfig.Current.ConnectorPath);
			}
			finally
			{
				RetailFramework.Registry.SetStringKey(root, "Settings", "Folder", oldFolder);
				RetailFramework.Registry.SetStringKey(root, "Settings", "ConnectorName", oldConnector);
			}
			DatabaseConfig db = MachineConfig.Current.DatabaseConfig;
			db.Server = "127.0.0.1,14330";
			db.Database = "Garlavex" + connector + Guid.NewGuid().ToString("N").Substring(0, 8);
			db.Username = "sa";
			db.Password = "Garlavex1!";
			db.IntegratedSecurity = false;
		}

		public string Run(string scenario)
		{
			try
			{
				GetType().GetMethod(scenario).Invoke(this, null);
				return null;
			}
			catch (TargetInvocationException e)
			{
				return e.InnerException.ToString();
			}
		}

		protected static object Scalar(string sql, params object[] values)
		{
			using (DataAccess da = new DataAccess())
			{
				System.Data.Common.DbParameter[] parms = new System.Data.Common.DbParameter[values.Length];
				for (int i = 0; i < values.Length; i++)
					parms[i] = DataAccess.CreateParameter("@p" + i, values[i] is string ? SqlDbType.NVarChar : (values[i] is DateTime ? SqlDbType.DateTime : SqlDbType.Int), values[i]);
				object value = da.ExecuteScalar(sql, parms);
				da.Complete();
				return value;
			}
		}

		protected static T Save<T>(T entity) where T : Entity
		{
			entity.EntityMapper.Save(entity);
			return entity;
		}

		protected static Customer NewCustomer(string first, string last)
		{
			Customer c = BusinessRegistry.Factory.CreateEntity<Customer>();
			c.FirstName = new BusinessString(first);
			c.LastName = new BusinessString(last);
			c.Phone = new Phone("555-0100");
			return Save(c);
		}
	}
}
