/*
 * Administers the HQ connector module for the retail framework's console and installer. It
 * supplies a context menu whose items open the database and replication store dialogs. It
 * implements install and upgrade by calling the ModuleAdmin base class and then bringing the SQL
 * database schema up to the versions carried by the application connector's table library.
 * InstallModule and UpgradeModule both end in InstallDatabase, which runs its steps in a fixed
 * order: version check, SQL Server version probe, pre-upgrade procedure, tables, procedures,
 * triggers, post-upgrade procedure. It records the new schema versions only after all of these
 * succeed. Connection settings are read from and written back to MachineConfig.Current.
 */
using System;
using System.Configuration.Install;
using System.Windows.Forms;
using System.Collections.Specialized;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Admin;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.AppConnectors.HQ
{
	public class ConnectorAdmin : GARLAVEX.RetailFramework.ModuleAdmin
	{
        /// <summary>
        /// Set only by Create; an instance built with the public constructor keeps null here, so
        /// ModuleName returns null for it.
        /// </summary>
        private string moduleName;

        public ConnectorAdmin()
        {
		}

        /// <summary>
        /// Create a ConnectorAdmin object based on a module name.
        /// </summary>
        /// <returns>ConnectorAdmin object.</returns>
        internal static ConnectorAdmin Create(string moduleName)
        {
            ConnectorAdmin admin = new ConnectorAdmin();
            admin.moduleName = moduleName;
            return admin;
        }

        ///<summary>Returns the control panel menu supported by the application.</summary> 
        public override MenuItem GetAdminContextMenu()
        {
            // A new menu tree is built on each call, and the two child items are bound to the
            // private click handlers further down.
            MenuItem newItem = new MenuItem("HQ Connector");
            newItem.MenuItems.Add(new MenuItem("Configure Database...", new EventHandler(this.ConfigureDatabase_Click)));
            newItem.MenuItems.Add(new MenuItem("Configure Replication Stores...", new EventHandler(this.ConfigureReplicationStore_Click)));
            return newItem;
        }
        
        ///<summary>Shows the replication store configuration dialog.</summary>
        ///<param name="parent"></param>
        ///<returns>DialogResult</returns>
        public override DialogResult ShowConfigUI( Form parent )
        {
            // The using block disposes the form once the modal dialog closes, and the dialog's
            // result is returned unchanged.
            using (ReplicationStoreForm settings = new ReplicationStoreForm())
            {
                return settings.ShowDialog(parent);
            }
        }

        public override string ModuleName
        {
            get { return moduleName; }
        }

        public override VSFLayer ModuleLayer
        {
            get { return VSFLayer.Connector; }
        }

        ///<summary>
        ///Installs the connector module, optionally backing up the database first,
        ///and then installs the database.
        ///</summary>
        ///<param name="updateFilemask"></param>
        ///<param name="setupParms"></param>
        public override void InstallModule(string updateFilemask, StringDictionary setupParms )
        {
            Logger.LogNotice(LogCategory.Install, "Installing Connector '{0}'", this.ModuleName);

            bool backup = true;
            using (DatabaseUI dbui = new DatabaseUI(false))
            {
                // Cancelling the database dialog throws before any backup or install step runs,
                // and that exception is what aborts the surrounding setup.
                if (dbui.ShowDialog() != DialogResult.OK)
                {
                    // bail out and stop .MSI.
                    throw new System.Exception("Unable to complete setup.  Database configuration not completed.  Please try again later");
                }
                // The initial true is always replaced here, because every path reaching this line
                // had an OK dialog, so the dialog's BackupDatabase value alone decides whether a
                // backup is taken.
                backup = dbui.BackupDatabase;
            }

            if (backup)
            {
                // The backup is taken before any module files or schema change, so it captures the
                // database as it was before this install.
                string backupFileName = DBHelper.CreateBackupFileName();
                Logger.LogNotice(LogCategory.Install, "Backing up database for install to {0}", backupFileName);
                DBHelper.BackupDatabase(backupFileName);
            }

            Logger.LogNotice(LogCategory.Install, "Installing Module.");
            // Module files go in first, then the connector libraries, and the database last;
            // InstallDatabase only logs a warning and returns if GlobalRegistry.AppConnector is
            // null at that point.
            base.InstallModule(updateFilemask, this.GetType().Assembly, ModuleLocation.Connector, setupParms);
            Logger.LogNotice(LogCategory.Install, "Module Installed");

            Logger.LogNotice(LogCategory.Install, "Installing connector libraries");
            new HQAppConnector().InstallLibraries();

            Logger.LogNotice(LogCategory.Install, "Installing database");
            this.InstallDatabase();
            Logger.LogNotice(LogCategory.Install, "Connector installation complete.");
        }

        ///<summary>
        ///Installs the database and then upgrades the module.
        ///</summary>
        ///<param name="currSetupFilepath"></param>
        ///<param name="setupParms"></param>
        public override void UpgradeModule(string currSetupFilepath, StringDictionary setupParms )
        {
            // The schema is updated before the base upgrade runs, so if InstallDatabase throws,
            // base.UpgradeModule is never reached.
            InstallDatabase();
            base.UpgradeModule(currSetupFilepath, setupParms);
        }

        ///<summary>
        ///Upgrades the database if the schema is newer in the MSI than what is on HQ
        ///</summary>
        public void InstallDatabase()
        {
            Logger.LogNotice(LogCategory.Application, "=============== Installing database {0} on server {1} ===============", MachineConfig.Current.DatabaseConfig.Database, MachineConfig.Current.DatabaseConfig.Server);

            // With no connector there are no table, procedure or trigger libraries to install
            // from, so this returns without error rather than failing the install.
            if (GlobalRegistry.AppConnector == null)
            {
                Logger.LogWarning(LogCategory.Install, "ModuleAdmin.InstallDatabase", "No application connector installed.");
                Logger.LogNotice(LogCategory.Application, "=============== Database Installation Complete ===============");
                return;
            }
            
            // Get the library objects that we'll use.
            ProcLibrary procs = GlobalRegistry.AppConnector.ProcLibrary;
            TableLibrary tables = GlobalRegistry.AppConnector.TableLibrary;
            TriggerLibrary triggers = GlobalRegistry.AppConnector.TriggerLibrary;
            
            // Get the database status object, and then check it.
            VSFStatus status = VSFStatus.GetCurrent();
            // Refuses downgrades: if either stored version is non-null and sorts after the version
            // shipped in the table library, the install stops. The versions are compared as
            // strings. For example, stored "3.1" against shipped "3.0" gives a positive result and
            // throws. A null stored version, as on a database never installed, skips that half of
            // the check.
            if (((status.CommonDBVersion != null) && (String.Compare(status.CommonDBVersion, tables.CommonDBVersion) > 0)) ||
                ((status.ClientDBVersion != null) && (String.Compare(status.ClientDBVersion, tables.ClientDBVersion) > 0)))
            {
                string message = "Current database is a newer version than requested by the installation.";
                Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
                throw new VSFApplicationException(message);
            }

            // Determine what version of SQL Server that we're running.
            object sqlVersion = null;
            using (DataAccess data = new DataAccess())
                sqlVersion = data.ExecuteScalar("select ServerProperty('ProductVersion')");
            if (sqlVersion == null)
            {
                string message = "Unable to determine SQL Server version.";
                Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
                throw new VSFApplicationException(message);
            }
            string[] versionParts = sqlVersion.ToString().Split( '.' );
            // At least a major and a minor part are required, so a value without a dot, such as
            // "10", yields one part and is rejected.
            if ((versionParts == null) || (versionParts.GetLength(0) < 2))
            {
                string message = string.Format("SQL Server version ({0}) is not in the correct format.", sqlVersion.ToString());
                Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
                throw new VSFApplicationException(message);
            }
            Logger.LogNotice(LogCategory.Install, "Installing Database for the installed module on SQL Server ({2})...  Current CommmonDBVersion={0}, ClientDBVersion={1}", status.CommonDBVersion, status.ClientDBVersion, sqlVersion);

            // Run any pre-upgrade steps
            string preUpgradeSP = null;
            // Only the major part picks the pre-upgrade procedure. "8.00.2039" gives 8 and selects
            // garlavex_preUpgrade2000, while "10.50.1600.1" gives 10 and selects
            // garlavex_preUpgrade. Convert.ToInt32 throws FormatException if the first part is not
            // numeric.
            if (Convert.ToInt32(versionParts[0]) == 8)
                preUpgradeSP = "garlavex_preUpgrade2000";
            else
                preUpgradeSP = "garlavex_preUpgrade";
                        
            // The pre-upgrade step is optional: if the procedure library has no entry under that
            // name, it is skipped without error.
            DBStoredProc proc = procs.FindProcedure(preUpgradeSP);
            if (proc != null)
            {
                Logger.LogNotice(LogCategory.Application, "Executing pre-upgrade script ({0})", preUpgradeSP);
                using (DataAccess data = new DataAccess(DbTransactionScope.Supress))
                {
                    // The pre-upgrade script runs on its own connection opened with the Supress
                    // transaction scope option, with the command timeout raised to 300.
                    data.CommandTimeout = 300;
                    data.Execute( proc.Procedure );
                }
                Logger.LogNotice(LogCategory.Application, "pre-upgrade script complete");
            }

            // Run the Create or Upgrade tables
            if (tables.UpdateTables())
                Logger.LogNotice(LogCategory.Install, "Successfully Installed Databases Tables.");
            else
            {
                // A false result from the table, procedure or trigger stage throws, so the later
                // stages and the version update never run after a failed stage.
                string message = "Database table installation failed.";
                Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
                throw new System.Exception(message);
            }

            // Run the create stored procedures
            Logger.LogNotice(LogCategory.Install, "Installing Database Stored Procedures...");
            if (procs.CreateStoredProcedures())
                Logger.LogNotice(LogCategory.Install, "Successfully Created Stored Procedures.");
            else
            {
                string message = "Failed Create Stored Procedures!";
                Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
                throw new System.Exception(message);
            }

            // Run the create triggers
            Logger.LogNotice(LogCategory.Install, "Installing Database Triggers...");
            if (triggers.CreateTriggers())
                Logger.LogNotice(LogCategory.Install, "Successfully Created Triggers.");
            else
            {
                string message = "Failed Create Triggers!";
                Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallDatabase", message);
                throw new System.Exception(message);
            }

            // Run any post-upgrade steps
            proc = procs.FindProcedure("garlavex_postUpgrade");
            // Like the pre-upgrade step, the post-upgrade procedure runs only if present, and only
            // after tables, procedures and triggers are all in place.
            if (proc != null)
            {
                Logger.LogNotice(LogCategory.Application, "Executing post-upgrade script");
                using (DataAccess data = new DataAccess(DbTransactionScope.Supress))
                {
                    data.CommandTimeout = 300;
                    data.Execute( proc.Procedure );
                }
                Logger.LogNotice(LogCategory.Application, "post-upgrade script complete");
            }
            
            // Finally, save our database status object.
            status.CommonDBVersion = tables.CommonDBVersion;
            status.ClientDBVersion = tables.ClientDBVersion;
            // The new versions are persisted only after every earlier step succeeded, so a failed
            // run leaves the old versions recorded and the downgrade check still passes on a
            // retry.
            status.Save();

            Logger.LogNotice(LogCategory.Application, "=============== Database Installation Complete ===============");
        }

        
        ///<summary>Shows the replication store configuration dialog.</summary>
        ///<returns>DialogResult</returns>
        public override DialogResult ShowConfigUI()
        {
            // Passes no owner window; this overload and the replication store menu handler both
            // show the same ReplicationStoreForm.
            return ShowConfigUI( null );
        }

        /// <summary>
        /// Handles the connector settings command by calling ShowConfigUI().
        /// </summary>
        /// <param name="args">Standard EventArgs</param>
        private void ConnectorSettings_Click( object sender, EventArgs args )
        {
            ShowConfigUI();
        }
        
        /// <summary>
        /// This method shows the database settings dialog box and restores the previous
        /// settings if the user cancels.
        /// </summary>
        /// <param name="sender">console form</param>
        /// <param name="args">Standard EventArgs</param>
        private void ConfigureDatabase_Click(object sender, EventArgs args)
        {
            // Saved the current settings in case the user decides to cancel.

            string dbServer = MachineConfig.Current.DatabaseConfig.Server;
            // The five connection values are captured before the dialog opens, because UpgradeDB
            // receives this admin object and the values in MachineConfig.Current may change while
            // it is shown.
            string database = MachineConfig.Current.DatabaseConfig.Database;
            string username = MachineConfig.Current.DatabaseConfig.Username;
            string password = MachineConfig.Current.DatabaseConfig.Password;
            bool integratedSecurity = MachineConfig.Current.DatabaseConfig.IntegratedSecurity;

            using (UpgradeDB frmBaseSettings = new UpgradeDB(this))
            {
                // On any result other than OK, the captured values are written back and saved; on
                // OK nothing is saved here, so whatever values the dialog left stand.
                if (frmBaseSettings.ShowDialog() != DialogResult.OK)
                {
                    // reset base settings
                    MachineConfig.Current.DatabaseConfig.Server = dbServer;
                    MachineConfig.Current.DatabaseConfig.Database = database;
                    MachineConfig.Current.DatabaseConfig.Username = username;
                    MachineConfig.Current.DatabaseConfig.Password = password;
                    MachineConfig.Current.DatabaseConfig.IntegratedSecurity = integratedSecurity;
                    MachineConfig.Current.SaveSettings();
                }
            }
        }

        /// <summary>
        /// This method shows the replication store configuration dialog.
        /// </summary>
        /// <param name="sender">console form</param>
        /// <param name="args">Standard EventArgs</param>
        private void ConfigureReplicationStore_Click(object sender, EventArgs args)
        {
            // The menu sender and arguments are ignored, and no owner window is passed to the
            // dialog.
            ShowConfigUI( null );
        }
	}
}
