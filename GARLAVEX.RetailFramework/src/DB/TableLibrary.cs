/*
 * Brings SQL Server tables into line with table definitions read from a common definition file and
 * an optional client copy of the same file. The definitions are loaded once into static state
 * shared by every instance, and a reset reloads them. UpdateTables walks that list. Owned tables
 * are either created, or updated by dropping their IEVT_ indexes, altering changed columns, adding
 * missing ones, dropping undefined ones and then recreating the indexes. All other tables are only
 * compared with their definitions. Every statement is built as SQL text and run through
 * DataAccess.
 */
using System;
using System.IO;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;

using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.DB
{
    //==========================================================================
    /// <summary>
    ///  Utility class for building/managing database tables.
    /// </summary>
    public class TableLibrary
    {
        /// <summary>
        /// Passes false, so the definitions already loaded are reused and the files are read only
        /// if nothing has been loaded yet.
        /// </summary>
        public TableLibrary(string definitionFile) : this(definitionFile, false)
        {
        }

        /// <summary>
        /// The file name is written to a static field before loading. The last instance constructed
        /// therefore decides which file any later reset reads, even though an instance built
        /// without a reset never rereads it.
        /// </summary>
        public TableLibrary(string definitionFile, bool fResetConfigurations)
        {
            _definitionFile = definitionFile;
            InitTableLibrary(fResetConfigurations);
        }
        
        //----------------------------------------------------------
        /// <summary>
        /// Gets the list of Tables that belong to this object.
        /// This is static, because the tables are shared
        /// across all instances built with the same configuration file.
        /// </summary>
        public List<DBTable> Tables
        {
            get
            {
                // Returns the shared static list, so all instances see the same DBTable objects,
                // and a later reset replaces the list for everyone.
                return dbTables;
            }
        }
        //----------------------------------------------------------
        /// <summary>
        /// Gets the common database version.
        /// </summary>
        public string CommonDBVersion
        {
            get { return _commonDBVersion; }
        }
        //----------------------------------------------------------
        /// <summary>
        /// Gets the client database version.
        /// </summary>
        public string ClientDBVersion
        {
            get { return _clientDBVersion; }
        }
        //----------------------------------------------------------
        public static void InitTableLibrary(bool fResetConfigurations)
        {
            // A reset always rereads both files. Otherwise the files are read only when no list
            // has been built yet.
            if (fResetConfigurations)
                ReadTableConfigurations();
            else
                OpenTableConfigurations();
        }
        //----------------------------------------------------------
        public static void ReadTableConfigurations()
        {
            // Load Common Tables
            string filename = Path.Combine
            (
                MachineConfig.Current.ConnectorPath,
                _definitionFile
            );
            // The common definition file comes from ConnectorPath. When the read yields null, the
            // common version keeps its previous value, which starts as "0".
            TableConfiguration config = TableConfiguration.ReadTableConfiguration(filename);
            
            // Set Common DB Version
            if (config != null)
                _commonDBVersion = config.DBVersion;

            // Build Table Metadata
            dbTables = new List<DBTable>();
            // A fresh list replaces any earlier one, so a reset drops previously loaded tables.
            // Common tables are built into it first.
            DBTable.BuildTables(dbTables, config);

            // The client file has the same name but lives under ClientConfigPath. It is optional,
            // and without it the client version stays as it was.
            filename = Path.Combine
            (
                MachineConfig.Current.ClientConfigPath,
                _definitionFile
            );
            if (File.Exists(filename))
            {
                config = TableConfiguration.ReadTableConfiguration(filename);
                if (config != null)
                {
                    _clientDBVersion = config.DBVersion;
                    // Client definitions are built into the same list after the common ones, so
                    // FindTable and UpdateTables see them later in the order.
                    DBTable.BuildTables(dbTables, config);

                }
            }
        }
        //----------------------------------------------------------
        public bool TableExists(DBTable table)
        {
            using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
            {
                // object_id resolves the name only when an object by that name exists. Otherwise
                // the where clause matches nothing and no row comes back.
                string query = string.Format("select 1 from sysobjects WHERE id=object_id('{0}')", table.Name);
                object value = da.ExecuteScalar(query);
                da.Complete();

                // Any returned value counts as existence. A missing row leaves value null and
                // gives false.
                return (value != null);
            }
        }
        //----------------------------------------------------------
        /// <summary>
        /// Initialize the local database to support all tables. This method will create any tables that are
        /// missing and will remove tables that are obsolete.
        /// </summary>
        public bool UpdateTables()
        {
            // Starts true and only ever turns false, so a failing table does not stop the
            // remaining tables from being processed.
            bool result = true;

            foreach (DBTable table in dbTables)
            {
                // Process only our own tables...
                if (table.TableType != TableType.GARLAVEX)
                {
                    // Do Verify here..
                    if (!VerifyTableIntegrity(table))
                    {
                        result = false;
                        continue;
                    }
                    // Tables whose TableType is not the owned type are never created or altered,
                    // only compared. A missing one is reported as a failure.
                    continue;
                }

                // Owned tables are updated in place when present and created from scratch
                // otherwise.
                if (TableExists(table))
                {
                    if (!UpdateTable(table))
                        result = false;
                }
                else
                {
                    if (!CreateTable(table))
                        result = false;
                }
            }

            return result;
        }
        //----------------------------------------------------------
        /// <summary>
        ///  Find a table by name in the current library.
        /// </summary>
        public DBTable FindTable(string tableName)
        {
            // Returns null both when the definitions were never loaded and when they produced no
            // tables.
            if (dbTables == null || dbTables.Count == 0) return null;

            // Matching ignores case. If two definitions share a name, the one earlier in the list,
            // common before client, is returned.
            foreach (DBTable table in dbTables)
                if (string.Compare(tableName, table.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    return (table);

            return null;
        }
        //----------------------------------------------------------
        /// <summary>
        /// This singleton will be initialized when the object is first constructed.  Loading
        /// a preconfigured file or a file defined by the merchant.
        /// </summary>
        protected static void OpenTableConfigurations()
        {
            // load up the configuration file
            if (dbTables == null)
                ReadTableConfigurations();
        }

        //----------------------------------------------------------
        /// <summary>
        /// Build up a Create Table statement based up our static table definition.
        /// </summary>
        private bool CreateTable(DBTable table)
        {
            bool result = true;

            Logger.LogNotice(LogCategory.DB, "Creating Table [{0}]", table.Name);

            try
            {
                using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
                {
                    StringBuilder builder = new StringBuilder();
                    // The table name goes in unbracketed. Columns are appended after the opening
                    // parenthesis.
                    builder.AppendFormat("CREATE TABLE [dbo].{0} ( ", table.Name);

                    for (int i = 0; i < table.Fields.Count; i++)
                    {
                        // A comma goes before every column except the first. For three fields this
                        // gives " A int, B int, C int" inside the parentheses.
                        if (i > 0)
                            builder.Append(",");
                        DBField field = (DBField)table.Fields[i];

                        // CreateTable and AddColumn share the same column fragment, so a column is
                        // defined identically whether it comes from a new table or is added to an
                        // existing one.
                        AppendColumnCreateSql(builder, field);
                    }

                    builder.Append(" ) ON [PRIMARY]");
                    da.Execute(builder.ToString());
                    da.Complete();

                    // Indexes are created only after the CREATE TABLE has been executed and
                    // completed, because they need the table to exist.
                    CreateTableIndexes(table);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in index creation, returns false. If the table itself was
                // created, the next run finds it and goes through UpdateTable instead.
                result = false;
                Logger.LogError(LogCategory.DB, "TableBuilder.UpdateTables", "Table [{0}] Update Failed.  Reason={1}", table.Name, ex.Message);
            }

            return result;
        }
        //----------------------------------------------------------
        private void DropTable(DBTable table)
        {
            // The table name is bracketed and the schema is fixed to dbo.
            string query = string.Format("DROP TABLE [dbo].[{0}];", table.Name);

            using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
            {
                da.Execute(query);
                da.Complete();
            }
        }

        //----------------------------------------------------------
        /// <summary>
        /// Returns the SQL default constraint value if a default value was
        /// specified on the field.
        /// </summary>
        /// <param name="field">The DBField to build the value for.</param>
        /// <returns>System.String - can return null if no default value was specified.</returns>
        private string GetSqlDefaultConstraint(DBField field)
        {
            // Null means no default clause is emitted.
            string sDefaultValue = null;

            // An explicit default takes precedence over the implicit one given to required fields.
            if (field.DefaultValue != null)
            {
                string rawDefaultValue = field.DefaultValue.ToString();
                switch (field.DBFieldType.FieldType)
                {
                    case FieldType.Boolean:
                    case FieldType.Int:
                    case FieldType.Byte:
                    case FieldType.Short:
                    case FieldType.Long:
                    case FieldType.Float:
                    case FieldType.Double:
                    case FieldType.Money:
                        // Numeric-style types use the value's text unquoted. A default of 5
                        // becomes 5.
                        sDefaultValue = rawDefaultValue;
                        break;
                    case FieldType.String:
                    case FieldType.Text:
                    case FieldType.FixedString:
                    case FieldType.AnsiString:
                    case FieldType.Date:
                        // Text and date types are wrapped in single quotes. A default of abc
                        // becomes 'abc'. Types not listed here get no default.
                        sDefaultValue = '\'' + rawDefaultValue + '\'';
                        break;
                }
            }
            else if (field.Required)
            {
                // A required field without an explicit default gets a neutral one. This lets a NOT
                // NULL column be added to a table that already has rows, because SQL Server fills
                // existing rows with the default.
                switch (field.DBFieldType.FieldType)
                {
                    case FieldType.Boolean:
                    case FieldType.Int:
                    case FieldType.Byte:
                    case FieldType.Short:
                    case FieldType.Long:
                    case FieldType.Float:
                    case FieldType.Double:
                    case FieldType.Money:
                        // Every numeric-style required field, Boolean included, defaults to 0.
                        sDefaultValue = "0";
                        break;
                    case FieldType.String:
                    case FieldType.Text:
                    case FieldType.FixedString:
                    case FieldType.AnsiString:
                        sDefaultValue = "''";
                        break;
                    case FieldType.Date:
                        // Required dates default to the server's current time, not a fixed
                        // literal.
                        sDefaultValue = "GETDATE()";
                        break;
                }
            }
            // Field types outside both switches, such as Key, return null even when required.
            return sDefaultValue;
        }
        //----------------------------------------------------------
        /// <summary>
        /// This method will validate the current table structure against the schema 
        /// definition in this object.  It is used to verify that company-store settings
        /// do not diverge from the common schema.
        /// </summary>
        private bool VerifyTableIntegrity(DBTable table)
        {
            Logger.LogNotice(LogCategory.DB, "Verifying Table Integrity for Table [{0}]", table.Name);

            // A non-owned table that is missing counts as a failure, because this path never
            // creates tables.
            if (!TableExists(table))
            {
                Logger.LogError(LogCategory.DB, "TableLibrary.VerifyTableIntegrity", "Table [{0}] does not exist.", table.Name);
                return false;
            }

            bool result = true;

            DataTable tableSchema = null;
            using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
            {
                // The schema rows are read through GetSchemaTable, and each row is expected to
                // carry a ColumnName value.
                tableSchema = da.GetSchemaTable(table.Name);
                da.Complete();
            }

            List<DBField> verified = new List<DBField>();

            foreach (DataRow row in tableSchema.Rows)
            {
                string columnName = (string)row["ColumnName"];

                // Database columns with no matching definition are ignored here. Extra columns do
                // not fail verification.
                DBField field = table.FindField(columnName);
                if (field != null)
                {
                    DBField dbField = DBField.CreateDatabaseField(row);
                    // A mismatch marks the table as failed, but checking continues so that every
                    // column is compared.
                    if (!field.Compare(dbField))
                        result = false;

                    verified.Add(field);
                }
            }

            // Any defined field that no database column matched is missing from the table and is
            // logged as a warning.
            foreach (DBField field in table.Fields)
            {
                if (!verified.Contains(field))
                {
                    result = false;
                    Logger.LogWarning(LogCategory.DB, "DBTable.VerifyTableIntegrity", "Field [{0}] not found in table [{1}]", field.Name, table.Name);
                }
            }

            return result;
        }
        //----------------------------------------------------------
        /// <summary>
        /// Updates this table for the expected structure.
        /// </summary>
        private bool UpdateTable(DBTable table)
        {
            Logger.LogNotice(LogCategory.DB, "Updating Table [{0}]", table.Name);

            // Existing IEVT_ indexes are dropped before any column changes, since SQL Server
            // refuses to drop or alter columns that an index still uses. If a later step throws,
            // they are not recreated until a run succeeds.
            try
            {
                // Update any table indexes
                DropTableIndexes(table);

                // Load the column schema from the database, then update the table.
                DataTable columnSchemaTable = null;
                using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
                {
                    columnSchemaTable = da.GetSchemaTable(table.Name);
                    da.Complete();
                }

                List<DBField> usedFields = new List<DBField>();

                // Undefined columns are only collected in this loop. They are dropped after the
                // alters and adds, once the schema rows have been fully read.
                List<string> columnsToDrop = new List<string>();

                foreach (DataRow columnSchemaRow in columnSchemaTable.Rows)
                {
                    string columnName = columnSchemaRow["ColumnName"] as string;

                    DBField currentField = table.FindField(columnName);
                    // A column with no definition is queued for dropping and skips the comparison.
                    if (currentField == null)
                    {
                        columnsToDrop.Add(columnName);
                        continue;   // this column should be deleted...
                    }

                    try
                    {
                        DBField dbField = DBField.CreateDatabaseField(columnSchemaRow);
                        // The schema row is turned into a DBField so the comparison uses the same
                        // type as the definition. Only a difference triggers an alter.
                        if (!currentField.Compare(dbField))
                        {
                            // The table schema differs from the current design for this field.
                            // Update the field with the new column definition.
                            Logger.LogNotice(LogCategory.DB, "Updating field [{0}].[{1}]", table.Name, dbField.Name);
                            ModifyColumn(table, currentField);
                        }
                        // A field is recorded as present whether or not it was altered, so the
                        // next loop will not try to add it again.
                        usedFields.Add(currentField);
                    }
                    catch (Exception ex)
                    {
                        // The error is rethrown with the table and column named. The outer catch
                        // logs it and returns false, which skips every remaining step for this
                        // table.
                        throw new Exception(string.Format("Error updating field [{0}].[{1}].  Exception={2}", table.Name, columnName, ex.Message));
                    }
                }

                foreach (DBField field in table.Fields)
                {
                    try
                    {
                        // A defined field that no database column matched is added as a new
                        // column.
                        if (!usedFields.Contains(field))
                        {
                            // This field should be added to the database.
                            Logger.LogNotice(LogCategory.DB, "Creating field [{0}].[{1}]", table.Name, field.Name);
                            AddColumn(table.Name, field);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("Error creating field [{0}].[{1}].  Exception={2}", table.Name, field.Name, ex.Message));
                    }
                }

                foreach (string columnToDelete in columnsToDrop)
                {
                    try
                    {
                        Logger.LogNotice(LogCategory.DB, "Deleting field [{0}].[{1}]", table.Name, columnToDelete);
                        // Each drop first removes the column's default constraint.
                        DeleteColumn(table.Name, columnToDelete);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("Error deleting field [{0}].[{1}].  Exception={2}", table.Name, columnToDelete, ex.Message));
                    }
                }

                // Create the up-to-date table indexes...
                CreateTableIndexes(table);

                // Indexes are recreated from the definition before returning, so the table ends
                // with exactly the IEVT_ indexes currently defined.
                return (true);
            }
            catch (Exception ex)
            {
                Logger.LogError(LogCategory.DB, "TableLibrary.UpdateTable", "Exception updating Table [{0}].  Error={1}", table.Name, ex.Message);
                return false;
            }
        }
        //----------------------------------------------------------
        /// <summary>
        /// This method will modify the schema definition of an existing column.
        /// </summary>
        private void ModifyColumn(DBTable table, DBField field)
        {
            // Any existing default constraint is removed first, so the column can be altered and a
            // new DF_ constraint added without a name clash.
            string defaultConstraintToDrop = GetDefaultConstraintDropQuery(table.Name, field.Name);

            // Only the string types carry a length. A Length of 40 becomes "(40)", and every other
            // type gets an empty suffix.
            string sLength = (field.DBFieldType.FieldType == FieldType.String
                                || field.DBFieldType.FieldType == FieldType.FixedString
                                || field.DBFieldType.FieldType == FieldType.AnsiString) ? "(" + field.Length + ")" : "";

            // The statements are joined with semicolons into one batch. For a required string
            // field of length 40 this ends in "alter column Name <DbType>(40) NOT NULL".
            string query = string.Format(
                "{0}; alter table {1} alter column {2} {3}{4} {5}",
                defaultConstraintToDrop,
                table.Name,
                field.Name,
                field.DBFieldType.DbType,
                sLength,
                (field.Required) ? "NOT NULL" : "NULL");

            string sDefaultValue = GetSqlDefaultConstraint(field);
            if (sDefaultValue != null)
            {
                // The default is re-added under a fixed name. Table Item, column Qty and default 0
                // give DF_Item_Qty DEFAULT(0).
                query += string.Format("; ALTER TABLE [{0}] ADD CONSTRAINT DF_{0}_{1} DEFAULT({2}) FOR [{1}]", 
                    table.Name, field.Name, sDefaultValue);
            }

            using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
            {
                da.Execute(query);
                da.Complete();
            }
        }
        //----------------------------------------------------------
        /// <summary>
        /// Creates a query to drop any default constraint on a column for a specific
        /// column in a specific table.
        /// </summary>
        private string GetDefaultConstraintDropQuery(string tableName, string columnName)
        {
            // The script looks up the name of the default constraint (xtype 'D') bound to the
            // column's colid and drops it through EXEC, because the name is known only at run
            // time. When the column has none, @defname stays NULL, the <> test is not true, and
            // nothing runs.
            string query = string.Format(
                @"DECLARE @defname VARCHAR(256), @cmd VARCHAR(384)
				SET @defname = 
					(SELECT name 
					FROM sysobjects so JOIN sysconstraints sc
					ON so.id = sc.constid 
					WHERE object_name(so.parent_obj) = '{0}' 
						AND so.xtype = 'D'
						AND sc.colid = 
							(SELECT colid FROM syscolumns 
							WHERE id = object_id('dbo.{0}') AND 
							name = '{1}'));
				if ( @defname <> '' )
				BEGIN
					SET @cmd = 'ALTER TABLE {0} DROP CONSTRAINT ' + @defname
					EXEC(@cmd)
				END",
                tableName,
                columnName);

            // The script ends at END without a semicolon, and callers append "; " before their own
            // statements.
            return query;
        }
        //----------------------------------------------------------
        private void DeleteColumn(string tableName, string columnName)
        {
            // The default constraint is dropped in the same batch before the column, since SQL
            // Server will not drop a column that a default constraint depends on.
            string query = string.Format(
                @"{0}; ALTER TABLE [{1}] DROP COLUMN [{2}]",
                GetDefaultConstraintDropQuery(tableName, columnName),
                tableName,
                columnName);

            using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
            {
                da.Execute(query);
                da.Complete();
            }
        }
        //----------------------------------------------------------
        private void AppendColumnCreateSql(StringBuilder builder, DBField field)
        {
            // Column name and DbType are emitted unbracketed, separated by single spaces.
            builder.AppendFormat(" {0} {1}", field.Name, field.DBFieldType.DbType);
            if (field.DBFieldType.FieldType == FieldType.String
                || field.DBFieldType.FieldType == FieldType.FixedString
                || field.DBFieldType.FieldType == FieldType.AnsiString)
            {
                builder.AppendFormat("({0})", field.Length);
            }

            // Key fields become identity columns starting at 1 and stepping by 1.
            // GetSqlDefaultConstraint gives them no default.
            if (field.DBFieldType.FieldType == FieldType.Key)
                builder.Append(" IDENTITY(1,1)");
            // NOT NULL is added only for required fields. Otherwise no nullability is stated and
            // the server's default applies.
            if (field.Required)
                builder.Append(" NOT NULL");

            string sDefaultValue = GetSqlDefaultConstraint(field);
            // The DEFAULT clause goes inline without a constraint name, unlike the named DF_
            // constraint that ModifyColumn adds.
            if (!String.IsNullOrEmpty(sDefaultValue))
                builder.AppendFormat(" DEFAULT({0})", sDefaultValue);
        }

        //----------------------------------------------------------
        private void AddColumn(string tableName, DBField field)
        {
            // The column is added with the same fragment CREATE TABLE uses. A required column with
            // its implied default fills existing rows with that default.
            StringBuilder query = new StringBuilder(string.Format("ALTER TABLE {0} add ", tableName));
            AppendColumnCreateSql(query, field);

            using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
            {
                da.Execute(query.ToString());
                da.Complete();
            }
        }
        //----------------------------------------------------------
        /// <summary>
        /// We must drop our version of the indexes because they
        /// may be different from the prior builds.
        /// </summary>
        private void DropTableIndexes(DBTable table)
        {
            using (DataAccessReader da = new DataAccessReader())
            {
                // Only indexes whose names start with IEVT_, the prefix CreateTableIndexes gives,
                // are selected, so other indexes on the table are left in place.
                string query1 = string.Format("select name from sysindexes where name like 'IEVT_%' and id = OBJECT_ID('{0}')", table.Name);

                SqlDataReader reader = da.ExecuteReader(query1);
                while (reader.Read())
                {
                    // Delete any prior GARLAVEX index.
                    using (DataAccess das = new DataAccess(DbTransactionScope.Supress))
                    {
                        // Each drop runs through its own DataAccess while the reader over the
                        // index names is still open.
                        das.Execute(string.Format("drop index [{0}].[{1}]", table.Name, (string)reader["name"]));
                    }
                }
            }
        }
        //----------------------------------------------------------
        private void CreateTableIndexes(DBTable table)
        {
            // One DataAccess runs every index statement for the table, in definition order.
            using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
            {
                foreach (DBIndex index in table.Indexes)
                {
                    // A unique index named ItemCode on table Item with fields Code and Store
                    // becomes "create unique index [IEVT_ItemCode] on [Item] ([Code],[Store])".
                    string query = string.Format("create {0} index [IEVT_{1}] on [{2}] (",
                        ((index.IsUnique) ? "unique" : ""), index.Name, table.Name);
                    for (int j = 0; j < index.Fields.Count; j++)
                    {
                        if (j > 0)
                            query += ",";
                        query += "[" + index.Fields[j] + "]";
                    }
                    query += ")";

                    da.Execute(query);
                }
            }
        }
        //==========================================================================
        // class data
        static List<DBTable> dbTables   = null;
        /// <summary>
        /// Shared by all instances and set by each constructor, so the most recent constructor
        /// decides which file a reset reads.
        /// </summary>
        static string        _definitionFile = null;
        /// <summary>
        /// Stays "0" until a common definition is read successfully.
        /// </summary>
        static string        _commonDBVersion = "0";
        /// <summary>
        /// Stays "0" when no client file exists or when reading it yields null.
        /// </summary>
        static string        _clientDBVersion = "0";
        //==========================================================================

    }
}
