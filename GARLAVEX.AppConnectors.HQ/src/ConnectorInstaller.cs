/*
 * Registers the HQ connector with the host during an installutil run. Install lays down the module
 * and then requires the operator to accept the configuration dialog, while Rollback and Uninstall
 * remove the module again. All three go through GetConnectorAdmin, which refuses to work unless
 * the machine configuration names the HQ connector. Install lets its exceptions escape, so a wrong
 * connector name or a cancelled dialog fails the install; the other two swallow errors from module
 * removal so they do not stop teardown.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Windows.Forms;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.AppConnectors.HQ
{
    /// <summary>
    /// RunInstaller(true) lets installutil find and run this class from the assembly.
    /// </summary>
    [RunInstaller(true)]
    public class ConnectorInstaller:Installer
    {
        private IContainer components;

        public ConnectorInstaller()
        {
            InitializeComponent();
        }

        #region Installer Overrides
        public override void Install(IDictionary stateSaver)
        {
            // The base class runs first; an exception thrown later in this method makes the
            // install framework call Rollback, which removes the module again.
            base.Install(stateSaver);

            Logger.LogNotice(LogCategory.Setup, "Installing HQ Connector");
            ConnectorAdmin ca = GetConnectorAdmin();

            // Install host level stuff for the connector (Mono's installutil sets no Context):
            ca.InstallModule("HQAppConnector_update*", Context != null ? Context.Parameters : null);

            // Show the config dialog...
            if (ca.ShowConfigUI(null) != DialogResult.OK)
            {
                string message = "Unable to complete installation.  Cancel was entered when configuring the HQ Connector";
                Logger.LogWarning(LogCategory.Setup, "ConnectorInstaller.Install", message);
                throw new Exception(message);
            }
            Logger.LogNotice(LogCategory.Setup, "HQ Connector Installed");
        }
        public override void Rollback(IDictionary mySavedState)
        {
            //Make sure the install rollback doesn't stop because of configuration issues...
            base.Rollback(mySavedState);

            try
            {
                ConnectorAdmin ca = GetConnectorAdmin();
                ca.UnInstallModule();
            }
            catch { }
        }
        public override void Uninstall(IDictionary mySavedState)
        {
            //Make sure the uninstall process doesn't stop because of configuration issues...
            base.Uninstall(mySavedState);

            try
            {
                ConnectorAdmin ca = GetConnectorAdmin();
                ca.UnInstallModule();
            }
            catch { }          
        }
        #endregion

        /// <summary>
        /// Only the connector name "HQ" is accepted; any other value, null included, throws, which
        /// aborts Install but is swallowed in Rollback and Uninstall.
        /// </summary>
        private ConnectorAdmin GetConnectorAdmin()
        {
            ConnectorAdmin ca = null;

            MachineConfig mConfig = MachineConfig.Current;
            switch (mConfig.ConnectorName)
            {
                case "HQ":
                    ca = ConnectorAdmin.Create("HQ_Connector");
                    break;
                default:
                    throw new Exception("Setup did not specify a valid Microsoft HQ aplication connector name.");
            }

            return ca;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
