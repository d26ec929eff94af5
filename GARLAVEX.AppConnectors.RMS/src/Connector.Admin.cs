/*
 * Installs, upgrades and configures the RMS connector from the admin tool. InstallModule runs a
 * fixed sequence: database dialog, optional backup, base module install, connector libraries, then
 * InstallDatabase. UpgradeModule reruns InstallDatabase before the base upgrade. InstallDatabase
 * refuses to downgrade, picks a pre-upgrade procedure by SQL Server major version, and creates
 * tables, procedures and triggers. It then runs a post-upgrade procedure, seeds US states, and
 * only after all that records the new schema versions. All settings live in MachineConfig.Current,
 * which the context-menu handler restores when its dialog is cancelled.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Diagnostics;


using GARLAVEX.RetailFramework;

using GARLAVEX.RetailFramework.Admin;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

#endregion

namespace GARLAVEX.AppConnectors.RMS
{
	public class ConnectorAdmin : ModuleAdmin
	{
        #region Variables

        /// <summary>
        /// Assigned only by Create, so an instance built with the public constructor reports a null
        /// ModuleName.
        /// </summary>
        private string moduleName;

        #endregion

        #region Constructor

        public ConnectorAdmin()
		{
		}

        /// <summary>
        /// Factory used inside this assembly to get an admin object that carries its module name.
        /// </summary>
        internal static ConnectorAdmin Create(string moduleName)
        {
            ConnectorAdmin admin = new ConnectorAdmin();
            admin.moduleName = moduleName;
            return admin;
        }

        #endregion

        #region Properties

        public override string ModuleName
        {
            get { return moduleName; }
        }

        public override VSFLayer ModuleLayer
        {
            get { return VSFLayer.Connector; }
        }

        #endregion

        #region Abstract/Virtual Class Implementation
        #region ModuleAdmin

        public override MenuItem GetAdminContextMenu()
		{
			// One top-level entry with a single child, "Configure Database...", wired to
			// ConfigureDatabase_Click.
			MenuItem item = new MenuItem("RMS Connector");
			item.MenuItems.Add(new MenuItem("Configure Database...", new EventHandler(ConfigureDatabase_Click)));
			return item;
		}

		public override DialogResult ShowConfigUI(Form parent)
		{
			// Shows no form and always reports OK, whatever parent is passed.
			return DialogResult.OK;
		}

        public override void InstallModule(string updateFilemask, StringDictionary setupParms)
        {
            Logger.LogNotice(LogCategory.Install, "Installing Connector '{0}'", ModuleName);

			// extra layer of protection against installation when in Standalone config
			MachineConfig.Current.DatabaseConfig.UseRmsSecured = false; 
			// Defaults to backing up, so the backup still runs when the dialog branch is skipped.
			bool backupDatabase = true;
			if (!MachineConfig.Current.DatabaseConfig.UseRmsSecured)
			{
				using (DatabaseUI dbUI = new DatabaseUI(false))
				{
					// Cancelling the database dialog aborts the whole install with an exception,
					// before any backup or module files are touched.
					if (dbUI.ShowDialog() != DialogResult.OK)
						throw new Exception("Unable to complete setup.  Database configuration not completed.  Please try again later");
					// The dialog decides whether the backup below runs.
					backupDatabase = dbUI.BackupDatabase;
				}
			}

			if (backupDatabase)
			{
				// The backup is taken before base.InstallModule, so it holds the database as it
				// was before this install changed anything.
				string bakFilename = DBHelper.CreateBackupFileName();
				Logger.LogNotice(LogCategory.Install, "Backing up database for install to {0}", bakFilename);
				DBHelper.BackupDatabase(bakFilename);
			}
			Logger.LogNotice(LogCategory.Install, "Installing Module.");
			// Base install must precede InstallLibraries and InstallDatabase; InstallDatabase
			// reads its libraries from GlobalRegistry.AppConnector.
			base.InstallModule(updateFilemask, this.GetType().Assembly, ModuleLocation.Connector, setupParms);
            Logger.LogNotice(LogCategory.Install, "Module Installed");

            Logger.LogNotice(LogCategory.Install, "Installing connector libraries");
            new RMSAppConnector().InstallLibraries();

            Logger.LogNotice(LogCategory.Install, "Installing database");
            InstallDatabase();

            Logger.LogNotice(LogCategory.Install, "Connector installation complete.");
        }

        /// <summary>
        /// The schema is brought up to date first; an exception from InstallDatabase stops the base
        /// upgrade from running.
        /// </summary>
        public override void UpgradeModule(string currSetupFilepath, StringDictionary setupParms)
        {
            InstallDatabase();
            base.UpgradeModule(currSetupFilepath, setupParms);
        }

        #endregion

        #endregion

        #region Implementation

        /// <summary>
        /// Public so it can be called both by install and upgrade. Each failure in the sequence is
        /// logged and thrown, and the stored versions are saved only at the very end. A run that
        /// fails partway therefore leaves the old version numbers in place, and the next run
        /// repeats every step.
        /// </summary>
        public void InstallDatabase()
        {
            Logger.LogNotice(LogCategory.DB, "=============== Installing database {0} on server {1} ===============", MachineConfig.Current.DatabaseConfig.Database, MachineConfig.Current.DatabaseConfig.Server);

            // With no connector registered there are no libraries to apply, so this only warns and
            // returns without error.
            if (GlobalRegistry.AppConnector == null)
            {
                Logger.LogWarning(LogCategory.Install, "ModuleAdmin.InstallDatabase", "No application connector installed.");
            }
            else
            {
                ProcLibrary proc = GlobalRegistry.AppConnector.ProcLibrary;
                TableLibrary tables = GlobalRegistry.AppConnector.TableLibrary;
				TriggerLibrary triggers = GlobalRegistry.AppConnector.TriggerLibrary;

				// step 1 - check setup information against current installed version. If less than disable.
				VSFStatus vsfStatus = VSFStatus.GetCurrent();

				// Null stored versions mean nothing is recorded yet, so the check is skipped.
				// Otherwise the versions are compared as strings. If either stored version sorts
				// after the one the table library carries, the install stops rather than
				// downgrade.
				if(												// CHECK RMS VERSION
					(vsfStatus.CommonDBVersion != null && String.Compare(vsfStatus.CommonDBVersion, tables.CommonDBVersion) > 0)  ||
						(vsfStatus.ClientDBVersion != null && String.Compare(vsfStatus.ClientDBVersion, tables.ClientDBVersion) > 0) ) 
				{
					string message = "Current database is a newer version than requested by the installation.";
					Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
					throw new VSFApplicationException(message);
				}			// CHECK RMS VERSION

				// CHECK SQL SERVER VERSION
				object sqlServerVersion = null;
				// ProductVersion comes back as a dotted string such as "8.00.2039", which the
				// split below breaks into parts.
				using(DataAccess data = new DataAccess())
					sqlServerVersion = data.ExecuteScalar("select ServerProperty('ProductVersion')");
				if(sqlServerVersion == null)
				{
					string message = "Unable to determine SQL Server version.";
					Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
					throw new VSFApplicationException(message);
				}
				string[] sqlServerVersionValues = sqlServerVersion.ToString().Split('.');
				// At least a major and a minor part are required; a value with no dot yields one
				// element and is rejected.
				if(sqlServerVersionValues == null || sqlServerVersionValues.GetLength(0) < 2)		// MAJOR version and MINOR version
				{
					string message = string.Format("SQL Server version ({0}) is not in the correct format.", sqlServerVersion.ToString());
					Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
					throw new VSFApplicationException(message);
				}	// CHECK SQL SERVER VERSION

				Logger.LogNotice(LogCategory.Install, "Installing Database for the installed module on SQL Server ({2})...  Current CommmonDBVersion={0}, ClientDBVersion={1}",  vsfStatus.CommonDBVersion, vsfStatus.ClientDBVersion, sqlServerVersion.ToString());

				// +-----------------------------------+
				// | Run pre-upgrade script            |
				// +-----------------------------------+
				string preUpgradeSPName = null;
				// Major version 8 selects the variant named for SQL Server 2000. With "8.00.2039",
				// element 0 is "8", which converts to 8. Any other major number uses the default
				// procedure. Convert.ToInt32 throws if the first part is not numeric.
				if(Convert.ToInt32(sqlServerVersionValues[0]) == 8)
				{
					preUpgradeSPName = "garlavex_preUpgrade2000";
				}
				else
				{
					preUpgradeSPName = "garlavex_preUpgrade";
				}

				// try to find stored procedure
				DBStoredProc spName = proc.FindProcedure(preUpgradeSPName);
				// The pre-upgrade step is optional; when the library has no procedure of that name
				// it is skipped silently.
				if(spName != null)
				{
					Logger.LogNotice(LogCategory.DB, "Executing pre-upgrade script");
					// Runs with the Supress transaction scope and a 300-second command timeout,
					// separate from the table, procedure and trigger steps that follow.
					using(DataAccess da = new DataAccess(DbTransactionScope.Supress))
					{
						da.CommandTimeout = 300; // 5 minutes
						da.Execute(spName.Procedure);
					}
					Logger.LogNotice(LogCategory.DB, "pre-upgrade script complete");
				}
				// +-----------------------------------+
				// | Run pre-upgrade script            |
				// +-----------------------------------+


				// create tables
				if(tables.UpdateTables())
					Logger.LogNotice(LogCategory.Install, "Successfully Installed Database Tables.");
				else
				{
					string message = "Database table installation failed.";
					Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
					throw new Exception(message);
				}

				// create stored procedures
				Logger.LogNotice(LogCategory.Install, "Installing Database Stored Procedures...");

				// Procedures are created after the tables, so they are built against the updated
				// schema; triggers follow for the same reason.
				if(proc.CreateStoredProcedures())
				{
					Logger.LogNotice(LogCategory.Install, "Successfully Created Stored Procedures.");
				}
				else
				{
					string message = "Failed Create Stored Procedures!";
					Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
					throw new Exception(message);
				}

				// create Triggers
				Logger.LogNotice(LogCategory.Install, "Installing Database Triggers...");

				// Procedures and triggers both report success as a bool; false is turned into a
				// logged exception.
				if(triggers.CreateTriggers())
				{
					Logger.LogNotice(LogCategory.Install, "Successfully Created Triggers.");
				}
				else
				{
					string message = "Failed Create Triggers!";
					Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
					throw new Exception(message);
				}
	
				// +-----------------------------------+
				// | Run post-upgrade script           |
				// +-----------------------------------+
				spName = proc.FindProcedure("garlavex_postUpgrade");
				// Looked up by a single fixed name with no SQL Server version variant, and skipped
				// when absent.
				if(spName != null)
				{
					Logger.LogNotice(LogCategory.DB, "Executing post-upgrade script");
					using(DataAccess da = new DataAccess(DbTransactionScope.Supress))
					{
						da.CommandTimeout = 300; // 5 minutes
						da.Execute(spName.Procedure);
					}
					Logger.LogNotice(LogCategory.DB, "post-upgrade script complete");
				}
				// +-----------------------------------+
				// | Run post-upgrade script           |
				// +-----------------------------------+

				AddStatesToDatabase();
			
				// update common/client database versions
				vsfStatus.CommonDBVersion = tables.CommonDBVersion;
				// Both versions are taken from the table library and saved together. This is the
				// last database write, after every step above has succeeded.
				vsfStatus.ClientDBVersion = tables.ClientDBVersion;
				vsfStatus.Save();
            }

			Logger.LogNotice(LogCategory.DB, "=============== Database Installation Complete ===============");
        }

		/// <summary>
		/// Seeds the state lookup with US states by name and abbreviation. Each name is looked up
		/// first, and only names with no existing abbreviation are added, so repeated installs do
		/// not insert duplicates.
		/// </summary>
		private void AddStatesToDatabase()
		{
			StateList[] states = new StateList[] 
			{
				#region # states #
				new StateList("Alabama", "AL"),
				new StateList("Alaska", "AK"),
				new StateList("Arizona", "AZ"),
				new StateList("Arkansas", "AR"),
				new StateList("California", "CA"),
				new StateList("Colorado", "CO"),
				new StateList("Connecticut", "CT"),
				new StateList("Delaware", "DE"),
				new StateList("Florida", "FL"),
				new StateList("Georgia", "GA"),
				new StateList("Hawaii", "HI"),
				new StateList("Idaho", "ID"),
				new StateList("Illinois", "IL"),
				new StateList("Indiana", "IN"),
				new StateList("Iowa", "IA"),
				new StateList("Kansas", "KS"),
				new StateList("Kentucky", "KY"),
				new StateList("Lousiana", "LA"),
				new StateList("Maine", "ME"),
				new StateList("Maryland", "MD"),
				new StateList("Massachusetts", "MA"),
				new StateList("Michigan", "MI"),
				new StateList("Minnesota", "MN"),
				new StateList("Mississippi", "MS"),
				new StateList("Missouri", "MO"),
				new StateList("Montana", "MT"),
				new StateList("Nebraska", "NE"),
				new StateList("Nevada", "NV"),
				new StateList("New Hampshire", "NH"),
				new StateList("New Jersey", "NJ"),
				new StateList("New Mexico", "NM"),
				new StateList("New York", "NY"),
				new StateList("North Carolina", "NC"),
				new StateList("North Dakota", "ND"),
				new StateList("Ohio", "OH"),
				new StateList("Oklahoma", "OK"),
				new StateList("Oregon", "OR"),
				new StateList("Pennsylvania", "PA"),
				new StateList("Rhode Island", "RI"),
				new StateList("South Carolina", "SC"),
				new StateList("South Dakota", "SD"),
				new StateList("Tennessee", "TN"),
				new StateList("Texas", "TX"),
				new StateList("Utah", "UT"),
				new StateList("Vermont", "VT"),
				new StateList("Virginia", "VA"),
				new StateList("Washington", "WA"),
				new StateList("West Virginia", "WV"),
				new StateList("Wisconsin", "WI"),
				new StateList("Wyoming", "WY"),
				#endregion
			};

			// The customer entity's query object is cast to ICustomerQuery to reach the state
			// lookup and insert methods.
			ICustomerQuery query = (ICustomerQuery)BusinessRegistry.Factory.CreateEntity<Customer>().Query;

			foreach (StateList state in states)
			{
				string abbrv = query.QueryStateInfoAbbreviationFromName(state.Name);
				// A null result means no row exists for that name; an existing row, even with a
				// different abbreviation, is left unchanged.
				if (abbrv == null)
				{
					query.AddStateInfo(state.Name, state.Abbreviation);
				}
			}
		}

		/// <summary>
		/// Parameterless form passes a null parent to the overload above.
		/// </summary>
		public override DialogResult ShowConfigUI()
		{
			return ShowConfigUI(null);
		}

		private void ConfigureDatabase_Click(object sender, EventArgs args)
		{
			// A snapshot of the current connection settings is taken before the dialog, which may
			// change them.
			string server = MachineConfig.Current.DatabaseConfig.Server;
			string catalog = MachineConfig.Current.DatabaseConfig.Database;
			string username = MachineConfig.Current.DatabaseConfig.Username;
			string password = MachineConfig.Current.DatabaseConfig.Password;
			bool integratedSecurity = MachineConfig.Current.DatabaseConfig.IntegratedSecurity;
			using(UpgradeDB dbForm = new UpgradeDB(this))
			{
				// On any result other than OK, the server, catalog, credentials and security mode
				// are put back and saved. Edits made in the dialog are then discarded from
				// MachineConfig.
				if (dbForm.ShowDialog() != DialogResult.OK)
				{
					MachineConfig.Current.DatabaseConfig.Server = server;
					MachineConfig.Current.DatabaseConfig.Database = catalog;
					MachineConfig.Current.DatabaseConfig.Username = username;
					MachineConfig.Current.DatabaseConfig.Password = password;
					MachineConfig.Current.DatabaseConfig.IntegratedSecurity = integratedSecurity;
					MachineConfig.Current.SaveSettings();
				}
			}
		}

        #endregion

        #region Nested Structures

        /// <summary>
        /// Immutable name and abbreviation pair used only to build the seed list in
        /// AddStatesToDatabase.
        /// </summary>
        [DebuggerDisplay("{_name} ({_abbreviation})")]
        private struct StateList
		{
			private string _name;
			private string _abbreviation;

			public StateList(string name, string abbreviation)
			{
				_name = name;
				_abbreviation = abbreviation;
			}

			public string Name { [DebuggerStepThrough] get { return _name; } }
			public string Abbreviation { [DebuggerStepThrough] get { return _abbreviation; } }

		}

        #endregion
    }
}
