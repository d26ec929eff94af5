using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Xml.Serialization;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Serialization;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework
{
    #region Installation Configuration Classes
    /// <summary>
    /// Configuration for a VSF module
    /// </summary>
    [XmlType("ModuleConfiguration")]
    public class ModuleConfiguration
    {
        string name;
        VSFLayer layer;
        ModuleLocation adminLocation;
        string applicationPath;
        string adminAssembly;
        string adminAssemblyName;
        string updateFilemask;
        string lastSetupRun;
        string version;

        /// <summary>
        /// ctor() - used for serialization
        /// </summary>
        public ModuleConfiguration()
        { }

        /// <summary>
        /// ctor() Assembly based config
        /// </summary>
        /// <param name="name">Module Name</param>
        /// <param name="layer">VSF Layer</param>
        /// <param name="location">Location of the Module Admin Assembly</param>
        /// <param name="adminAssembly">the Module Admin Assembly</param>
        /// <param name="updateFilemask">Filemask used to find update Cabinet files</param>
        public ModuleConfiguration(string name, VSFLayer layer, ModuleLocation location, Assembly adminAssembly, string updateFilemask)
        {
            this.name = name;
            this.layer = layer;
            this.adminLocation = location;
            this.updateFilemask = updateFilemask;
            this.version = adminAssembly.GetName().Version.ToString();
            this.adminAssembly = adminAssembly.FullName;
            this.applicationPath = Path.GetDirectoryName(adminAssembly.Location);
            this.adminAssemblyName = Path.GetFileName(adminAssembly.Location);
        }

        /// <summary>
        /// Assembly String (Version, Culture, Public Token)
        /// </summary>
        public string AdminAssembly
        {
            get { return adminAssembly; }
            set { adminAssembly = value; }
        }

        /// <summary>
        /// Assembly File Name
        /// </summary>
        /// <example>GARLAVEXAdmin.dll</example>
        public string AdminAssemblyName
        {
            get { return adminAssemblyName; }
            set { adminAssemblyName = value; }
        }

        /// <summary>
        /// Cabinet Update File Mask (*.cab)
        /// </summary>
        public string UpdateFilemask
        {
            get { return updateFilemask; }
            set { updateFilemask = value; }
        }

        /// <summary>
        /// Last Setup Ran (filename)
        /// </summary>
        public string LastSetupRun
        {
            get { return lastSetupRun; }
            set { lastSetupRun = value; }
        }

        /// <summary>
        /// Assembly Version
        /// </summary>
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Location of the Module AdminAssembly
        /// </summary>
        public ModuleLocation AdminLocation
        {
            get { return adminLocation; }
            set { adminLocation = value; }
        }

        /// <summary>
        /// VSF Layer of this Module
        /// </summary>
        public VSFLayer Layer
        {
            get { return layer; }
            set { layer = value; }
        }

        /// <summary>
        /// Path to the Module's binary files, only applies when Admin Assembly is in a private path
        /// </summary>
        public string ApplicationPath
        {
            get { return applicationPath; }
            set { applicationPath = value; }
        }

        /// <summary>
        /// Name of this module
        /// </summary>
        /// <remarks>Name used for ModuleAdmin</remarks>
        /// <example>Inventory</example>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Path to the ModuleAdmin Assembly
        /// </summary>
        /// <remarks>This path can change depending on the configuration of the machine and VSF enterprise</remarks>
        [XmlIgnore()]
        public string AdminAssemblyPath
        {
            get
            {
                return Path.Combine(applicationPath, AdminAssemblyName);
            }
        }

    }

    /// <summary>
    /// Global Automatic Update Settings 
    /// </summary>
    [XmlType("AutoUpdateSettings")]
    public class AutoUpdateSettings
    {
        bool updateVSFSystem;
        bool updateVerticalModules;
        bool updateCustomizations;
        bool updateContent;
        int softwareUpdateTime;
        int contentUpdateTime;

        /// <summary>
        /// Default ctor()
        /// </summary>
        public AutoUpdateSettings()
        {
            updateVSFSystem = true;
            updateVerticalModules = true;
            updateCustomizations = true;
            updateContent = true;
            softwareUpdateTime = 2; // Hour
        }

        /// <summary>
        /// Update the base VSF system modules
        /// </summary>
        public bool UpdateVSFSystem
        {
            get { return updateVSFSystem; }
            set { updateVSFSystem = value; }
        }

        /// <summary>
        /// Update any vertical module updates
        /// </summary>
        public bool UpdateVerticalModules
        {
            get { return updateVerticalModules; }
            set { updateVerticalModules = value; }
        }

        /// <summary>
        /// Update customizations
        /// </summary>
        public bool UpdateCustomizations
        {
            get { return updateCustomizations; }
            set { updateCustomizations = value; }
        }

        /// <summary>
        /// Update content (inventory, pricebooks, POS API's and metadata)
        /// </summary>
        public bool UpdateContent
        {
            get { return updateContent; }
            set { updateContent = value; }
        }

        /// <summary>
        /// Time to Update Software (Military Time, Default: 2am)
        /// </summary>
        public int SoftwareUpdateTime
        {
            get { return softwareUpdateTime; }
            set { softwareUpdateTime = value; }
        }

        /// <summary>
        /// Time to Update Content (Military Time)
        /// </summary>
        public int ContentUpdateTime
        {
            get { return contentUpdateTime; }
            set { contentUpdateTime = value; }
        }
    }
    #endregion

    /// <summary>
    /// Solution Manifest
    /// </summary>
    [XmlRoot("SolutionManifest", Namespace = XmlNamespace)]
    [XmlType("SolutionManifest")]
    [XmlInclude(typeof(ModuleConfiguration))]
    public class SolutionManifest
    {
        public const string XmlNamespace = "http://www.vendor.example/2005/1/SolutionManifest";
        const string ManifestElement = "SolutionManifest";
        const string SolutionManifestFilename = "SolutionManifest.xml";

        Collection<ModuleConfiguration> vsfPlatformModules;
        Collection<ModuleConfiguration> vsfBusinessModules;
        Collection<ModuleConfiguration> verticalModules;
        Collection<ModuleConfiguration> connectorModules;
        Collection<ModuleConfiguration> customizationModules;
        Collection<ModuleConfiguration> contentModules;
        AutoUpdateSettings autoUpdateSettings;


        /// <summary>
        /// ctor() 
        /// </summary>
        public SolutionManifest()
        {
        }

        /// <summary>
        /// Version of the VSF Platform Service (Version.xml)
        /// </summary>
        public string PlatformVersion
        {
            get
            {
                return "TODO";
            }
        }

        /// <summary>
        /// Auto Update Settings
        /// </summary>
        public AutoUpdateSettings AutoUpdateSettings
        {
            get
            {
                if (autoUpdateSettings == null)
                {
                    autoUpdateSettings = new AutoUpdateSettings();
                }

                return autoUpdateSettings;
            }
        }

        /// <summary>
        /// Modules installed at the VSF System Platform level 
        /// </summary>
        [XmlArray()]
        [XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable = true)]
        public Collection<ModuleConfiguration> VSFPlatformModules
        {
            get
            {
                if (this.vsfPlatformModules == null)
                {
                    this.vsfPlatformModules = new Collection<ModuleConfiguration>();
                }
                return this.vsfPlatformModules;
            }
        }

        /// <summary>
        /// Modules installed at the VSF Business Layer
        /// </summary>
        [XmlArray()]
        [XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable = true)]
        public Collection<ModuleConfiguration> VSFBusinessModules
        {
            get
            {
                if (this.vsfBusinessModules == null)
                {
                    this.vsfBusinessModules = new Collection<ModuleConfiguration>();
                }
                return this.vsfBusinessModules;
            }
        }

        /// <summary>
        /// Vertical VSF Modules
        /// </summary>
        [XmlArray()]
        [XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable = true)]
        public Collection<ModuleConfiguration> VerticalModules
        {
            get
            {
                if (this.verticalModules == null)
                {
                    this.verticalModules = new Collection<ModuleConfiguration>();
                }

                return this.verticalModules;
            }
        }

        /// <summary>
        /// Connector VSF Modules (usually only 1)
        /// </summary>
        [XmlArray()]
        [XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable = true)]
        public Collection<ModuleConfiguration> ConnectorModules
        {
            get
            {
                if (this.connectorModules == null)
                {
                    this.connectorModules = new Collection<ModuleConfiguration>();
                }

                return this.connectorModules;
            }
        }

        /// <summary>
        /// Modules for customization of the actual POS system (these customizations cannot affect
        /// the actual VSF architecture [i.e. changes to base or core applications or services])
        /// </summary>
        [XmlArray()]
        [XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable = true)]
        public Collection<ModuleConfiguration> CustomizationModules
        {
            get
            {
                if (this.customizationModules == null)
                {
                    this.customizationModules = new Collection<ModuleConfiguration>();
                }

                return this.customizationModules;
            }
        }

        /// <summary>
        /// Modules that install content (inventory, price books, POS API's (metadata))
        /// </summary>
        [XmlArray()]
        [XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable = true)]
        public Collection<ModuleConfiguration> ContentModules
        {
            get
            {
                if (this.contentModules == null)
                {
                    this.contentModules = new Collection<ModuleConfiguration>();
                }

                return this.contentModules;
            }
        }

        /// <summary>
        /// Add a Module Configuration to the Solution Manifest, removing the previous ModuleConfiguration
        /// </summary>
        /// <param name="moduleName">Name of the Module being Installed</param>
        /// <param name="layer">VSF Layer of the Module</param>
        /// <param name="location">Location of the ModuleAdmin assembly (GAC, Private, Path, File)</param>
        /// <param name="adminAssembly">The Assembly that has the ModuleAdmin object</param>
        /// <param name="setupFilemask">Value of the setup should be run once</param>
        /// <param name="lastSetupRun">Last CST file that was actually executed</param>
        public void AddModule(string moduleName, VSFLayer layer, ModuleLocation location, Assembly adminAssembly, string setupFilemask, string lastSetupRun)
        {
            if (layer == VSFLayer.Connector)
            {
                //We want only a single connector, so remove all previous connector configurations
                RemoveModules(layer);
            }

            // AddModule Instance
            ModuleConfiguration newMod = new ModuleConfiguration(moduleName, layer, location, adminAssembly, setupFilemask);

            // Make sure Last Setup Run/CST File for runOnce is set... 
            if ((lastSetupRun == null) || (lastSetupRun.Length <= 0))
            {
                newMod.LastSetupRun = setupFilemask;
            }
            else
            {
                newMod.LastSetupRun = Path.GetFileName(lastSetupRun);
            }

            if (location == ModuleLocation.GAC)
            {
                // Install to GAC
                System.EnterpriseServices.Internal.Publish p = new System.EnterpriseServices.Internal.Publish();
                String s = adminAssembly.Location;
                p.GacInstall(s);
            }

            AddModule(newMod);            
        }

        /// <summary>
        /// Add/Update Module Configuration to Solution Manifest
        /// </summary>
        /// <param name="moduleConfig">Solution Manifest Module Configuration</param>
        private void AddModule(ModuleConfiguration moduleConfig)
        {
            Logger.LogNotice(LogCategory.Install, "Adding Module {0}", moduleConfig.Name);

            Collection<ModuleConfiguration> list = GetModuleList(moduleConfig.Layer);

            // See if the module exists..remove and add...
            foreach (ModuleConfiguration module in list)
            {
                if (module.Name == moduleConfig.Name)
                {
                    list.Remove(module);
                    break;
                }
            }
            
            list.Add(moduleConfig);

            // Always Save the configuration!
            this.Save();
        }

        /// <summary>
        /// Remove All Modules for a specific VSF Layer
        /// </summary>
        /// <param name="layer">VSF Layer</param>
        private void RemoveModules(VSFLayer layer)
        {
            Logger.LogNotice(LogCategory.Install, "Module.RemoveModules", "Removing all modules for layer {0}", layer);

            Collection<ModuleConfiguration> list = GetModuleList(layer);

            list.Clear();
        }

        /// <summary>
        /// Remove Module from VSFManifest
        /// </summary>
        /// <param name="config">Module Configuration</param>
        private void RemoveModule(ModuleConfiguration config)
        {
            Logger.LogNotice(LogCategory.Install, "Removing module {0}", config.Name);

            if (config.AdminLocation == ModuleLocation.GAC)
            {
                try
                {
                    System.EnterpriseServices.Internal.Publish p = new System.EnterpriseServices.Internal.Publish();
                    p.GacRemove(config.AdminAssemblyPath);
                }
                catch
                { 
                }
            }
        }

        /// <summary>
        /// Remove a module based on its name
        /// </summary>
        /// <param name="moduleName">Name of the module</param>
        /// <param name="layer">VSF Layer of the module being removed</param>
        public void RemoveModule(string moduleName, VSFLayer layer)
        {
            Collection<ModuleConfiguration> list = this.GetModuleList(layer);
            foreach (ModuleConfiguration mod in list)
            {
                if (mod.Name == moduleName)
                {
                    RemoveModule(mod);
                    list.Remove(mod);
                    break;
                }
            }

            // Always Save the configuration!
            this.Save();
        }

        /// <summary>
        /// Find the Module Configuration in the Solution Manifest that matches the given module name 
        /// and VSF Layer
        /// </summary>
        /// <param name="moduleName">Defined iModuleAdmin name</param>
        /// <param name="layer">VSF Layer of the module</param>
        /// <returns>Module Configuration if found, else null</returns>
        public ModuleConfiguration GetModuleConfig(string moduleName, VSFLayer layer)
        {
            Collection<ModuleConfiguration> list = null;
            ModuleConfiguration found = null;
            switch(layer)
            {
                case VSFLayer.Platform:
                case VSFLayer.Services:
                    list = VSFPlatformModules;
                    break;

                case VSFLayer.Business:
                    list = VSFBusinessModules;
                    break;

                case VSFLayer.Vertical:
                    list = this.VerticalModules;
                    break;

                case VSFLayer.Connector:
                    list = this.ConnectorModules;
                    break;

                case VSFLayer.Customization:
                    list = this.CustomizationModules;
                    break;

                case VSFLayer.Content:
                    list = this.ContentModules;
                    break;

                default:
                    throw new Exception(String.Format("Unable to get Module Configuration for VSF Layer {0} - Not supported", layer.ToString()));
            }

            // Locate the module...            
            foreach (ModuleConfiguration info in list)
            {
                if (info.Name == moduleName)
                {
                    found = info;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Savee SolutionManifest to Solution Manifest Location
        /// </summary>
        public void Save()
        {
            // The Solution Manifest always lives in the ...\Common Files\VSF\ApplicationData directory
            string filepath = Path.Combine(MachineConfig.Current.MachineConfigPath, SolutionManifestFilename);
            Serialize.CreateFile(filepath, this, typeof(SolutionManifest));
        }

        /// <summary>
        /// Load the Soultion Manifest if availble from the filesystem
        /// </summary>
        /// <returns>Solution Manifest</returns>
        public static SolutionManifest Load()
        {
            object obj = null;

            // Lets not throw an exception...just return an empty manifest
            try
            {
                string filepath = Path.Combine(MachineConfig.Current.MachineConfigPath, SolutionManifestFilename);
                Serialize.ReadFile(filepath, out obj, typeof(SolutionManifest));
            }
            catch (Exception ex)
            {
                Logger.LogException(LogCategory.Install, ex, "SolutionManifest.Load" );
                obj = new SolutionManifest();
            }

            return (obj as SolutionManifest);
        }

        /// <summary>
        /// Load the Module Assembly from wherever it lives, GAC, Private Path or File Path
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public static Assembly LoadModuleAssembly(ModuleConfiguration module)
        {
            if (module.AdminLocation == ModuleLocation.GAC)
            {
                return AssemblyUtils.LoadAssembly(module.AdminAssembly);
            }
            else if (module.AdminLocation == ModuleLocation.ApplicationPath || module.AdminLocation == ModuleLocation.Connector)
            {
                return AssemblyUtils.LoadAssemblyFromFile(module.AdminAssemblyPath);
            }

            return null;
        }

        /// <summary>
        /// Load the Assembly for the requested module, based on its name and VSF layer.
        /// Use iModuleAdmin.GetAssemblyObjectFromModuleAssembly() to create the iModuleAdmin
        /// object to be used for specific module operations
        /// </summary>
        /// <param name="moduleName">Defined iModuleAdmin name</param>
        /// <param name="layer">VSF Layer of the module</param>
        /// <returns>Assembly for the module in question or, if not found returns null</returns>
        public static Assembly LoadModuleAssembly( string moduleName, VSFLayer layer )
        {
            Assembly assembly = null;

            ModuleConfiguration config = GlobalRegistry.SolutionManifest.GetModuleConfig(moduleName, layer);
            if (config != null)
            {
                assembly = SolutionManifest.LoadModuleAssembly(config);
            }

            return assembly;
        }

        /// <summary>
        /// Get a ModuleAdmin object from an assembly
        /// </summary>
        /// <param name="module">configuration of the module</param>
        /// <returns>ModuleAdmin object if supported</returns>
        /// <remarks>
        /// Assumption:
        /// - Only 1 ModuleAdmin supported per Assembly!
        /// - ModuleAdmin exists in main root of the assembly (is not nested)
        /// </remarks>
        public static ModuleAdmin GetModuleAdminFromAssembly(ModuleConfiguration module)
        {
            ModuleAdmin admin = null;
            Assembly assembly = null;

            assembly = SolutionManifest.LoadModuleAssembly(module);
            Type[] types = assembly.GetTypes();
            foreach (Type t in types)
            {
                if (t.BaseType == typeof(ModuleAdmin))
                {
                    object obj = assembly.CreateInstance(t.ToString());
                    admin = obj as ModuleAdmin;
                    break;
                }
            }

            return admin;
        }

        /// <summary>
        /// Get a ModuleAdmin object from an Assembly
        /// </summary>
        /// <remarks>
        /// Assumption:
        /// - Only 1 ModuleAdmin supported per Assembly!
        /// - ModuleAdmin exists in root namespace of assembly (not nested)
        /// </remarks>
        /// <param name="assemblyPath">Path to the assembly file</param>
        /// <returns>ModuleAdmin object if supported</returns>
        public static ModuleAdmin GetModuleAdminFromAssembly(string assemblyPath)
        {
            ModuleAdmin admin = null;
            Assembly assembly = null;

            assembly = AssemblyUtils.LoadAssemblyFromFile(assemblyPath);
            Type[] types = assembly.GetTypes();
            Type srchType = typeof(ModuleAdmin);
            foreach (Type t in types)
            {
                if (t.BaseType == srchType)
                {
                    object obj = assembly.CreateInstance(t.ToString());
                    admin = obj as ModuleAdmin;
                    break;
                }
            }

            return admin;
        }
        #region Private Helpers
        /// <summary>
        /// Get the module configurations for a specificed VSF Layer
        /// </summary>
        /// <param name="layer">Layer of the VSF Module</param>
        /// <returns>List of ModuleConfiguration's"</returns>
        private Collection<ModuleConfiguration> GetModuleList(VSFLayer layer)
        {
            Collection<ModuleConfiguration> list = null;
            switch (layer)
            {
                case VSFLayer.Platform:
                case VSFLayer.Services:
                    list = this.VSFPlatformModules;
                    break;

                case VSFLayer.Business:
                    list = VSFBusinessModules;
                    break;

                case VSFLayer.Vertical:
                    list = this.VerticalModules;
                    break;

                case VSFLayer.Connector:
                    list = this.ConnectorModules;
                    break;

                case VSFLayer.Customization:
                    list = this.CustomizationModules;
                    break;

                case VSFLayer.Content:
                    list = this.ContentModules;
                    break;

                default:
                    throw new Exception( String.Format("Unable to get Module Configuration for VSF Layer {0} - Not supported", layer.ToString()) );
            }

            return list;
        }

        #endregion
    }
}
