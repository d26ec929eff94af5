using System;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Reflection;

using GARLAVEX.RetailFramework;

namespace GARLAVEX.StoreConnector.Admin
{
    /// <summary>
    /// Handles framework admin functionality in the calling application.
    /// Responds to requests from the calling application.
    /// </summary>
    public class BrokerAdmin : ModuleAdmin
    {
        public const string BrokerModuleName = "Service Broker";
        public const string BrokerServiceName = "VSFServiceBroker";
        public const string UpdateManifestFilemask = BrokerServiceName + "_*";

        public override VSFLayer ModuleLayer
        {
            get
            {
                return VSFLayer.Services;
            }
        }

        public override string ModuleName
        {
            get
            {
                return BrokerAdmin.BrokerModuleName;
            }
        }

        /// <summary>
        /// Shows the modal config UI for the owning application.
        /// </summary>
        public override DialogResult ShowConfigUI(Form parent)
        {
            DialogResult dr;

            using (SiteKeyUI siteAdmin = new SiteKeyUI())
            {
                siteAdmin.InstallRunning = true;
                dr = siteAdmin.ShowDialog(parent);
            }

            // Current implementation suppresses the further windows if user presses
            // cancel on SiteKeyUI.
            if (dr == DialogResult.OK)
            {
                if (GlobalRegistry.AppConnector.IsOptionSupported( AppConnectorGuids.OrderImportOptionGuid))
                {
                    using (ConfigUI app = new ConfigUI())
                    {
                        dr = app.ShowDialog();
                    }
                }
            }

            return dr;
        }

        /// <summary>
        /// Defines the context menu for the administration application's
        /// system tray context menu.  If the module requires no 'New' commands
        /// then it can return null from this function.
        /// </summary>
        public override MenuItem GetAdminContextMenu()
        {
            MenuItem root = new MenuItem(BrokerAdmin.BrokerModuleName);

            MenuItem item = new MenuItem(
                "Service Broker Monitor...",
                new EventHandler(BrokerStatus_Click));
            root.MenuItems.Add(item);

            item = new MenuItem(
                "Change Director Site Key...",
                new EventHandler(SiteSerialNumber_Click));
            root.MenuItems.Add(item);

            item = new MenuItem(
                "Service Broker Tools...",
                new EventHandler(BrokerTools_Click));
            root.MenuItems.Add(item);

            if (GlobalRegistry.AppConnector.IsOptionSupported(AppConnectorGuids.OrderImportOptionGuid))
            {
                item = new MenuItem(
                    "Order Import Settings...",
                    new EventHandler(BrokerConfig_Click));
                root.MenuItems.Add(item);
            }

            item = new MenuItem(
                "Store Connector Readme...",
                new EventHandler(BrokerReadme_Click));
            root.MenuItems.Add(item);

            return root;
        }

        /// <summary>
        /// Installs the Service Broker module.  This implementation of the method
        /// installs the Service Broker module to the local machine and does not support
        /// changing to the remote machine option after installation.
        /// </summary>
        /// <param name="updateFilemask">
        /// Contains the update manifest filemask including wildcards for version numbers.
        /// For specific filemask value, see <see cref="BrokerAdmin.UpdateManifestFilemask"/>.
        /// </param>
        /// <param name="setupParms">
        /// Install parameters to be saved in local configuration even if the
        /// install is to a remote layered componet.
        /// </param>
        public override void InstallModule(string updateFilemask, StringDictionary setupParms) 
        {
            // Calling the base implementation does most of the work.
            base.InstallModule(updateFilemask, Assembly.GetExecutingAssembly(), ModuleLocation.Local, setupParms);
        }

        /// <summary>
        /// Installs this module.  This is the version that is available from 
        /// IVSFAdmin.  Parameters indicate the module component to be upgraded.
        /// </summary>
        /// <param name="currSetupFilepath">
        /// Path to the setup file that launched the setup application.
        /// </param>
        /// <param name="setupParms">
        /// Install parameters to be saved in local configuration (framework.config) even 
        /// if the install is to a remote layered componet and these parameters should
        /// also be used to update the local configuration.
        /// </param>
        public override void UpgradeModule(string currSetupFilepath, StringDictionary setupParms)
        {
            // Calling the base version does the essential bits.
            base.UpgradeModule(currSetupFilepath, setupParms);
        }

        public override void UnInstallModule() 
        {
            base.UnInstallModule();
        }
        //-----------------------------------------------------------------------------------
        public static void BrokerStatus_Click(object sender, EventArgs args)
        {
            using (BrokerStatus capp = new BrokerStatus())
            {
                capp.ShowDialog();
            }
        }

        //-----------------------------------------------------------------------------------
        public static void SiteSerialNumber_Click(object sender, EventArgs args)
        {
            using (SiteKeyUI cssn = new SiteKeyUI())
            {
                cssn.ShowDialog();
            }
        }

        //-----------------------------------------------------------------------------------
        public static void BrokerTools_Click(object sender, EventArgs args)
        {
            using (BrokerTools cfg = new BrokerTools())
            {
                cfg.ShowDialog();
            }
        }

        //-----------------------------------------------------------------------------------
        public static void BrokerConfig_Click(object sender, EventArgs args)
        {
            using (ConfigUI app = new ConfigUI())
            {
                app.ShowDialog();
            }
        }
        
        //-----------------------------------------------------------------------------------
        public static void BrokerReadme_Click(object sender, EventArgs args)
        {
            using (StoreConnectorReadMe rdMe = new StoreConnectorReadMe())
            {
                rdMe.ShowDialog();
            }
        }
    }
}
