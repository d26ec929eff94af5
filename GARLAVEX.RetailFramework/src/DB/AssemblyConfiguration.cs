using System;
using System.Collections.Generic;
using System.Linq;
using GARLAVEX.RetailFramework.DB;

// This file has the implementations of the classes used to configure the
// database assemblies used by the framework.

namespace GARLAVEX.RetailFramework.DB
{
    #region AssemblyConfiguration Class

    /// <summary>
    /// This class is the root of the assembly configuration file.  Its element is
    /// an array of AssemblyDefinitions.
    /// </summary>
    [System.Xml.Serialization.XmlType("AssemblyConfig")]
    [System.Xml.Serialization.XmlRoot("AssemblyConfig", Namespace = XmlNamespace)]
    public class AssemblyConfiguration
    {
        /// <summary>
        /// The XML namespace of the configuration file.
        /// </summary>
        public const string XmlNamespace = "http://framework.example/2005/1/Assemblies";

        /// <summary>
        /// An array of AssemblyDefinitions.  Each entry defines an Assembly
        /// to be loaded.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("Assembly")]
        [System.Xml.Serialization.XmlArray("Assemblies")]
        public AssemblyDefinition[] Assemblies;

        /// <summary>
        /// Default constructor for the AssemblyConfiguration class. Creates an
        /// empty AssemblyConfiguration object.
        /// </summary>
        public AssemblyConfiguration()
        {
        }

        /// <summary>
        /// This function reads in an XML configuration file and returns an
        /// AssemblyConfiguration created with the configuration data.
        /// </summary>
        /// <param name="path">Path of the XML configuration file</param>
        /// <returns>An AssmeblyConfiguration object containing the configuration
        /// data from the given file</returns>
        public static AssemblyConfiguration ReadAssemblyConfiguration(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            try
            {
                object obj = null;
                Serialization.Serialize.ReadFile(path, out obj, typeof(AssemblyConfiguration));
                return (obj as AssemblyConfiguration);
            }
            catch (Exception ex)
            {
                Logging.Logger.LogError(Logging.LogCategory.DB, "AssemblyConfiguration.ReadAssemblyConfiguration", "Error reading Assembly config file.  Exception={0}", ex.Message);
                throw;
            }
        }
    }
    #endregion

    #region AssemblyDefinition Class

    /// <summary>
    /// This class defines an Assembly to be loaded.  Each AssemblyDefinition
    /// contains the information necessary to load the Assembly.
    /// </summary>
    [System.Xml.Serialization.XmlType("Assembly")]
    public class AssemblyDefinition
    {
        private string _name;
        private string _file;
        private bool _deleteOnly;

        /// <summary>
        /// This property holds the name of the DB Assembly
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// This property holds the flag for Delete Only, whether to 
        /// delete the DB Assembly without loading a replacement
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("DeleteOnly")]
        public bool DeleteOnly
        {
            get
            {
                return _deleteOnly;
            }
            set
            {
                _deleteOnly = value;
            }
        }

        /// <summary>
        /// This property holds the path to the assembly file from the configuration
        /// file directory.
        /// </summary>
        [System.Xml.Serialization.XmlElement("File")]
        public string File
        {
            get
            {
                return _file;
            }
            set
            {
                _file = value;
            }
        }
    }
    #endregion
    public class AssemblyLibrary
    {
        #region Static Members

        private static List<DBAssembly> _dbAssemblies;
        private static string _definitionFile;
        #endregion

        #region Properties

        /// <summary>
        /// The public Get property accessor to the Database Assemblies list
        /// </summary>
        public List<DBAssembly> Assemblies
        {
            get
            {
                if (_dbAssemblies == null)
                {
                    _dbAssemblies = new List<DBAssembly>();
                }
                return _dbAssemblies;
            }
        }
        #endregion

        #region Methods

        public DBAssembly FindAssembly(string name)
        {
            foreach (DBAssembly asm in Assemblies)
            {
                if (String.Compare(asm.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return asm;
                }
            }

            return null;
        }

        /// <summary>
        /// This function creates the AssemblyLibrary from a given definition file.
        /// </summary>
        /// <param name="definitionFile">The name of the assembly definition file.</param>
        public AssemblyLibrary(string definitionFile)
        {
            _definitionFile = definitionFile;
            InitAssemblyLibrary(false);
        }

        /// <summary>
        /// This function initializes the assembly list if it is empty.  It reads the
        /// definition file in the connector directory and, if one exists, the
        /// definition file in the client configuration directory, and builds the
        /// database assemblies from them.
        /// </summary>
        public static void InitAssemblyLibrary(bool fResetConfigurations)
        {
            if (fResetConfigurations && _dbAssemblies != null)
            {
                _dbAssemblies.Clear();
            }

            if (_dbAssemblies == null || _dbAssemblies.Count == 0)
            {
                string defFile = System.IO.Path.Combine(MachineConfig.Current.ConnectorPath, _definitionFile);
                AssemblyConfiguration asmCfg = AssemblyConfiguration.ReadAssemblyConfiguration(defFile);
                DBAssembly.BuildAssemblies(ref _dbAssemblies, asmCfg);
                string clientConfigFile = System.IO.Path.Combine(MachineConfig.Current.ClientConfigPath, _definitionFile);
                if (System.IO.File.Exists(clientConfigFile))
                {
                    asmCfg = AssemblyConfiguration.ReadAssemblyConfiguration(clientConfigFile);
                    DBAssembly.BuildAssemblies(ref _dbAssemblies, asmCfg, true);
                }
            }
        }

        /// <summary>
        /// This function creates each database assembly in the list.  It returns
        /// false if any of them failed.
        /// </summary>
        public bool CreateAssemblies()
        {
            bool fSuccess = true;
            foreach (DBAssembly asm in Assemblies)
            {
                try
                {
                    asm.CreateAssembly();
                }
                catch (Exception ex)
                {
                    fSuccess = false;
                    Logging.Logger.LogError(Logging.LogCategory.DB, "AssemblyLibrary.CreateAssembly", "Failed Assembly Update for {0}!.  Exception={1}", asm.Name, ex.Message);
                    continue;
                }
            }

            return fSuccess;
        }
        #endregion
    }
}
