using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GARLAVEX.RetailFramework.Services.Import
{
    /// <summary>
    /// Import property
    /// </summary>
    public class ImportProperty
    {
        private string _property;
        private object _value;

        /// <summary>
        /// Property/Value pair for an import denotes the property name and value
        /// for the property.
        /// </summary>
        public ImportProperty(string property, object value)
        {
            _property = property;
            _value = value;
        }

        /// <summary>
        /// Name of the property
        /// </summary>
        public string Name
        {
            get
            {
                return _property;
            }
        }

        /// <summary>
        /// Value of the propery
        /// </summary>
        public object Value
        {
            get
            {
                return _value;
            }
        }
    }

    /// <summary>
    /// List of import properties
    /// </summary>
    public class ImportPropertyList
    {
        private List<ImportProperty> _list;
        private ImportColumn[] _maps;
        
        /// <summary>
        /// Constructor
        /// </summary>
		public ImportPropertyList(ImportColumn[] maps)
        {
            _maps = maps;
            _list = new List<ImportProperty>();
        }

        /// <summary>
        /// Processes an import row
        /// </summary>
        public void ProcessRow(ArrayList rgFields)
        {
            try
            {
                _list.Clear();

                object val;
                Type t;

                foreach (ImportColumn map in _maps)
                {
                    // Raw column value; a column the file does not have reads as null
                    val = (map.Position >= 0 && map.Position < rgFields.Count) ? rgFields[map.Position] : null;

                    // Process RegEx replace instructions
                    if (map.ImportReplaceList != null && val != null)
                    {
                        foreach (ImportRegExReplace replace in map.ImportReplaceList)
                        {
                            val = Regex.Replace(val.ToString(), replace.Expression, replace.Value);
                        }
                    }

                    // Process data types
                    if (map.Type != null)
                    {
                        t = Type.GetType(map.Type);
                        val = LocalDataImport.ConvertType(val, t);
                    }

                    _list.Add(new ImportProperty(map.Name, val));
                }
            }
            catch (Exception ex)
            {
                throw new VSFApplicationException("Unable to process row.", ex);
            }
        }

        public object GetPropertyValue(string propertyName)
        {
            object val = null;

            foreach (ImportProperty prop in _list)
            {
                if (prop.Name == propertyName)
                {
                    val = prop.Value;
                    break;
                }
            }

            return val;
        }
    }
}
