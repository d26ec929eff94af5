/*
 * Holds one table's definition: name, type, columns, key column, indexes and join settings.
 * BuildTables walks the table configuration and either reuses a table the global table library
 * already knows or creates a new one. It then adds columns and indexes from the definition and
 * throws when a column name or an index already exists. Fields and Indexes create their lists on
 * first read, and the build methods depend on that.
 */
using System;
using System.Collections.Generic;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.DB
{
	public class DBTable
	{
		private string tableName;
		private string alias;
		private JoinType _joinType;
		private string _joinClause;
		private DBField keyField;
		private TableType tableType;
		private List<DBField> dbFields;
		private List<DBIndex> indexes;

		/// <summary>
		/// A null or empty name is rejected with ArgumentNullException.
		/// </summary>
		public DBTable(string tableName, TableType tableType)
		{
			if (string.IsNullOrEmpty(tableName))
			{
				throw new ArgumentNullException("tableName");
			}
			this.tableName = tableName;
			this.tableType = tableType;
		}

		public TableType TableType
		{
			get { return tableType; }
		}

		public string Name
		{
			get { return tableName; }
		}

		public string Alias
		{
			get { return alias; }
			set { alias = value; }
		}

		public JoinType JoinType
		{
			get { return _joinType; }
			set { _joinType = value; }
		}

		public string JoinClause
		{
			get { return _joinClause; }
			set { _joinClause = value; }
		}

		public DBField Key
		{
			get { return keyField; }
			set { keyField = value; }
		}

		public List<DBField> Fields
		{
			get 
			{
				if (dbFields == null)
				{
					dbFields = new List<DBField>();
				}
				return dbFields; 
			}
		}

		public List<DBIndex> Indexes
		{
			get 
			{
				if (indexes == null)
				{
					indexes = new List<DBIndex>();
				}
				return indexes; 
			}
		}

		/// <summary>
		/// A table already in the global library is merged in place when its TableType matches, and
		/// it is not added to dbTables. When the types differ, the table is logged and skipped.
		/// Only newly created tables are appended to dbTables.
		/// </summary>
		public static void BuildTables(List<DBTable> dbTables, TableConfiguration tableConfiguration)
		{
			if (dbTables == null)
			{
				throw new ArgumentNullException("dbTables");
			}
			if (tableConfiguration == null)
			{
				throw new ArgumentNullException("tableConfiguration");
			}
			foreach (TableDefinition tableDef in tableConfiguration.Tables)
			{
				if (tableDef != null)
				{
					DBTable table = GlobalRegistry.AppConnector.TableLibrary.FindTable(tableDef.Name);
					if (table != null)
					{
						if (table.TableType != tableDef.Type)
						{
							Logger.LogError(LogCategory.DB, "DBTable.BuildTables", "Cannot merge table '{0}'  Source and destination table types do not match.", tableDef.Name);
							continue;
						}
					}
					else
					{
						table = new DBTable(tableDef.Name, tableDef.Type);
						dbTables.Add(table);
					}
					table.BuildFields(tableDef.Fields);
					table.BuildIndexes(tableDef.Indexes);
				}
			}
		}

		/// <summary>
		/// Each new index is compared against every index so far, including ones added earlier in
		/// this same loop. On a match it throws, and the indexes added before it stay in place.
		/// </summary>
		private void BuildIndexes(List<IndexDefinition> indexes)
		{
			foreach (IndexDefinition index in indexes)
			{
				// See if the index exists already

				DBIndex newIndex = new DBIndex(index);
				foreach (DBIndex toCompare in Indexes)
				{
					if (newIndex.Equals(toCompare))
					{
						string exceptionMessage = string.Format("Cannot create index [{0}].[{1}].  Index already exists", Name, newIndex.Name);
						Logger.LogError(LogCategory.DB, "DBTable.BuildIndexes", exceptionMessage);
						throw new VSFException(VSFLayer.Platform, exceptionMessage);
					}
				}
                
				Indexes.Add(newIndex);
			}
		}

		private void BuildFields(List<FieldDefinition> fields)
		{
			foreach (FieldDefinition field in fields)
			{
				// create field.
				DBField newField = DBField.CreateField(field.Type, field.Name, field.Required, field.Default, field.NullValue, field.Length, field.Precision, field.Scale);

				// See if the field exists already
				DBField existingField = FindField(field.Name);
				if (existingField != null)
				{
					string exceptionMessage = string.Format("Cannot add column [{0}] to table [{1}].  Column already exists", field.Name, Name);
					Logger.LogError(LogCategory.DB, "DBTable.BuildFields", exceptionMessage);
					throw new VSFException(VSFLayer.Platform, exceptionMessage);
				}
				// Writing to dbFields directly works because FindField has just read Fields, which
				// created the list.
				dbFields.Add(newField);

				// The first column becomes the key, and any later Key-typed column replaces it.
				// For example, Name:String, Id:Key, Qty:Int leaves Id as the key. With no
				// Key-typed column, the first column stays the key.
				if (this.Key == null || newField.DBFieldType.FieldType == FieldType.Key)
				{
					this.Key = newField;
				}
			}
		}

		/// <summary>
		/// Compares names ignoring case and returns the first match, or null when there is none.
		/// </summary>
		public DBField FindField(string fieldName)
		{
			foreach (DBField dbField in Fields)
			{
				if (String.Compare(dbField.Name, fieldName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return dbField;
				}
			}
			return null;
		}

		
	}
}
