/*
 * Defines XML-serializable classes for stored procedure and table mapping configuration and loads
 * them from files. A StoredProcConfiguration holds StoredProcDefinition entries. Each entry has a
 * Name attribute, a Procedure element and a list of StoredParmDefinition parameters, whose name,
 * type, length and direction are all read from attributes. TableConfiguration holds a DBVersion
 * and a list of TableDefinition entries. Both static readers hand the path and target type to
 * Serialize.ReadFile and cast the result; on any exception they log it and rethrow.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using System.Xml.Serialization;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Serialization;

namespace GARLAVEX.RetailFramework.DB
{
    [XmlRoot("StoredProcConfig", Namespace = StoredProcConfiguration.XmlNamespace)]
    [XmlType("StoredProcConfig")]
    public class StoredProcConfiguration
    {
        /// <summary>
        /// The XmlRoot attribute above refers to this constant, so the root StoredProcConfig
        /// element must be in this namespace to be read.
        /// </summary>
        public const string XmlNamespace = "http://www.retailvendor.example/2005/1/StoredProcs";
        [XmlArray("StoredProcs")]
        [XmlArrayItem("StoredProc")]
        public StoredProcDefinition[] StoredProcs;

        // Static functions ///////////////////////////////////////////////////////
        public static StoredProcConfiguration ReadStoredProcConfiguration( string path)
        {
            // A null path throws ArgumentNullException, while an empty or whitespace-only path
            // such as "  " throws ArgumentException below.
            if (path == null)
                throw new ArgumentNullException("path");

            if (path.Trim().Length == 0)
                throw new ArgumentException("path");

            try
            {
                object objStoredProcConfiguration;
                Serialize.ReadFile(path, out objStoredProcConfiguration, typeof(StoredProcConfiguration));
                // With "as", a result that is not a StoredProcConfiguration comes back as null
                // instead of throwing.
                return (objStoredProcConfiguration as StoredProcConfiguration);
            }
            catch (System.Exception ex)
            {
                Logger.LogError(LogCategory.DB, "StoredProcConfiguration.ReadStoredProcConfiguration",
                    "Error reading StoredProc config file.  Exception={0}", ex.Message);
                // A bare throw rethrows the same exception with its original stack trace once the
                // message is logged.
                throw;
            }
        }
    }

    [XmlType("StoredProc")]
    public class StoredProcDefinition
    {
        private string _name;
        private string _procedure;

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlElement("Procedure")]
        public string Procedure
        {
            get { return _procedure; }
            set { _procedure = value; }
        }

        /// <summary>
        /// In the XML, a Parameters element wraps one Parameter element per entry.
        /// </summary>
        [XmlArray("Parameters")]
        [XmlArrayItem("Parameter")]
        public StoredParmDefinition[] Parameters;
    }

    [XmlType("Parameter")]
    public class StoredParmDefinition
    {
        private string _name;
        private FieldType _fieldType;
        private int _length;
        private StoredParmDirection _parmDirection;

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlAttribute("Type")]
        public FieldType FieldType
        {
            get { return _fieldType; }
            set { _fieldType = value; }
        }

        /// <summary>
        /// If the Length attribute is absent, the serializer leaves this at the int default of 0.
        /// </summary>
        [XmlAttribute("Length")]
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        [XmlAttribute("Direction")]
        public StoredParmDirection ParmDirection
        {
            get { return _parmDirection; }
            set { _parmDirection = value; }
        }
    }

    [XmlType("TableConfig")]
    [XmlRoot("TableConfig", Namespace = TableConfiguration.XmlNamespace)]
    public class TableConfiguration
    {
        public const string XmlNamespace = "http://www.retailvendor.example/2005/1/TableMap";

        public string DBVersion;

        /// <summary>
        /// This is filled lazily by Tables, so callers always get a list, never null.
        /// </summary>
        private List<TableDefinition> tableList;

        [XmlArray("Tables")]
        [XmlArrayItem("Table")]
        public List<TableDefinition> Tables
        {
            // The property has only a getter, so the serializer adds the Table items to the list
            // returned here.
            get
            {
                if (tableList == null)
                    tableList = new List<TableDefinition>();
                return tableList;
            }
        }

        // Static functions ///////////////////////////////////////////////////////
        public static TableConfiguration ReadTableConfiguration(string path)
        {
            // This reader rejects only a null path; any other string goes straight to
            // Serialize.ReadFile.
            if (path == null)
                throw new ArgumentNullException("path");

            try
            {
                object objTableConfiguration;
                Serialize.ReadFile(path, out objTableConfiguration, typeof(TableConfiguration));
                return (objTableConfiguration as TableConfiguration);
            }
            catch (System.Exception ex)
            {
                Logger.LogError(LogCategory.DB, "TableConfiguration.ReadTableConfiguration",
                    "Error reading table configuration.  Exception={0}", ex.Message);
                throw;
            }
        }
    }

    /// <summary>
    /// Holds the column-name strings as internal constants, so every lookup by these names uses one
    /// spelling.
    /// </summary>
    class SchemaColumns
    {
        public const string ColumnName = "ColumnName";
        public const string ColumnSize = "ColumnSize";
        public const string DataType = "DataType";
        public const string ProviderType = "ProviderType";
        public const string AllowDBNull = "AllowDBNull";
        public const string IsIdentity = "IsIdentity";
        public const string DefaultValue = "DefaultValue";
        public const string NumericPrecision = "NumericPrecision";
        public const string NumericScale = "NumericScale";
    }
}
