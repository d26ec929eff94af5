/*
 * Exercises the framework's module admin and database settings. Manifest tests work on a new
 * SolutionManifest and reload the file with SolutionManifest.Load to see what was written;
 * WithManifest then saves the shared GlobalRegistry manifest so later tests find it unchanged on
 * disk. SampleAdmin installs from this test assembly to check UpgradeModule, UnInstallModule and
 * InstallConfigFile. DatabaseConfig tests write to and reopen from their own registry key through
 * Save, checking password storage, integrated security and a secured config file that overrides
 * the registry.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Admin;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The platform admin (the framework's Admin, ModuleAdmin, SolutionManifest, DatabaseConfig). SolutionManifest
	/// saves to Machine\Config under TestStore.Folder; DatabaseConfig tests use a registry root of
	/// their own so the suite's store settings stay as TestStore wrote them.
	/// </summary>
	public class PlatformAdminTests
	{
		/// <summary>
		/// Created under Registry.LocalMachine by Save before each write.
		/// </summary>
		private const string DbRoot = "SOFTWARE\\BeldaVexPlatformTest";

		/// <summary>A module admin living in this assembly, as a connector's admin lives in its own.</summary>
		private class SampleAdmin : ModuleAdmin
		{
			public override string ModuleName { get { return "SampleModule"; } }
			public override VSFLayer ModuleLayer { get { return VSFLayer.Customization; } }
			public override void InstallModule(string updateFilemask, StringDictionary setupParms)
			{
				// Passes this assembly, so the manifest records the test DLL as the admin
				// assembly.
				InstallModule(updateFilemask, GetType().Assembly, ModuleLocation.ApplicationPath, setupParms);
			}
		}

		/// <summary>Runs body on a fresh manifest, then puts the suite's shared manifest back on disk.</summary>
		private static void WithManifest(Action<SolutionManifest> body)
		{
			Assert.NotNull(TestStore.Folder);
			// Taken before body so the finally can write the shared manifest back over whatever
			// the fresh one saved.
			SolutionManifest shared = GlobalRegistry.SolutionManifest;
			try { body(new SolutionManifest()); }
			finally { shared.Save(); }
		}

		[Fact]
		public void VSFAdmin_records_the_platform_module_in_the_manifest_file()
		{
			WithManifest(manifest =>
			{
				// AddModule writes the file itself: the Load below reads the record back with no
				// explicit Save.
				manifest.AddModule("VSFPlatform", VSFLayer.Platform, ModuleLocation.ApplicationPath, typeof(VSFAdmin).Assembly, "VSFPlatform_update*", null);

				ModuleConfiguration module = SolutionManifest.Load().GetModuleConfig("VSFPlatform", VSFLayer.Platform);
				// The admin assembly is recorded by file name only.
				Assert.Equal("GARLAVEX.RetailFramework.dll", module.AdminAssemblyName);
				Assert.Equal(ModuleLocation.ApplicationPath, module.AdminLocation);
				Assert.Equal("VSFPlatform_update*", module.LastSetupRun);
				// The assembly loaded for the record is the same instance already loaded in this
				// domain.
				Assert.Same(typeof(VSFAdmin).Assembly, SolutionManifest.LoadModuleAssembly(module));
				Assert.IsType<VSFAdmin>(SolutionManifest.GetModuleAdminFromAssembly(module.AdminAssemblyPath));
			});
		}

		[Fact]
		public void A_new_connector_replaces_the_previous_one_and_a_module_replaces_its_own_record()
		{
			WithManifest(manifest =>
			{
				manifest.AddModule("HQ", VSFLayer.Connector, ModuleLocation.Connector, typeof(VSFAdmin).Assembly, null, null);
				// A second connector replaces the first; the reloaded manifest holds only this
				// one.
				manifest.AddModule("RMS", VSFLayer.Connector, ModuleLocation.Client, typeof(PlatformAdminTests).Assembly, null, null);
				manifest.AddModule("VSFPlatform", VSFLayer.Platform, ModuleLocation.ApplicationPath, typeof(VSFAdmin).Assembly, "mask*", null);
				// Adding the same module again replaces its record, and the setup path's file name
				// becomes LastSetupRun.
				manifest.AddModule("VSFPlatform", VSFLayer.Platform, ModuleLocation.ApplicationPath, typeof(VSFAdmin).Assembly, "mask*", "/updates/mask_2.cst");

				SolutionManifest loaded = SolutionManifest.Load();
				ModuleConfiguration connector = Assert.Single(loaded.ConnectorModules);
				Assert.Equal("RMS", connector.Name);
				Assert.Equal("GARLAVEX.Tests.dll", connector.AdminAssemblyName);
				Assert.Null(loaded.GetModuleConfig("HQ", VSFLayer.Connector));
				Assert.Equal("mask_2.cst", Assert.Single(loaded.VSFPlatformModules).LastSetupRun);
			});
		}

		[Fact]
		public void RemoveModule_drops_the_record_from_the_file()
		{
			WithManifest(manifest =>
			{
				// Added under the Services layer but removed by asking for the Platform layer; the
				// reloaded platform list is empty afterwards.
				manifest.AddModule("VSFPlatform", VSFLayer.Services, ModuleLocation.ApplicationPath, typeof(VSFAdmin).Assembly, null, null);
				manifest.RemoveModule("VSFPlatform", VSFLayer.Platform);

				Assert.Empty(SolutionManifest.Load().VSFPlatformModules);
			});
		}

		[Fact]
		public void UpgradeModule_records_an_unrecorded_module_with_its_admins_assembly_and_keeps_its_location()
		{
			Assert.NotNull(TestStore.Folder);
			SampleAdmin admin = new SampleAdmin();
			try
			{
				// No record exists yet, so the upgrade creates one from SampleAdmin's assembly and
				// keeps only the setup path's file name.
				admin.UpgradeModule("/updates/sample_3.cst", null);
				ModuleConfiguration module = GlobalRegistry.SolutionManifest.GetModuleConfig("SampleModule", VSFLayer.Customization);
				Assert.Equal("GARLAVEX.Tests.dll", module.AdminAssemblyName);
				Assert.Equal("sample_3.cst", module.LastSetupRun);

				// Changing the record's location before a second upgrade shows that upgrading
				// leaves an existing location as it is.
				module.AdminLocation = ModuleLocation.Local;
				admin.UpgradeModule(null, null);
				module = GlobalRegistry.SolutionManifest.GetModuleConfig("SampleModule", VSFLayer.Customization);
				Assert.Equal(ModuleLocation.Local, module.AdminLocation);
			}
			finally
			{
				// Runs even when an assert fails, so the record doesn't stay in the shared
				// manifest for later tests.
				admin.UnInstallModule();
			}
			// Uninstalling also removes the record from the saved file.
			Assert.Null(SolutionManifest.Load().GetModuleConfig("SampleModule", VSFLayer.Customization));
		}

		[Fact]
		public void InstallConfigFile_copies_client_files_into_the_client_config_folder()
		{
			string source = Path.Combine(TestStore.Folder, "config-src");
			Directory.CreateDirectory(source);
			File.WriteAllText(Path.Combine(source, "ClientSettings.xml"), "<settings/>");
			// The source is read-only so the checks below can show the copy comes out writable.
			File.SetAttributes(Path.Combine(source, "ClientSettings.xml"), FileAttributes.ReadOnly);

			// ConfigFileType.Client puts the copy under ClientConfigPath and not CommonConfigPath.
			new SampleAdmin().InstallConfigFile("ClientSettings.xml", source, ConfigFileType.Client, true);

			string copied = Path.Combine(MachineConfig.Current.ClientConfigPath, "ClientSettings.xml");
			Assert.Equal("<settings/>", File.ReadAllText(copied));
			Assert.Equal((FileAttributes)0, File.GetAttributes(copied) & FileAttributes.ReadOnly);
			Assert.False(File.Exists(Path.Combine(MachineConfig.Current.CommonConfigPath, "ClientSettings.xml")));
			// A blank file name is rejected with ArgumentException.
			Assert.Throws<ArgumentException>(() => new SampleAdmin().InstallConfigFile(" ", source, ConfigFileType.Common, true));
		}

		/// <summary>
		/// Writes the settings under DbRoot and returns a new DatabaseConfig opened from that key,
		/// so every property checked on the result came from the registry.
		/// </summary>
		private static DatabaseConfig Save(DatabaseConfig db)
		{
			// Makes sure the key exists before SaveDatabaseKeys writes beneath it.
			Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DbRoot);
			db.SaveDatabaseKeys(DbRoot);
			DatabaseConfig read = new DatabaseConfig();
			read.OpenDatabaseKeys(DbRoot);
			return read;
		}

		[Fact]
		public void DatabaseConfig_reads_back_what_it_saved_with_the_password_encrypted()
		{
			// The server uses the host,port form.
			DatabaseConfig db = new DatabaseConfig { Server = "127.0.0.1,14330", Database = "GarlavexStore", Username = "sa", Password = "Garlavex1!" };
			DatabaseConfig read = Save(db);

			Assert.Equal("127.0.0.1,14330", read.Server);
			Assert.Equal("GarlavexStore", read.Database);
			Assert.Equal("sa", read.Username);
			Assert.Equal("Garlavex1!", read.Password);
			Assert.False(read.IntegratedSecurity);
			// The raw registry value differs from the password as entered.
			Assert.NotEqual("Garlavex1!", Registry.GetStringKey(DbRoot, "Server\\Database", "Password", ""));
			Assert.Contains("Initial Catalog=GarlavexStore", read.ConnectionString);

			// A save (DatabaseUI's OK) makes the next connection string follow the new settings.
			read.Database = "OtherStore";
			read.SaveDatabaseKeys(DbRoot);
			Assert.Contains("Initial Catalog=OtherStore", read.ConnectionString);
		}

		[Fact]
		public void DatabaseConfig_integrated_security_skips_the_login_and_a_secured_file_overrides_the_registry()
		{
			// With integrated security the saved username is not read back.
			DatabaseConfig read = Save(new DatabaseConfig { Server = "SHOP01", Database = "Store", Username = "sa", Password = "x", IntegratedSecurity = true });
			Assert.True(read.IntegratedSecurity);
			Assert.Null(read.Username);

			// A secured file that can't be read leaves the registry values in charge.
			read = Save(new DatabaseConfig { Server = "SHOP02", Database = "Store", UseRmsSecured = true, RmsSecurePath = "/nonexistent/RMSSecuredConfig.xml" });
			// An unreadable secured file switches UseRmsSecured off on reading, and the registry
			// server stays.
			Assert.False(read.UseRmsSecured);
			Assert.Equal("SHOP02", read.Server);

			string file = Path.Combine(Path.GetTempPath(), "RMSSecuredConfig-" + Guid.NewGuid().ToString("N") + ".xml");
			// The file's server and instance names combine as server\instance.
			File.WriteAllText(file, "<configuration><production><database><serverName>SHOP03</serverName><instanceName>SQLEXPRESS</instanceName><databaseName>RmsStore</databaseName></database></production></configuration>");
			read = Save(new DatabaseConfig { Server = "SHOP02", Database = "Store", Username = "sa", Password = "x", UseRmsSecured = true, RmsSecurePath = file });
			Assert.Equal("SHOP03\\SQLEXPRESS", read.Server);
			Assert.Equal("RmsStore", read.Database);
			// The saved username and password don't stop integrated security when the secured file
			// is used.
			Assert.True(read.IntegratedSecurity);
			// The values taken from the file are written back to the registry.
			Assert.Equal("SHOP03\\SQLEXPRESS", Registry.GetStringKey(DbRoot, "Server\\Database", "Data Source", ""));
		}
	}
}
