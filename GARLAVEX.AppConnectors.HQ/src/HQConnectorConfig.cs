/*
 * Holds the HQ connector settings, read from an XML file in the connector folder and cached in a
 * static instance. Current reads the file through CreateSettings on first use and keeps the
 * result. A file watcher set up in the static constructor clears the cache when the file changes
 * or is created, so the next read of Current loads it again. SaveSettings writes an instance back
 * to the same path.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Serialization;

namespace GARLAVEX.AppConnectors.HQ
{
    [XmlRoot("HQConfiguration", Namespace=HQConnectorConfig.XmlNamespace)]
    [XmlType("HQConfiguration")]
    public class HQConnectorConfig
    {
        public const string XmlNamespace = "http://www.retailconnector.example/2008/1/HQConfig";
        private const string ConfigName = "HQConfig.xml";

        static HQConnectorConfig()
        {
            // The watcher filters on the single config file name inside the connector folder, so
            // changes to other files do not clear the cache.
            _watcher = new FileSystemWatcher(MachineConfig.Current.ConnectorPath, HQConnectorConfig.ConfigName);
            _watcher.Changed += new FileSystemEventHandler(OnFileChanged);
            _watcher.Created += new FileSystemEventHandler(OnFileChanged);
            _watcher.EnableRaisingEvents = true;
        }

        private static void OnFileChanged(Object source, FileSystemEventArgs e)
        {
            // Only the cache is dropped here; the file is reread lazily on the next Current access
            // rather than in this event handler.
            _instance = null;
        }

        private static FileSystemWatcher _watcher;
        private static HQConnectorConfig _instance;

        private int _taxStoreId;
        private int _priceStoreId;

        private List<int> _inventoryStoreList;
        /// <summary>
        /// Defaults to true, so a missing file or an XML document without this element keeps all
        /// stores included.
        /// </summary>
        private bool _inventoryAllStores = true;

        public HQConnectorConfig()
        {
            // The list is created here so a default instance has an empty list rather than null.
            _inventoryStoreList = new List<int>();
        }

        public static HQConnectorConfig Current
        {
            get
            {
                // The field is copied to a local once, so a concurrent reset by OnFileChanged
                // cannot make this getter return null.
                HQConnectorConfig current = _instance;
                if (current == null)
                {
                    current = CreateSettings();
                    _instance = current;
                }
                return current;
            }
        }

        public int TaxStoreId
        {
            get { return _taxStoreId; }
            set { _taxStoreId = value; }
        }

        public int PriceStoreId
        {
            get { return _priceStoreId; }
            set { _priceStoreId = value; }
        }

        [XmlArray]
        [XmlArrayItem("StoreId")]
        public List<int> InventoryStoreList
        {
            get { return _inventoryStoreList; }
            set { _inventoryStoreList = value; }
        }

        public bool InventoryAllStores
        {
            get { return _inventoryAllStores; }
            set { _inventoryAllStores = value; }
        }

        [XmlIgnore]
        public string HQConfigFile
        {
            get { return Path.Combine(MachineConfig.Current.ConnectorPath, ConfigName); }
        }

        public void SaveSettings()
        {
            Serialize.CreateFile(HQConfigFile, this, typeof(HQConnectorConfig));
        }

        public static HQConnectorConfig CreateSettings()
        {
            HQConnectorConfig ret = null;

            HQConnectorConfig config = new HQConnectorConfig();
            string file = config.HQConfigFile;
            // When the file is missing, or reading it throws (the error is logged), the fallback
            // below returns defaults: zero store ids, an empty list and all stores included.
            if (!String.IsNullOrEmpty(file) && File.Exists(file))
            {
                try
                {
                    object obj;
                    Serialize.ReadFile(file, out obj, typeof(HQConnectorConfig));
                    ret = (HQConnectorConfig)obj;
                }
                catch (System.Exception e)
                {
                    Logger.LogEvent(LogEventType.Error, "HQConnectorConfig.CreateSettings", e);
                }
            }
            if (ret == null)
            {
                ret = new HQConnectorConfig();
            }

            return ret;
        }

        /// <summary>
        /// Checks only the explicit list and ignores InventoryAllStores; with a list of {2, 5},
        /// store 5 gives true, store 3 false, and an empty list always gives false.
        /// </summary>
        public bool IsStoreInventoryIncluded(int storeId)
        {
            foreach (int storeOnList in InventoryStoreList)
            {
                if (storeId == storeOnList)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
