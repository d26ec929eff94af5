/*
 * Turns a list of entities into a DataSet that a grid can bind to. The DataSet holds one table
 * with one column per named property and one row per non-null entity. Each cell is read through
 * the entity's GetNamespaceProperty, using the key "EntityName.Property". The EntitiesToDataSet
 * overloads all funnel into ConvertToDataSet, and GetEntitiesList converts an arbitrary object
 * into an enumerable entity list.
 */
using System;
using System.Collections;
using System.Data;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework
{
    /// <summary>
    /// Global support routines for Entities
    /// </summary>
    /// <exclude/>
    public static class EntitySupport
    {
        #region Constants

        /// <summary>
        /// Builds the namespaced key. Example: entity name "Device" and property "Status" give
        /// "Device.Status".
        /// </summary>
        private const string NamespaceFormat = "{0}.{1}";

        #endregion

        #region Public Methods

        /// <summary>
        /// Converts the public properties of a list of entities into a dataset, which can then be bound to a data grid.
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="properties">Name of the properties</param>
        /// <returns></returns>
        public static DataSet EntitiesToDataSet(ArrayList entities, string[] properties)
        {
            DataSet dataSet = ConvertToDataSet(entities, properties, null, null);
            return dataSet;
        }

        public static DataSet EntitiesToDataSet(ArrayList entities, string[] properties, string[] columnNames)
        {
            DataSet dataSet = ConvertToDataSet(entities, properties, columnNames, null);
            return dataSet;
        }

        public static DataSet EntitiesToDataSet(ArrayList entities, string[] properties, System.Type[] colTypes)
        {
            DataSet dataSet = ConvertToDataSet(entities, properties, null, colTypes);
            return dataSet;
        }

        /// <summary>
        /// Returns null when properties is null or entities is null. Missing column names default
        /// to the property names. A colTypes array of the wrong length is logged and discarded, so
        /// every column is left untyped rather than given mismatched types.
        /// </summary>
        public static DataSet ConvertToDataSet(System.Collections.IEnumerable entities, string[] properties, string[] columnNames, System.Type[] colTypes)
        {
            DataSet dataSet = null;

            if (properties == null)
            {
                return dataSet;
            }

            if (columnNames == null)
            {
                columnNames = properties;
            }

            if (colTypes != null && properties.Length != colTypes.Length)
            {
                Logger.LogError(LogCategory.Entity, 
                    "EntitySupport.ConvertToDataSet", 
                    "Properties Length {0} does not match Column Types Length {1}!", 
                    properties.Length, colTypes.Length);
                colTypes = null;
            }

            // Create the table and columns
            if (entities != null)
            {
                dataSet = new DataSet();
                DataTable dataTable = new DataTable();
                dataSet.Tables.Add(dataTable);
                int i = 0;
                // i advances for every name, including blank ones, so colTypes[i] stays aligned
                // with the property at the same position. Blank names produce no column.
                foreach (string prop in columnNames)
                {
                    if (prop != null && prop.Length > 0)
                    {
                        if (colTypes != null && colTypes[i] != null)
                        {
                            dataTable.Columns.Add(prop, colTypes[i]);
                        }
                        else
                        {
                            dataTable.Columns.Add(prop);
                        }
                    }
                    i++;
                }

                // Now loop through the entities and add the rows to the table
                foreach (Entity entity in entities)
                {
                    if (entity != null)
                    {
                        DataRow rowdata = dataTable.NewRow();
                        dataTable.Rows.Add(rowdata);

                        for (int index = 0; index < properties.Length; index++)
                        {
                            string property = properties[index];
                            // The value goes into the column at the same position in columnNames,
                            // so the two arrays must line up index by index. Example: properties
                            // {"Status","Hardware"} with columnNames {"State","HW"} puts Status
                            // into State.
                            if (property != null && property.Length > 0)
                            {
                                string propNamespaced = String.Format(NamespaceFormat, entity.EntityName,
                                                                      property);
                                rowdata[columnNames[index]] = entity.GetNamespaceProperty(propNamespaced);
                            }
                        }
                    }
                }
            }

            return dataSet;
        }

        /// <summary>
        /// Exact type checks come first, then any IList is accepted. Null or any other type yields
        /// null, so callers must check the result.
        /// </summary>
        public static IEnumerable GetEntitiesList(Object objData)
        {
            IEnumerable entities = null;

            if (objData != null)
            {
                if (objData.GetType() == typeof(EntityCollection) == true)
                {
                    entities = (EntityCollection)objData;
                }
                else if (objData.GetType() == typeof(ArrayList) == true)
                {
                    entities = (ArrayList)objData;
                }
                else if (objData is IList)
                {
                    entities = (IList)objData;
                }
            }

            return entities;
        }

        #endregion
    }
}
