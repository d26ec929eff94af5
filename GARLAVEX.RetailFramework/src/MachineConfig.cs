/*
 * Holds one machine's configuration, which comes from two stores. Some values live under a
 * Settings key in HKLM and are read through a per-instance cache. The rest come from an XML file,
 * MachineConfig.xml in the Machine\Config folder, which XmlSerializer maps onto the public
 * properties not marked XmlIgnore. Callers normally go through Current, which builds an instance
 * with CreateSettings on first use and keeps it until a FileSystemWatcher sees that file change or
 * appear; the next Current call then reloads from disk. Every folder path is derived from the
 * registry Folder value, so that value must exist before any path property, CreateSettings or
 * Current is used.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Win32;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Serialization;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.RetailFramework
{

    #region Machine Configuration Class - CMachineConfig

    /// <summary>
    ///
    /// <b>Description: </b>
    /// Provides the machine configuration information to an application.
    ///
    /// </summary>
    [XmlRoot("MachineConfiguration", Namespace = "http://schemas.example/2005/1/MachineConfig")]
    [XmlType("MachineConfiguration")]
    public class MachineConfig
    {
        /// <summary>
        /// Same namespace string as the XmlRoot attribute above, so code that reads or writes the
        /// XML by hand can match the element namespace the serializer expects.
        /// </summary>
        public const string XmlNamespace = "http://schemas.example/2005/1/MachineConfig";

        // Registry Paths
        private const string GARLAVEXRootName = "BeldaVex";
        /// <summary>
        /// File name used twice: as the filter for the static FileSystemWatcher and as the last
        /// part of MachineConfigFile. Renaming it changes both which file is loaded and which file
        /// triggers a reload.
        /// </summary>
        private const string MachineConfigName = "MachineConfig.xml";
        private const string regPathGARLAVEXRoot = "SOFTWARE\\BeldaVex";
        /// <summary>
        /// Relative to HKEY_LOCAL_MACHINE; every registry-backed setting in this class is a value
        /// directly under this key.
        /// </summary>
        private const string regPathSettings = regPathGARLAVEXRoot + "\\Settings";

        // Settings names
        private const string regSettingsPath = "Settings";
        /// <summary>
        /// Each member's ToString() is used as the registry value name, so renaming a member
        /// changes which registry value is read or written.
        /// </summary>
        protected enum SettingsNames
        {
            Folder,
            SiteId,
            SiteKey,
            AccessKey,
            ConnectorName,
            ImportData,
            ImportDataFile,
            ExportData,
            ExportDataFile,
            BrokerGarlavexId,
            BrokerRemoteId,
            BrokerIsPrimary,
            BrokerCode,
            BrokerAccessKey,
            OfflineMode
        }

        // Directory names
        private const string strCentralName = "Central";
        private const string strCommonName = "Common";
        private const string strClientDirName = "Client";
        private const string strConfigName = "Config";
        private const string strMachineDirName = "Machine";
        private const string strBackupName = "Backup";
        private const string strDataName = "Data";
        private const string strInQueueName = "InQueue";
        private const string strOutQueueName = "OutQueue";
        private const string strSuccessName = "Success";
        private const string strFailedName = "Failed";
        private const string strLogName = "Logs";

        // password encryption/decryption
        private const string rc4Key = "RC4_KEY_PLACEHOLDER";


        // Constants
        private const string strOfflineMode = "OfflineMode";

        #region Member Variables

        // Central Server information
        private string centralServer = CentralServerEnum.Production.ToString ();
        private CentralProtocol centralProtocol;

        // Internals
        private DatabaseConfig _dbConfig = null;
        /// <summary>
        /// Per-instance cache of registry values keyed by setting, also used as the lock object for
        /// reads. Encrypted settings are cached in decrypted form, so a cached entry is always the
        /// value callers see.
        /// </summary>
        private Dictionary<SettingsNames, object> settings;

        // Central Configuration settings
        private int maxEntitiesPerSync = 500;
        /// <summary>
        /// Range 0..10000 inclusive. Anything outside it is replaced by 1000, not by the field
        /// default of 500: setting 20000 or -1 stores 1000, while 10000 or 0 is kept as given.
        /// </summary>
        [XmlElement()]
        public int MaxEntitiesPerSync
        {
           get { return maxEntitiesPerSync; }
           set
           {
                if (value < 0 || value > 10000)
                {
                     maxEntitiesPerSync = 1000;
                     return;
                }

                maxEntitiesPerSync = value;
           }
        }

        // Internals
        private Logging.LogCategory[] _logEnabled;

        // Local Configuration settings
        private bool loggingEnabled;
        /// <summary>
        /// The fields below back the XML-serialized properties; the initializers are the values
        /// used whenever the file omits an element, because XmlSerializer constructs through the
        /// parameterless constructor before applying elements.
        /// </summary>
        private int stackDepth;
        private bool logObjects;
        private bool sleepMode;
        private bool bypassOrderValidation;
        private bool enableGiftCardUI;
        /// <summary>
        /// The three arrays are indexed by (int)TransactionSource and have room for seven entries,
        /// so every source index used by the per-source properties below must be less than 7.
        /// </summary>
        private int[] registerId = new int[7];
        private int[] cashierId = new int[7];
        private bool[] depleteInventory = new bool[7];
        private bool deleteOnSuccess = true;
        private bool deleteOnFailure = true;
        private int backupHour = 2;
        private int backupCount = 7;
        private int backupTimeout = 1800;
        private int maxActiveCheckins = 10;
        private int loggerDaysToKeep = 30;
        /// <summary>
        /// Never assigned in this class; it only supplies the fallback value passed to the registry
        /// read in HookOfflineMode, so that read yields false when the registry value is absent.
        /// </summary>
        private bool offlineMode;
        private bool multipleGiftCards;
        private bool enableGiftCardSupport;
        private bool birthDateRequired;
        private bool recordShippingAtPurchase;

        private ProxyType proxyType;

        static MachineConfig()
        {
            // Reading Current here runs CreateSettings and stores the first instance before the
            // watcher exists. The watched folder is that instance's MachineConfigPath, fixed at
            // type initialization, and the filter limits events to MachineConfig.xml.
            watcher = new FileSystemWatcher(MachineConfig.Current.MachineConfigPath, MachineConfigName);
            watcher.Changed += new FileSystemEventHandler(OnFileChanged);
            watcher.Created += new FileSystemEventHandler(OnFileChanged);
            watcher.EnableRaisingEvents = true;
        }

        private static void OnFileChanged(object source, FileSystemEventArgs e)
        {
            // Only drops the cached instance; nothing is reloaded here. The next Current call
            // rebuilds from the file, so a change is seen lazily, and objects already handed out
            // keep their old values.
            instance = null;
        }

        private static FileSystemWatcher watcher;
        private static GARLAVEX.RetailFramework.MachineConfig instance;

        #endregion

        #region Construction Methods

        public MachineConfig()
        {
            // Set our default values
            this._dbConfig = null;
            // Each instance starts with an empty cache, so a freshly loaded instance rereads every
            // registry value on first access.
            this.settings = new Dictionary<SettingsNames, object>();

            // Go through and Set them
            for (int i =0; i < 7; i++)
            {
                // Inventory depletion defaults to on for every transaction source; the XML file
                // can turn individual sources off through the per-source properties.
                depleteInventory[i] = true;
            }
        }


        public static MachineConfig Current
        {
            get
            {
                // Copying the static into a local means a watcher callback that nulls the field
                // between the check and the return cannot make this getter return null.
                MachineConfig current = instance;
                if (current == null)
                {
                    current = CreateSettings();
                    instance = current;
                }

                return current;
            }
        }

        /// <summary>
        /// The server we're connecting to.
        /// </summary>
        public string CentralServer
        {
            get { return centralServer; }
            set { centralServer = value; }
        }

        /// <summary>
        /// The <code>RemotingProtocol</code> to use when connecting to a <code>Central Office</code> Server
        /// </summary>
        public CentralProtocol CentralProtocol
        {
            get { return centralProtocol; }
            set { centralProtocol = value; }
        }

        private object GetSetting(SettingsNames setting, object defaultValue)
        {
            return GetSetting (setting, defaultValue, false);
        }

        /// <summary>
        /// With noCache false a value is read from the registry once per instance and then served
        /// from the dictionary; with noCache true the registry is reread and the cache entry
        /// overwritten on every call.
        /// </summary>
        private object GetSetting(SettingsNames setting, object defaultValue, bool noCache)
        {
            lock (settings)
            {
                if (noCache || !settings.ContainsKey(setting))
                {
                    RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPathSettings);
                    // GetValue returns defaultValue when the value name is absent, and that
                    // default is then cached like a real value, so later calls with a different
                    // default still get the first one.
                    settings[setting] = rKey.GetValue(setting.ToString(), defaultValue);
                }

                return settings[setting];
            }
        }

        /// <summary>
        /// Reads, decrypts and caches a string setting. An absent value with a null default, or an
        /// empty string, is cached as null; a non-string value throws; anything else goes through
        /// EncryptDecrypt.DecryptData and the plain text is cached.
        /// </summary>
        private object GetEncryptedSetting(SettingsNames setting, object defaultValue)
        {
            lock (settings)
            {
                if (!settings.ContainsKey(setting))
                {
                    RegistryKey rKey = (RegistryKey)Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPathSettings);
                    object regValue = rKey.GetValue(setting.ToString(), defaultValue);

                    string plain = null;
                    if (null != regValue)
                    {
                        string encrypted = regValue as string;
                        // Encrypted settings must be stored as strings; a DWORD or binary value
                        // under the same name fails here, so the decrypt step never sees non-text
                        // input.
                        if (null == encrypted)
                        {
                            throw new VSFApplicationException(String.Format("Cannot read encrypted setting {0}.  Underlying value is not a string"
                                                                            , setting.ToString()));
                        }

                        // Empty text skips decryption and leaves plain null, so LegacyAccessKey
                        // with its default of "" reports null, not "", when nothing is stored.
                        if (!String.IsNullOrEmpty(encrypted))
                        {
                            EncryptDecrypt cryptTool = new EncryptDecrypt();
                            plain = cryptTool.DecryptData(encrypted);
                        }
                    }

                    settings[setting] = plain;
                }


                return settings[setting];
            }
        }


        /// <summary>
        /// CreateSubKey opens the key for writing and creates it if missing. The cache is updated
        /// with the same object, so a later GetSetting on this instance returns what was just saved
        /// without touching the registry.
        /// </summary>
        private void SaveSetting(SettingsNames setting, object value)
        {
            RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(regPathSettings);
            rKey.SetValue(setting.ToString(), value);
            settings[setting] = value;
        }

        /// <summary>
        /// Writes the encrypted text to the registry but caches the plain value, keeping the
        /// invariant that the cache holds decrypted values for GetEncryptedSetting.
        /// </summary>
        private void SaveEncryptedSetting(SettingsNames setting, string value)
        {


            EncryptDecrypt cryptTool = new EncryptDecrypt();
            string encrypted = cryptTool.EncryptData(value);
            RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(regPathSettings);
            rKey.SetValue(setting.ToString(), encrypted);
            settings[setting] = value;
        }


        /// <summary>
        /// Passing false to DeleteValue makes a missing value a no-op rather than an exception.
        /// </summary>
        private void DeleteSetting(SettingsNames setting)
        {
            RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(regPathSettings);
            rKey.DeleteValue(setting.ToString(), false);
        }

        /// <summary>
        /// Provides access to all database configuration settings.
        /// </summary>
        [XmlIgnore()]
        public DatabaseConfig DatabaseConfig
        {
            get
            {
                // Created and loaded from the registry on first access only; InstallSettings
                // relies on this field staying null when the property was never read.
                if (_dbConfig == null)
                {
                    _dbConfig = new DatabaseConfig();
                    _dbConfig.OpenDatabaseKeys(regPathGARLAVEXRoot);
                }

                return _dbConfig;
            }
        }

        [XmlIgnore()]
        public string GARLAVEXFolderPath
        {
            // Registry value Folder is the root of every path below. When it is absent this
            // returns null, and each Path.Combine built on it throws ArgumentNullException.
            get { return (string)GetSetting(SettingsNames.Folder, null); }
        }

        [XmlIgnore()]
        public int BrokerGarlavexId
        {
            get { return (int)GetSetting (SettingsNames.BrokerGarlavexId, 0); }
            set { SaveSetting (SettingsNames.BrokerGarlavexId, value); }
        }

        [XmlIgnore()]
        public string BrokerRemoteId
        {
            get { return (string)GetSetting (SettingsNames.BrokerRemoteId, null); }
            set { SaveSetting (SettingsNames.BrokerRemoteId, value); }
        }

        [XmlIgnore()]
        public String BrokerCode
        {
            get { return (string)GetSetting (SettingsNames.BrokerCode, ""); }
            set { SaveSetting (SettingsNames.BrokerCode, value); }
        }

        [XmlIgnore()]
        public Boolean BrokerIsPrimary
        {
            // Stored as a DWORD 1 or 0 by the setter; an absent value defaults to 1, so a machine
            // with no setting reports itself as primary.
            get { return (1 == (int)GetSetting (SettingsNames.BrokerIsPrimary, 1)); }
            set { SaveSetting (SettingsNames.BrokerIsPrimary, (value) ? 1 : 0); }
        }


        [XmlIgnore()]
        public String LegacyAccessKey
        {
            get { return (string)GetEncryptedSetting (SettingsNames.AccessKey, ""); }
            set
            {
               // Assigning null removes the registry value instead of encrypting an empty string.
               if (null == value)
               {
                    DeleteSetting (SettingsNames.AccessKey);
               }
               else
               {
                    SaveEncryptedSetting (SettingsNames.AccessKey, value);
               }
            }
        }

        [XmlIgnore()]
        public string CentralPath
        {
            // With Folder set to C:\Root this gives C:\Root\Central, and the Central* properties
            // below add one more folder, for example C:\Root\Central\Common_Bin.
            get { return Path.Combine(GARLAVEXFolderPath, strCentralName); }
        }

        [XmlIgnore()]
        public string CentralCommonBinPath
        {
            get { return Path.Combine(CentralPath, "Common_Bin"); }
        }

        [XmlIgnore()]
        public string CentralCommonConfigPath
        {
            get { return Path.Combine (CentralPath, "Common_Config"); }
        }

        [XmlIgnore()]
        public string CentralClientBinPath
        {
            get { return Path.Combine(CentralPath, "Client_Bin"); }
        }

        [XmlIgnore()]
        public string CentralClientConfigPath
        {
            get { return Path.Combine(CentralPath, "Client_Config"); }
        }

        [XmlIgnore()]
        public string CentralCustomBinPath
        {
            get { return Path.Combine(CentralPath, "Custom_Bin"); }
        }

        [XmlIgnore()]
        public string CentralCustomConfigPath
        {
            get { return Path.Combine(CentralPath, "Custom_Config"); }
        }

        [XmlIgnore()]
        public string CommonPath
        {
            get { return Path.Combine (GARLAVEXFolderPath, strCommonName); }
        }

        [XmlIgnore()]
        public string CommonConfigPath
        {
            get { return Path.Combine (CommonPath, strConfigName); }
        }

        [XmlIgnore()]
        public string ConnectorPath
        {
            get
            {
                // ConnectorName defaults to "", and Path.Combine(path, "") returns path unchanged,
                // so without a connector setting this yields just the Connectors folder.
                string path = Path.Combine(GARLAVEXFolderPath, "Connectors");
                return Path.Combine(path, ConnectorName);
            }
        }

        [XmlIgnore()]
        public string ConnectorName
        {
            get { return (string)GetSetting(SettingsNames.ConnectorName, ""); }
        }

        [XmlIgnore()]
        public bool ImportData
        {
            // The setter stores a bool, which the registry keeps as the text True or False;
            // Convert.ToBoolean parses that text back, and also accepts a DWORD written by other
            // tools.
            get { return Convert.ToBoolean(GetSetting(SettingsNames.ImportData, false)); }
            set { SaveSetting(SettingsNames.ImportData, value); }
        }

        [XmlIgnore()]
        public string ImportDataFile
        {
            get { return (string)GetSetting(SettingsNames.ImportDataFile, "ImportData.xml"); }
        }

        [XmlIgnore()]
        public bool ExportData
        {
            get { return Convert.ToBoolean(GetSetting(SettingsNames.ExportData, false)); }
            set { SaveSetting(SettingsNames.ExportData, value); }
        }

        [XmlIgnore()]
        public string ExportDataFile
        {
            get { return (string)GetSetting(SettingsNames.ExportDataFile, "ExportData.xml");  }
        }

        [XmlIgnore()]
        public string ClientPath
        {
            get { return Path.Combine(GARLAVEXFolderPath, strClientDirName); }
        }

        [XmlIgnore()]
        public string ClientConfigPath
        {
            get { return Path.Combine(ClientPath, strConfigName); }
        }

        [XmlIgnore()]
        public string MachinePath
        {
            get { return Path.Combine (GARLAVEXFolderPath, strMachineDirName); }
        }

        [XmlIgnore()]
        public string MachineConfigPath
        {
            get { return Path.Combine(MachinePath, strConfigName); }
        }

        [XmlIgnore()]
        public string MachineBinPath
        {
            get { return Path.Combine(MachinePath, "bin"); }
        }

        [XmlIgnore()]
        public string BackupPath
        {
            get { return Path.Combine(GARLAVEXFolderPath, strBackupName); }
        }

        [XmlIgnore()]
        public string BackupDatabasesPath
        {
            get { return System.IO.Path.Combine(BackupPath, "Databases"); }
        }

        [XmlIgnore()]
        public string BackupModulesPath
        {
            get { return System.IO.Path.Combine(BackupPath, "Modules"); }
        }

        [XmlIgnore()]
        public string DataPath
        {
            get { return Path.Combine(GARLAVEXFolderPath, strDataName); }
        }

        [XmlIgnore()]
        public string LogPath
        {
            get { return Path.Combine(GARLAVEXFolderPath, strLogName); }
        }

        [XmlIgnore()]
        public string InQueue
        {
            get { return Path.Combine(DataPath, strInQueueName); }
        }

        [XmlIgnore()]
        public string OutQueue
        {
            get { return Path.Combine(DataPath, strOutQueueName); }
        }

        [XmlIgnore()]
        public string SuccessPath
        {
            get { return Path.Combine(DataPath, strSuccessName); }
        }

        [XmlIgnore()]
        public string FailedPath
        {
            get { return Path.Combine(DataPath, strFailedName); }
        }

        [XmlIgnore()]
        public string ImportDataFilePath
        {
            // The import file sits next to MachineConfig.xml: with Folder C:\Root and no
            // ImportDataFile setting this is C:\Root\Machine\Config\ImportData.xml.
            get { return Path.Combine(MachineConfigPath, ImportDataFile); }
        }

        #endregion


        #region Machine Config Settings

        [XmlIgnore()]
        public Boolean HookOfflineMode
        {
           // Bypasses the cache on every read, so a change made in the registry by another process
           // is seen at once. The fallback is the offlineMode field, which yields false when the
           // value is missing.
           get { return Convert.ToBoolean(GetSetting(SettingsNames.OfflineMode, offlineMode, true)); }
           set { SaveSetting (SettingsNames.OfflineMode, value); }
        }

        // Private settings
        [XmlElement("Logging")]
        public bool Logging
        {
            get { return this.loggingEnabled; }
            set { this.loggingEnabled = value; }
        }

        [XmlElement("LoggingStackDepth")]
        public int LoggingStackDepth
        {
            get { return this.stackDepth; }
            set { this.stackDepth = value; }
        }

        [XmlElement("LogObjects")]
        public bool LogObjects
        {
            get { return this.logObjects; }
            set { this.logObjects = value; }
        }

        public bool EnableGiftCardUI
        {
            get { return this.enableGiftCardUI; }
            set { this.enableGiftCardUI = value; }
        }

        public bool BirthDateRequired
        {
            get { return this.birthDateRequired; }
            set { this.birthDateRequired = value; }
        }

        /// <summary>
        /// Requires shipping to be recorded at the time of purchase
        /// </summary>
        public bool RecordShippingAtPurchase
        {
            get { return this.recordShippingAtPurchase; }
            set { this.recordShippingAtPurchase = value; }
        }


        [XmlArray("LogEnabled"), XmlArrayItem("Log")]
        public Logging.LogCategory[] LogEnabled
        {
            get { return _logEnabled; }
            set { _logEnabled = value; }
        }

        /// <summary>
        /// Linear scan of LogEnabled; a null or empty array means no category is enabled and the
        /// result is false.
        /// </summary>
        public bool IsLogEnabled(Logging.LogCategory logCheck)
        {
            // Check to see if we have any logging enabled
            if (this.LogEnabled != null && this.LogEnabled.Length > 0)
            {
                // Find the match
                foreach (Logging.LogCategory logCurr in this.LogEnabled)
                {
                    // Check for a match
                    if (logCurr == logCheck)
                        return true;
                }
            }

            // Not found
            return false;
        }

        public bool BypassOrderValidateion
        {
            get { return this.bypassOrderValidation; }
            set { this.bypassOrderValidation = value; }
        }

        public ProxyType ProxyType
        {
            get { return this.proxyType; }
            set { this.proxyType = value; }
        }

        [XmlElement("DeleteOnSuccess")]
        public bool DeleteOnSuccess
        {
            get { return this.deleteOnSuccess; }
            set { this.deleteOnSuccess = value; }
        }

        [XmlElement("DeleteOnFailure")]
        public bool DeleteOnFailure
        {
            get { return this.deleteOnFailure; }
            set { this.deleteOnFailure = value; }
        }

        [XmlElement("BackupHour")]
        public int BackupHour
        {
            get { return this.backupHour; }
            set { this.backupHour = value; }
        }

        [XmlElement("BackupCount")]
        public int BackupCount
        {
            get { return this.backupCount; }
            set { this.backupCount = value; }
        }

        [XmlElement("BackupTimeout")]
        public int BackupTimeout
        {
            get { return this.backupTimeout; }
            set { this.backupTimeout = value; }
        }

        [XmlElement("SleepMode")]
        public bool SleepMode
        {
            get { return this.sleepMode; }
            set { this.sleepMode = value; }
        }

        [XmlElement("MaxActiveCheckins")]
        public int MaxActiveCheckins
        {
            get { return maxActiveCheckins; }
            set { maxActiveCheckins = value; }
        }

        [XmlElement()]
        public int PosCashierId
        {
            // Each per-source pair of accessors reads or writes one slot of the shared arrays,
            // which is how XmlSerializer round-trips the arrays as flat named elements while the
            // arrays themselves are XmlIgnore.
            get { return this.cashierId[(int)TransactionSource.Pos]; }
            set { this.cashierId[(int)TransactionSource.Pos] = value; }
        }

        [XmlElement()]
        public int PosRegisterId
        {
            get { return this.registerId[(int)TransactionSource.Pos]; }
            set { this.registerId[(int)TransactionSource.Pos] = value; }
        }

        [XmlElement()]
        public bool PosDepleteInventory
        {
            get { return this.depleteInventory[(int)TransactionSource.Pos]; }
            set { this.depleteInventory[(int)TransactionSource.Pos] = value; }
        }

        [XmlElement()]
        public int WebStoreCashierId
        {
            get { return this.cashierId[(int)TransactionSource.WebStore]; }
            set { this.cashierId[(int)TransactionSource.WebStore] = value; }
        }

        [XmlElement()]
        public int WebStoreRegisterId
        {
            get { return this.registerId[(int)TransactionSource.WebStore]; }
            set { this.registerId[(int)TransactionSource.WebStore] = value; }
        }

        [XmlElement()]
        public bool WebStoreDepleteInventory
        {
            get { return this.depleteInventory[(int)TransactionSource.WebStore]; }
            set { this.depleteInventory[(int)TransactionSource.WebStore] = value; }
        }

        [XmlElement()]
        public int PhoneCashierId
        {
            get { return this.cashierId[(int)TransactionSource.Phone]; }
            set { this.cashierId[(int)TransactionSource.Phone] = value; }
        }

        [XmlElement()]
        public int PhoneRegisterId
        {
            get { return this.registerId[(int)TransactionSource.Phone]; }
            set { this.registerId[(int)TransactionSource.Phone] = value; }
        }

        [XmlElement()]
        public bool PhoneDepleteInventory
        {
            get { return this.depleteInventory[(int)TransactionSource.Phone]; }
            set { this.depleteInventory[(int)TransactionSource.Phone] = value; }
        }

        [XmlElement()]
        public int KioskCashierId
        {
            get { return this.cashierId[(int)TransactionSource.Kiosk]; }
            set { this.cashierId[(int)TransactionSource.Kiosk] = value; }
        }

        [XmlElement()]
        public int KioskRegisterId
        {
            get { return this.registerId[(int)TransactionSource.Kiosk]; }
            set { this.registerId[(int)TransactionSource.Kiosk] = value; }
        }

        [XmlElement()]
        public bool KioskDepleteInventory
        {
            get { return this.depleteInventory[(int)TransactionSource.Kiosk]; }
            set { this.depleteInventory[(int)TransactionSource.Kiosk] = value; }
        }

        [XmlElement()]
        public int ClubCashierId
        {
            get { return this.cashierId[(int)TransactionSource.Club]; }
            set { this.cashierId[(int)TransactionSource.Club] = value; }
        }

        [XmlElement()]
        public int ClubRegisterId
        {
            get { return this.registerId[(int)TransactionSource.Club]; }
            set { this.registerId[(int)TransactionSource.Club] = value; }
        }

        [XmlElement()]
        public bool ClubDepleteInventory
        {
            get { return this.depleteInventory[(int)TransactionSource.Club]; }
            set { this.depleteInventory[(int)TransactionSource.Club] = value; }
        }

        [XmlElement()]
        public int EventCashierId
        {
            get { return this.cashierId[(int)TransactionSource.Event]; }
            set { this.cashierId[(int)TransactionSource.Event] = value; }
        }

        [XmlElement()]
        public int EventRegisterId
        {
            get { return this.registerId[(int)TransactionSource.Event]; }
            set { this.registerId[(int)TransactionSource.Event] = value; }
        }

        [XmlElement()]
        public bool EventDepleteInventory
        {
            get { return this.depleteInventory[(int)TransactionSource.Event]; }
            set { this.depleteInventory[(int)TransactionSource.Event] = value; }
        }

        [XmlElement()]
        public int OtherCashierId
        {
            get { return this.cashierId[(int)TransactionSource.Other]; }
            set { this.cashierId[(int)TransactionSource.Other] = value; }
        }

        [XmlElement()]
        public int OtherRegisterId
        {
            get { return this.registerId[(int)TransactionSource.Other]; }
            set { this.registerId[(int)TransactionSource.Other] = value; }
        }

        [XmlElement()]
        public bool OtherDepleteInventory
        {
            get { return this.depleteInventory[(int)TransactionSource.Other]; }
            set { this.depleteInventory[(int)TransactionSource.Other] = value; }
        }

        [XmlIgnore()]
        public int[] RegisterId
        {
            // Hands out and replaces the live array, not a copy, so edits through it show up in
            // the per-source properties and in the next SaveSettings. A replacement array must be
            // long enough for every TransactionSource index used above.
            get { return this.registerId; }
            set { this.registerId = value; }
        }

        [XmlIgnore()]
        public int[] CashierId
        {

            get { return this.cashierId; }
            set { this.cashierId = value; }
        }

        [XmlIgnore()]
        public bool[] DepleteInventory
        {
            get { return this.depleteInventory; }
            set { this.depleteInventory = value; }
        }

        [XmlElement("LoggerDaysToKeep")]
        public int LoggerDaysToKeep
        {
            get { return loggerDaysToKeep; }
            set
            {
                // Negative values are clamped to 0, so -5 is stored as 0 while 0 and above are
                // kept.
                if (value >= 0)
                {
                    loggerDaysToKeep = value;
                }
                else
                {
                    loggerDaysToKeep = 0;
                }
            }
        }

        [XmlElement()]
        public bool MultipleGiftCards
        {
            get { return this.multipleGiftCards; }
            set { this.multipleGiftCards = value;  }
        }

        [XmlElement()]
        public bool EnableGiftCardSupport
        {
            get { return this.enableGiftCardSupport; }
            set { this. enableGiftCardSupport = value; }
        }

        [XmlIgnore()]
        public string MachineConfigFile
        {
            get
            {
                // With Folder C:\Root this yields C:\Root\Machine\Config\MachineConfig.xml, the
                // same file CreateSettings loads and the watcher observes.
                return System.IO.Path.Combine(this.MachineConfigPath,
                  MachineConfig.MachineConfigName);
            }
        }

        #endregion

        #region Methods

        private void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parents, so creating Central\Common_Bin
        /// brings Central into existence as well.
        /// </summary>
        private void CreateDirectories()
        {
            CreateDirectory(this.GARLAVEXFolderPath);
            CreateDirectory(this.CentralCommonBinPath);
            CreateDirectory(this.CentralClientBinPath);
            CreateDirectory(this.CentralCustomBinPath);
            CreateDirectory(this.CommonConfigPath);
            CreateDirectory(this.ClientConfigPath);
            CreateDirectory(this.MachineConfigPath);
        }

        /// <summary>
        /// Saves the application configuration to disk overwriting any
        /// existing settings.
        /// </summary>
        public void SaveSettings()
        {
            // Overwrites the XML with every serializable property. When this instance's
            // MachineConfigFile lies in the watched folder, the write fires the watcher, clears
            // the cached instance, and the next Current reloads this file.
            Serialize.CreateFile(this.MachineConfigFile, this, typeof(MachineConfig));
        }

        /// <summary>
        /// Installs all settings, including the settings in all support
        /// components.
        /// </summary>
        public void InstallSettings()
        {
            // Save our database configuration settings
            if (_dbConfig != null)
                _dbConfig.SaveDatabaseKeys(regPathGARLAVEXRoot);
        }

        /// <summary>
        /// Builds a fresh configuration. If the XML exists and deserializes, that object is used.
        /// If reading fails, the error is logged, the file is deleted and defaults are used. In
        /// every case the base folders are then created.
        /// </summary>
        public static MachineConfig CreateSettings()
        {
            // Check to see if we have a file
            MachineConfig goodConfig = null;
            // Throwaway instance whose only job is to supply MachineConfigFile; XML loading must
            // go through XmlSerializer, which creates its own object.
            MachineConfig config = new MachineConfig();

            string mcfgFile = config.MachineConfigFile;
            if (!string.IsNullOrEmpty(mcfgFile) && File.Exists(mcfgFile))
            {
                try
                {
                    // Load the config from disk
                    object machine_config;
                    // XmlSerializer calls the parameterless constructor, so arrays, the settings
                    // cache and default field values exist before the file's elements are applied.
                    Serialize.ReadFile(mcfgFile, out machine_config, typeof(MachineConfig));
                    goodConfig = (MachineConfig)machine_config;
                }
                catch (Exception e)
                {
                    // A corrupt or unreadable file is not fatal: the caller still gets a
                    // configuration, built from defaults.
                    Logger.LogEvent (LogEventType.Error,
                       "CMachineConfig.CreateSettings", e);

                    // remove this file.
                    try
                    {
                        // Removing the unreadable file means the next call starts from defaults
                        // instead of failing again; any error from the delete is swallowed so
                        // defaults are still returned.
                        File.Delete(mcfgFile);
                    }
                    catch { ; }
                }
            }

            // No config
            if (goodConfig == null)
                goodConfig = new MachineConfig();

            // Create any necessary directories.
            goodConfig.CreateDirectories();

            // Returned without caching; only the Current getter stores it in the static instance
            // field.
            return goodConfig;
        }

        #endregion

    }

    #endregion

}
