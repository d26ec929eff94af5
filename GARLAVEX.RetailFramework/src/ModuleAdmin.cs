namespace GARLAVEX.RetailFramework
{
    using System;
    using System.Collections.Specialized;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Windows.Forms;

    using GARLAVEX.RetailFramework.DB;
    using GARLAVEX.RetailFramework.Logging;

    /// <summary>
    /// Install Base Class for Setup of a VSF Module from a "Dotnet Developer" console or Setup Project.
    /// Abstract required fields/methods include:
    ///  ModuleName (string): Unique Name for this specific VSF Module
    ///  ModuleLayer (VSFLayer): VSF Layer of this module (used for determining critical load order constraints,
    /// i.e. a Vertical cannot be loaded before all the platform layer modules)
    ///  InstallModule (method): Performs installation of the module, by staging specific activities in a CST
    /// file.  This data is then executed by SU.exe for module setup.  
    /// </summary>
    public abstract class ModuleAdmin
    {
        /// <summary>
        /// Derived classes and return their module name
        /// </summary>
        public abstract string ModuleName
        {
            get;
        }

        /// <summary>
        /// Derived classes return their module VSF Layer
        /// </summary>
        public abstract VSFLayer ModuleLayer
        {
            get;
        }

        /// <summary>
        /// Modules implement their setup and staging of setup to this method.
        /// </summary>
        /// <param name="updateFilemask">the .cst file which describes the setup tasks to be performed</param>
        /// <param name="setupParms">Any setup properties to be saved for future reference.</param>
        public abstract void InstallModule(string updateFilemask, StringDictionary setupParms );

        /// <summary>
        /// ctor()
        /// </summary>
        public ModuleAdmin()
        {
        }

        /// <summary>
        /// Return any configuration user interface.  Derived class can implement this if 
        /// there is a ui for the module to be configure.
        /// </summary>
        /// <returns>DialogResult</returns>
        public virtual DialogResult ShowConfigUI()
        {
            return DialogResult.OK;
        }

        /// <summary>
        /// Return any configuration user interface.  Derived class can implement this if 
        /// there is a ui for the module to be configured.  The Parent form is passed in and 
        /// the new dialog will be set as the owner
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public virtual DialogResult ShowConfigUI(Form parent)
        {
            return DialogResult.OK;
        }

        /// <summary>
        /// Return a Menu Item to be installed in the Administration Menu created by the Configuration UI (ConfigForm in RetailFramework)
        /// </summary>
        /// <returns></returns>
        public virtual MenuItem GetAdminContextMenu()
        {
            return null;
        }

        /// <summary>
        /// install Implementation that completes creation of ModuleConfig object before saving in solution manifest
        /// </summary>
        /// <param name="updateFilemask"></param>
        /// <param name="adminAssembly"></param>
        /// <param name="location"></param>
        /// <param name="setupParms"></param>
        protected virtual void InstallModule(string updateFilemask, Assembly adminAssembly, ModuleLocation location, StringDictionary setupParms)
        {   
            // saves information in the solution manifest
            GlobalRegistry.SolutionManifest.AddModule(ModuleName, ModuleLayer, location, adminAssembly, updateFilemask, null);
        }
        
        /// <summary>
        /// Removes Module from the SolutionManifest
        /// </summary>
        public virtual void UnInstallModule()
        {
            GlobalRegistry.SolutionManifest.RemoveModule(ModuleName, ModuleLayer);
        }

        /// <summary>
        /// Upgrades the module
        /// </summary>
        /// <param name="currSetupFilepath">Full path to the CST file that was executed</param>
        /// <param name="setupParms">Setup Parameters</param>
        public virtual void UpgradeModule(string currSetupFilepath, StringDictionary setupParms)
        {            
            string lastSetupPath = null;
            if (currSetupFilepath != null)
            {
                lastSetupPath = Path.GetFileName(currSetupFilepath);
            }

            // The record names the derived admin's assembly (a connector's, not this framework's).
            ModuleConfiguration moduleConfig = GlobalRegistry.SolutionManifest.GetModuleConfig(this.ModuleName, this.ModuleLayer);
            if (moduleConfig != null)
            {
                GlobalRegistry.SolutionManifest.AddModule(this.ModuleName, this.ModuleLayer, moduleConfig.AdminLocation, this.GetType().Assembly, moduleConfig.UpdateFilemask, lastSetupPath);
            }
            else
            {
                // Not recorded yet: record it where the admin assembly lies.
                GlobalRegistry.SolutionManifest.AddModule(this.ModuleName, this.ModuleLayer, ModuleLocation.ApplicationPath, this.GetType().Assembly, null, lastSetupPath);
            }
        }

        /// <summary>
        /// Is the database upgrade needed
        /// </summary>
        /// <param name="moduleName">Name of the module</param>
        /// <returns>Upgrade Status</returns>
        public static UpgradeStatus IsDBUpgradeNeeded(string moduleName)
        {
            VSFStatus status = VSFStatus.GetCurrent();
            if (status == null)
            {
                return UpgradeStatus.Fail;
            }

            if (GlobalRegistry.AppConnector != null)
            {
                TableLibrary dbTableLibrary = GlobalRegistry.AppConnector.TableLibrary;

                if ((status.CommonDBVersion == null) ||
                    (status.ClientDBVersion == null))
                {
                    return UpgradeStatus.Upgrade;
                }

                if ((string.Compare(status.CommonDBVersion, dbTableLibrary.CommonDBVersion) < 0) ||
                    (string.Compare(status.ClientDBVersion, dbTableLibrary.ClientDBVersion) < 0))
                {
                    return UpgradeStatus.Upgrade;
                }
            }

            return UpgradeStatus.OK;
        }

        /// <summary>
        /// Install Configuration File 
        /// </summary>
        /// <param name="srcFile">Name of the File to be Installed</param>
        /// <param name="sourcePath">Source Path for the File Copy</param>
        /// <param name="configFiletype">File Type: Common, Client or Machine</param>
        /// <param name="overwrite">Overwrite Properties File if it exists</param>
        public void InstallConfigFile(string srcFile, string sourcePath, ConfigFileType configFiletype, bool overwrite)
        {
            if (srcFile == null)
            {
                throw new ArgumentNullException("srcFile");
            }
            if (srcFile.Trim().Length == 0)
            {
                throw new ArgumentException("srcFile parameter is empty or blank");
            }
            if (sourcePath == null)
            {
                throw new ArgumentNullException("sourcePath");
            }
            if (sourcePath.Trim().Length == 0)
            {
                throw new ArgumentException("sourceFile parameter is empty or blank");
            }

            Logger.LogNotice(LogCategory.Install, "Installing Configuration files from {0}...", sourcePath);

            string destFilepath, logDir;
            FileAttributes destFileAttributes;
            ConfigFileType arg = configFiletype;
            switch (arg)
            {
                case ConfigFileType.Common:
                    destFilepath = MachineConfig.Current.CommonConfigPath;
                    break;

                case ConfigFileType.Client:
                    destFilepath = MachineConfig.Current.ClientConfigPath;
                    break;

                case ConfigFileType.Machine:
                    destFilepath = MachineConfig.Current.MachineConfigPath;
                    break;

                default:
                    logDir = string.Format("Module File Type is not valid.");
                    throw new Exception(logDir);
            }

            Logger.LogNotice(LogCategory.Install, "{0} : Module Config file copy of {1} to {2} (overwrite={3})...", this.GetType().FullName, srcFile, destFilepath, overwrite);

            try
            {
                sourcePath = Path.Combine(sourcePath, srcFile);
                destFilepath = Path.Combine(destFilepath, srcFile);
                File.Copy(sourcePath, destFilepath, overwrite);

                //Remove readonly attribute if it exists
                destFileAttributes = File.GetAttributes(destFilepath);
                if ((destFileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    destFileAttributes = destFileAttributes & ~FileAttributes.ReadOnly;
                    File.SetAttributes(destFilepath, destFileAttributes);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(LogCategory.Install, "ModuleAdmin.InstallConfigFile", "{0} : Exception for File Copy of {1} to {2}.  Exception: {3}", this.GetType().FullName, srcFile, destFilepath, e.Message);
                throw;
            }
        }
    }
}
