using System;
using System.Windows.Forms;
using System.IO;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Admin;
using System.Collections.Specialized;
using System.Reflection;

namespace GARLAVEX.RetailFramework.Admin
{
    /// <summary>
    /// Description of VSFAdmin.
    /// </summary>
    public class VSFAdmin : ModuleAdmin
	{
        public VSFAdmin()
        {}

        #region Properties

        public override string ModuleName
        {
            get { return "VSFPlatform"; }
        }

        public override VSFLayer ModuleLayer
        {
            get { return VSFLayer.Platform; }
        }
        
        #endregion

        #region Interface-Override Methods

        public override DialogResult ShowConfigUI()
        {
            DialogResult result = ShowWebServiceSelectionUI();
            return result;
        }

        /// <summary>
        /// Creates folders required by the platform.
        /// </summary>
        /// <param name="path">Fullpath to the folder to create</param>
        private void CreateDirectory(string path)
        {
            // Need to create additional data folders for Client module since the ServicePing is 
            // looking for it before it has been ran when executing a request.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public override void InstallModule(string updateFilemask, StringDictionary setupParms)
        {
            // We have to access machine config because it is just a singleton and configurator does not load it
            MachineConfig machineConfig = MachineConfig.Current;

            // Create client experience folders
            CreateDirectory(machineConfig.MachineConfigPath);
            CreateDirectory(machineConfig.ClientConfigPath);
            CreateDirectory(machineConfig.CommonConfigPath);
            CreateDirectory(machineConfig.CentralPath);

            // Install Files, create directories
            InstallModule(updateFilemask, Assembly.GetExecutingAssembly(), ModuleLocation.ApplicationPath, setupParms);

            DialogResult result = MessageBox.Show("Do you want to use the standard BeldaVex web service?\n\nChoose Yes unless otherwise instructed by BeldaVex Support.", "BeldaVex", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            
            if (result == DialogResult.No)
            {
                DialogResult configResult = ShowConfigUI();
                if (configResult != DialogResult.OK)
                    throw new Exception("Unable to complete setup.  A Web Service must be selected during setup.");
            }
        }

        public override void UpgradeModule(string currSetupFilepath, StringDictionary setupParms)
        {
            // We dont really need this. The admin base class takes care of it.. but it is a good example
            base.UpgradeModule(currSetupFilepath, setupParms);
        }

        public override void UnInstallModule()
        {
            // We dont really need this. The admin base class takes care of it.. but it is a good example
            base.UnInstallModule();
        }

        #endregion
        
        #region Module specifc methods

        /// <summary>
        /// This method is just a wrapper around calling the forms we need.
        /// The AdminApp will also call this to display the web service settings form.
        /// This method can be used to call the standard forms for each type of ModuleAdmin
        /// </summary>
        /// <returns></returns>
        public static DialogResult ShowWebServiceSelectionUI()
        {
            using (Form dialog = new WebServiceSelection())
            {
                DialogResult result = dialog.ShowDialog();
                return result;
            }
        }

        #endregion
    }
}
