/*
 * Registers the RMS connector with the host during installutil runs, in the same shape as the HQ
 * installer. Install adds the module with the RMSAppConnector_update* pattern and then insists on
 * an OK from the configuration dialog, while Rollback and Uninstall remove the module again.
 * GetConnectorAdmin accepts only the connector name "RMS", so running this installer on a machine
 * configured for another connector fails the install.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;


namespace GARLAVEX.AppConnectors.RMS
{
    [RunInstaller(true)]
    public class ConnectorInstaller : Installer
    {
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

        public ConnectorInstaller()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            Logger.LogNotice(LogCategory.Install, "Installing RMS Connector");

            ConnectorAdmin ca = GetConnectorAdmin();
            // Mono's installutil calls Install without setting a Context.
            ca.InstallModule("RMSAppConnector_update*", Context != null ? Context.Parameters : null);

            // Any result other than OK, Cancel included, is logged and thrown; the exception
            // aborts the install and the framework then calls Rollback.
            if (ca.ShowConfigUI(null) != System.Windows.Forms.DialogResult.OK)
            {
                string msg = "Unable to complete installation.  Cancel was entered when configuring the RMS Connector";
                Logger.LogWarning(LogCategory.Install, "ConnectorInstaller.Install", msg);
                throw new Exception(msg);
            }

            Logger.LogNotice(LogCategory.Install, "RMS Connector Installed");
        }

        public override void Rollback(IDictionary mySavedState)
        {
            // The base rollback runs before the module removal, and the catch below keeps a wrong
            // connector name or a removal error from interrupting it.
            base.Rollback(mySavedState);

            // Uninstall the database schema
            try
            {
                ConnectorAdmin admin = GetConnectorAdmin();
                admin.UnInstallModule();
            }
            catch
            {
                // Not interested in errors
            }
        }

        public override void Uninstall(IDictionary mySavedState)
        {
            base.Uninstall(mySavedState);

            // Uninstall the database schema
            try
            {
                ConnectorAdmin admin = GetConnectorAdmin();
                admin.UnInstallModule();
            }
            catch
            {
                // Not interested in errors
            }
        }

        /// <summary>
        /// Returns a new admin for "RMS_Connector" only when the configured name is exactly "RMS";
        /// any other name, null included, throws.
        /// </summary>
        private ConnectorAdmin GetConnectorAdmin()
        {
            ConnectorAdmin ca = null;

            string connector = MachineConfig.Current.ConnectorName;
            switch (connector)
            {
                case "RMS":
                    ca = ConnectorAdmin.Create("RMS_Connector");
                    break;
                default:
                    throw new Exception("Setup did not specify a valid Microsoft POS aplication connector name.");
            }

            return ca;
        }
    }
}
