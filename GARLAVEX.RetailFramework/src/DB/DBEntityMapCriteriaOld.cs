/*
 * Builds SQL SELECT and SELECT COUNT text from the property maps, tables and join clauses held by
 * a DBEntityMapper. Each statement is assembled by appending, in a fixed order, the column list,
 * the FROM table list, a WHERE clause and an ORDER BY. The WHERE clause is either the mapper's
 * join clause or a single equality on a search property, and the search value is embedded as a
 * quoted literal with its single quotes doubled. DBOrderCriteria and DBSearchCriteria are plain
 * value holders. TriggerLibrary keeps one static trigger list, shared by all of its instances,
 * which it loads from a definition file and can create in the database.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.DB
{
    //==========================================================================
    /// <summary>
    /// Summary description for DBEntityMapCriteria
    /// </summary>
    public class DBEntityMapCriteriaOld
    {                
        
        /// <summary>
        /// Selects the FROM layout used by AppendTableNames. InnerJoin writes a comma list of
        /// tables. ExternalOuterJoin puts the internal table on the left of a right outer join, and
        /// InternalOuterJoin puts the external table there.
        /// </summary>
        public enum QueryType { InnerJoin, ExternalOuterJoin, InternalOuterJoin }        
        /// <summary>
        /// These are fixed list positions used by GetTableAlias: external at 0 and internal at 1.
        /// They do not depend on TableType, unlike GetInternalTable and GetExternalTable, which
        /// search by type.
        /// </summary>
        const int iExternalTableIndex = 0;
        const int iInternalTableIndex = 1;
        /// <summary>
        /// Appended to a table alias inside a subquery, so alias "e" becomes "e2".
        /// </summary>
        private const string SubLevelQuerySuffix = "2";

        /// <summary>
        /// The keywords carry leading and trailing spaces so they can be appended directly between
        /// clause fragments.
        /// </summary>
        public const string WhereKeyword = " WHERE ";
        public const string OnKeyword = " ON ";
        public const string LeftOuterJoinKeyword = " LEFT OUTER JOIN ";
        public const string RightOuterJoinKeyword = " RIGHT OUTER JOIN ";
        public const string OuterJoinKeyword = " OUTER JOIN ";
        public const string InnerJoinKeyword = " INNER JOIN ";

        /// <summary>
        /// A search property and value form one equality filter, and the order property names one
        /// sort column. All three are set only by the constructor.
        /// </summary>
        private string _searchProperty;
        private object _searchValue;
        private string _orderProperty;
        private DBEntityMapper _dbem;

        private int pageSize;
        private int pageNum;

        //-------------------------------------------------------------------
        #region Properties
        //-------------------------------------------------------------------
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                // Accepts 0 through 100 inclusive. For example, 101 or -1 throws
                // ArgumentOutOfRangeException and leaves the stored size unchanged.
                if (value < 0 || value > 100)
                {
                    throw new ArgumentOutOfRangeException("PageSize");
                }

                pageSize = value;
            }
        }

        public int PageNum
        {
            get { return pageNum; }
            set
            {
                // Zero is accepted and any negative value throws, so the valid range starts at 0.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("PageNum");
                }

                pageNum = value;
            }
        }

        /// <summary>
        /// Returns the mapper's own list rather than a copy, so any change a caller makes is seen
        /// by the mapper.
        /// </summary>
        protected List<DBPropertyMap> PropMaps
        {
            get { return _dbem.PropMaps; }
        }
        protected List<DBTable> TablesToMap
        {
            get { return _dbem.TablesToMap; }
        }

        /// <summary>
        /// Returns null for an unmapped name; the callers below either turn that into a "null"
        /// column or throw InvalidPropertyException.
        /// </summary>
        protected DBPropertyMap GetPropertyMap(string propertyName)
        {
            return _dbem.GetPropertyMap(propertyName);
        }

        protected string SearchProperty
        {
            get { return _searchProperty; }
        }
        protected object SearchValue
        {
            get { return _searchValue; }
        }
        protected string OrderProperty
        {
            get { return _orderProperty; }
        }
        #endregion
        //-------------------------------------------------------------------
        //-------------------------------------------------------------------
        #region Append Methods
        //-------------------------------------------------------------------

        private void AppendSelectProperty(StringBuilder builder, DBPropertyMap propMap)
        {
            // Writes a bracketed column reference; for example, alias "t" and field "Name" give
            // "[t].[Name]".
            builder.AppendFormat("[{0}].[{1}]", propMap.Table.Alias, propMap.Field.Name);
        }

        protected void AppendSelectNullProperty(StringBuilder builder)
        {
            // A literal null keeps the column's position when a requested property is unmapped, so
            // the result columns still line up with the requested names.
            builder.Append(@"null");
        }

        protected void AppendSelectProperties(StringBuilder builder, List<DBPropertyMap> propertyMaps)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }

            if (propertyMaps == null)
            {
                throw new ArgumentNullException("propertyMaps");
            }

            // Starts true so that no comma precedes the first entry; every later entry gets one.
            // An empty list appends nothing at all.
            bool fSep = true;
            foreach (DBPropertyMap propMap in propertyMaps)
            {
                if (!fSep)
                {
                    builder.Append(@",");
                }
                fSep = false;

                if (propMap != null)
                {
                    AppendSelectProperty(builder, propMap);
                }
                else
                {
                    AppendSelectNullProperty(builder);
                }
            }
        }

        public void AppendSelectProperties(StringBuilder builder)
        {
            AppendSelectProperties(builder, PropMaps);
        }
        public void AppendSelectProperties(StringBuilder builder, string[] properties)
        {
            // A null array selects every mapped property. Null or empty names are skipped with no
            // column, while unknown names add a null map, which becomes "null". For example, {"A",
            // "", "Zz"} with Zz unmapped gives "[t].[A],null".
            List<DBPropertyMap> propertyMaps = null;
            if (properties == null)
            {
                propertyMaps = PropMaps;
            }
            else
            {
                propertyMaps = new List<DBPropertyMap>();
                foreach (string propertyName in properties)
                {
                    if (propertyName != null && propertyName.Length > 0)
                    {
                        DBPropertyMap propMap = GetPropertyMap(propertyName);
                        propertyMaps.Add(propMap);
                    }
                }
            }
            AppendSelectProperties(builder, propertyMaps);
        }
        //-------------------------------------------------------------------
        #endregion
        //-------------------------------------------------------------------
        //-------------------------------------------------------------------
        #region Append Table Methods
        //-------------------------------------------------------------------
        protected void AppendTableName(StringBuilder builder, DBTable dbTable)
        {
            // Writes "[name] alias", for example "[Orders] o". A null table throws
            // NullReferenceException here.
            AppendTableName(builder, dbTable.Name, dbTable.Alias);
        }
        protected void AppendTableName(StringBuilder builder, string tableName, string alias)
        {
            builder.AppendFormat("[{0}] {1}", tableName, alias);
        }

        protected void AppendInnerJoinTables(StringBuilder builder)
        {
            bool fSep = true;
            // The first table gets " FROM " and the rest get commas. Any join condition between
            // them must therefore come from the WHERE clause. An empty table list appends nothing.
            foreach (DBTable dbTable in TablesToMap)
            {
                builder.Append((fSep) ? @" FROM " : @",");
                fSep = false;
                AppendTableName(builder, dbTable);
            }
        }

        /// <summary>
        /// Returns the first table whose type is GARLAVEX, or null when there is none.
        /// </summary>
        protected DBTable GetInternalTable()
        {
            foreach (DBTable dbTable in this.TablesToMap)
            {
                if (dbTable.TableType == TableType.GARLAVEX)
                {
                    return dbTable;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first table whose type is External, or null when there is none.
        /// </summary>
        protected DBTable GetExternalTable()
        {
            foreach (DBTable dbTable in this.TablesToMap)
            {
                if (dbTable.TableType == TableType.External)
                {
                    return dbTable;
                }
            }

            return null;
        }

        protected string GetTableAlias(List<DBTable> tablesToMap, int iTableIndex, bool fAddSuffix)
        {
            string tableAlias = null;
            // Returns null when the list is null, the index is past the end, the entry is null or
            // its alias is null. The suffix is added only to a non-null alias.
            if (tablesToMap != null && iTableIndex < tablesToMap.Count)
            {
                DBTable dbTable = tablesToMap[iTableIndex];
                if (dbTable != null)
                {
                    tableAlias = dbTable.Alias;
                    if (tableAlias != null)
                    {
                        if (fAddSuffix)
                        {
                            tableAlias += SubLevelQuerySuffix;
                        }
                    }
                }
            }
            return tableAlias;
        }

        public string GetExternalTableAlias(List<DBTable> tablesToMap)
        {
            return GetExternalTableAlias(tablesToMap, false);
        }
        public string GetExternalTableAlias(List<DBTable> tablesToMap, bool fAddSuffix)
        {
            // Reads position 0 whatever that table's TableType is; with fAddSuffix, alias "e"
            // comes back as "e2".
            return GetTableAlias(tablesToMap, iExternalTableIndex, fAddSuffix);
        }
        public string GetInternalTableAlias(List<DBTable> tablesToMap)
        {
            return GetInternalTableAlias(tablesToMap, false);
        }
        public string GetInternalTableAlias(List<DBTable> tablesToMap, bool fAddSuffix)
        {
            // Reads position 1, so a one-table list yields null.
            return GetTableAlias(tablesToMap, iInternalTableIndex, fAddSuffix);
        }

        protected void AppendExternalOuterJoinTables(StringBuilder builder)
        {
            // Produces " FROM [int] i RIGHT OUTER JOIN ( SELECT * FROM [ext] e2". The alias suffix
            // is appended after the table name, and the parenthesis is still open when this method
            // returns.
            builder.Append(@" FROM ");
            AppendTableName(builder, GetInternalTable());
            builder.Append(@" RIGHT OUTER JOIN ( SELECT * FROM ");
            AppendTableName(builder, GetExternalTable());
            builder.Append(SubLevelQuerySuffix);
        }
        protected void AppendInternalOuterJoinTables(StringBuilder builder)
        {
            // Produces the mirror of AppendExternalOuterJoinTables: the external table is on the
            // left and the suffixed internal table is inside the open subquery.
            builder.Append(@" FROM ");
            AppendTableName(builder, GetExternalTable());
            builder.Append(@" RIGHT OUTER JOIN ( SELECT * FROM ");
            AppendTableName(builder, GetInternalTable());
            builder.Append(SubLevelQuerySuffix);            
        }

        protected string GetJoinClause()
        {
            // With no search property, the mapper's OuterJoinClause is returned as is. If that
            // clause is null or empty, the caller writes no WHERE.
            string joinClause = _dbem.OuterJoinClause;
            if (SearchProperty != null)
            {
                DBPropertyMap pm = GetPropertyMap(SearchProperty);
                // An unmapped search property, or one whose map has no field, throws
                // InvalidPropertyException rather than producing a broken clause.
                if (pm == null)
                {
                    string sMsg = string.Format("GetPropertyMap() failed for SearchProperty={0}", SearchProperty.ToString());
                    throw new InvalidPropertyException("DBEntityMapCriteria.GetJoinClause()", "{NullPropMap}", _dbem, sMsg);
                }
                if (pm.Field == null)
                {
                    string sMsg = string.Format("GetPropertyMap() returned Null Field for SearchProperty={0}", SearchProperty.ToString());
                    throw new InvalidPropertyException("DBEntityMapCriteria.GetJoinClause()", "{NullPropMapField}", _dbem, sMsg);
                }

                // Quotes are doubled, and a null SearchValue becomes an empty string. For example,
                // alias t, field Sku and value O'Brien give "t.[Sku]='O''Brien'".
                joinClause = pm.Table.Alias + @".[" + pm.Field.Name + @"]='" + Convert.ToString(SearchValue).Replace(@"'", @"''") + @"'";
                // With more than one table, the filter also needs the join condition. A search
                // column in the external table pairs with OuterJoinClause; any other column pairs
                // with JoinClause.
                if (TablesToMap.Count > 1)
                {
                    if (pm.Table.TableType == TableType.External)
                    {
                        joinClause += @" AND " + _dbem.OuterJoinClause;
                    }
                    else
                    {
                        joinClause += @" AND " + _dbem.JoinClause;
                    }
                }
            }
            return joinClause;
        }

        protected void AppendJoinClause(StringBuilder builder, string joinKeyword, string joinClause)
        {
            // A null or empty clause appends neither the keyword nor the clause, so the statement
            // ends up with no WHERE.
            if (string.IsNullOrEmpty(joinClause))
            {
                return;
            }
            builder.Append(joinKeyword);
            builder.Append(joinClause);
        }

        protected void AppendOrderClause(StringBuilder builder)
        {
            // No direction is written, so the database default order applies. An unmapped order
            // property throws InvalidPropertyException.
            if (string.IsNullOrEmpty(OrderProperty))
            {
                return;
            }
            DBPropertyMap pm = GetPropertyMap(OrderProperty);
            if (pm == null)
            {
                throw new InvalidPropertyException("DBEntityMapCriteria.AppendOrderClause()", null, _dbem, OrderProperty);
            }
            builder.Append(@" ORDER BY ");
            builder.AppendFormat("[{0}].[{1}]", pm.Table.Alias, pm.Field.Name);
        }        

        /// <summary>
        /// Both statement builders call this overload, so overriding it changes the FROM layout of
        /// both.
        /// </summary>
        public virtual void AppendTableNames(StringBuilder builder)
        {
            AppendTableNames(builder, QueryType.InnerJoin);
        }
        public void AppendTableNames(StringBuilder builder, QueryType qt)
        {
            // A QueryType value outside the three named members appends nothing.
            switch (qt)
            {
                default: break;
                case QueryType.InnerJoin: AppendInnerJoinTables(builder); break;
                case QueryType.ExternalOuterJoin: AppendExternalOuterJoinTables(builder); break;
                case QueryType.InternalOuterJoin: AppendInternalOuterJoinTables(builder); break;
            }
        }

        public void AppendInnerJoinClause(StringBuilder builder, string joinKeyword)
        {
            // Uses the mapper's inner JoinClause with whatever keyword the caller passes, such as
            // WhereKeyword.
            this.AppendJoinClause(builder, joinKeyword, _dbem.JoinClause);
        }

        #endregion
        //-------------------------------------------------------------------
        //-------------------------------------------------------------------
        #region BuildSelectStatement Methods
        //-------------------------------------------------------------------
        public string BuildSelectStatement()
        {
            // Uses GetJoinClause, so the search filter is included. The overloads that take a
            // joinClause use it verbatim and apply no search filter of their own.
            string joinClause = GetJoinClause();            
            return this.BuildSelectStatement(joinClause);
        }

        public string BuildSelectStatement(string[] properties)
        {
            string joinClause = GetJoinClause();
            return BuildSelectStatement(joinClause, properties);
        }

        public string BuildSelectStatement(string joinClause)
        {                                
            return BuildSelectStatement(joinClause, null);
        }

        public virtual void AppendSearchClause(StringBuilder builder)
        {            
        }

        /// <summary>
        /// Each part is appended to the end in order: columns, tables, an empty FROM hook, WHERE, a
        /// search hook and ORDER BY. For example, with one table: "SELECT [i].[Name] FROM [Item] i
        /// WHERE &lt;clause&gt; ORDER BY [i].[Name]".
        /// </summary>
        public virtual string BuildSelectStatement(string joinClause, string[] properties)
        {
            StringBuilder builder = new StringBuilder(@"SELECT ");

            AppendSelectProperties(builder, properties);                        
            AppendTableNames(builder);
            AppendFromClause(builder);
            AppendJoinClause(builder, DBEntityMapCriteriaOld.WhereKeyword, joinClause);
            // Whatever an override appends lands right after the WHERE clause, or right after the
            // table list when joinClause was empty.
            AppendSearchClause(builder);
            AppendOrderClause(builder);

            return builder.ToString();
        }        

        private void AppendFromClause(StringBuilder builder)
        {            
        }

        /// <summary>
        /// Unlike BuildSelectStatement(string), this adds the search equality itself. It uses WHERE
        /// when joinClause is empty and AND otherwise.
        /// </summary>
        public string BuildSelectCountStatement(string joinClause)
        {
            StringBuilder builder = new StringBuilder(@"select count(*)");
            AppendTableNames(builder);
            AppendJoinClause(builder, DBEntityMapCriteriaOld.WhereKeyword, joinClause);

            if (!String.IsNullOrEmpty(SearchProperty))
            {
                DBPropertyMap pm = GetPropertyMap(SearchProperty);
                if (pm == null || pm.Field == null)
                {
                    throw new InvalidPropertyException("DBEntityMapCriteria.BuildSelectCountStatement()", null, _dbem, SearchProperty);
                }
                // Here "]" in the field name and "'" in the value are doubled. For example,
                // joinClause "" and Sku=42 give "select count(*) FROM [Item] i WHERE [i].[Sku] =
                // '42'".
                builder.AppendFormat("{0}[{1}].[{2}] = '{3}'", string.IsNullOrEmpty(joinClause) ? DBEntityMapCriteriaOld.WhereKeyword : " AND ", pm.Table.Alias, pm.Field.Name.Replace("]", "]]"), Convert.ToString(SearchValue).Replace("'", "''"));
            }

            return builder.ToString();
        }

        #endregion
        //-------------------------------------------------------------------
        //-------------------------------------------------------------------
        #region Constructors
        //-------------------------------------------------------------------
        public DBEntityMapCriteriaOld(DBEntityMapper dbem)
            : this(dbem, (string)null, (object)null)
        { 
        }
        public DBEntityMapCriteriaOld(DBEntityMapper dbem, string searchProperty, object searchValue)
            : this(dbem, searchProperty, searchValue, null)
        {
        }
        public DBEntityMapCriteriaOld(DBEntityMapper dbem, string searchProperty, object searchValue, string orderProperty)
        {
            // The mapper is stored without a null check; a null mapper throws on the first
            // property or table access.
            _dbem = dbem;
            _searchProperty = searchProperty;
            _searchValue = searchValue;
            _orderProperty = orderProperty;            
        }
        #endregion
        //-------------------------------------------------------------------
    }

    /// <summary>
    /// Summary description for DBOrderCriteria
    /// </summary>
    public class DBOrderCriteria
    {
        /// <summary>
        /// Stores a property map and a direction; nothing in this class turns them into SQL.
        /// </summary>
        private DBPropertyMap _property;
        private OrderDirection _direction;

        //-------------------------------------------------------------------
        #region Constructors
        //-------------------------------------------------------------------
        private DBOrderCriteria()
        { 
            // Both public constructors chain here, so the direction is Ascending unless one is
            // passed in.
            _direction = OrderDirection.Ascending;
        }
        public DBOrderCriteria(DBPropertyMap property) 
            : this()
        {
            _property = property;
        }
        public DBOrderCriteria(DBPropertyMap property, OrderDirection direction)
            : this(property)
        {
            _direction = direction;
        }
        //-------------------------------------------------------------------
        #endregion
        #region Properties
        //-------------------------------------------------------------------
        //-------------------------------------------------------------------
        public OrderDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }
        public DBPropertyMap Property
        {
            get { return _property; }
            set { _property = value; }
        }
        #endregion
        //-------------------------------------------------------------------

    }

    /// <summary>
    /// Summary description for DBSearchCriteria
    /// </summary>
    public class DBSearchCriteria
    {
        /// <summary>
        /// The paren counts, operator, logical connector, property and value are stored as given.
        /// Constructors that omit a part leave it at its default: 0 for the counts and each enum's
        /// default value.
        /// </summary>
        private int _openParens;
        private int _closeParens;
        private SearchOp _op;
        private SearchLogical _logical;
        private DBPropertyMap  _property;
        private object _value;

        //-------------------------------------------------------------------
        #region Constructors
        //-------------------------------------------------------------------
        private DBSearchCriteria()
        {            
        }
        public DBSearchCriteria(DBPropertyMap property, object value)
        {
            _property = property;
            _value = value;
        }
        public DBSearchCriteria(DBPropertyMap property, SearchOp op, object value)
            : this(property, value)
        {
            _op = op;
        }
        public DBSearchCriteria(SearchLogical logical, DBPropertyMap property, SearchOp op, object value)
            : this(property, op, value)
        {
            _logical = logical;
        }
        /// <summary>
        /// Each constructor in the chain sets its own parts, so this one ends up with all six
        /// fields set.
        /// </summary>
        public DBSearchCriteria(SearchLogical logical, int openParens, DBPropertyMap property, SearchOp op, object value, int closeParens)
            : this(logical, property, op, value)
        {
            _openParens = openParens;
            _closeParens = closeParens;
        }
        #endregion
        //-------------------------------------------------------------------
        #region Properties
        //-------------------------------------------------------------------
        public int OpenParens
        {
            get { return _openParens; }
            set { _openParens = value; }
        }
        public int CloseParens
        {
            get { return _closeParens; }
            set { _closeParens = value; }
        }
        public SearchOp Op
        {
            get { return _op; }
            set { _op = value; }
        }
        public SearchLogical Logical
        {
            get { return _logical; }
            set { _logical = value; }
        }
        public DBPropertyMap Property
        {
            get { return _property; }
            set { _property = value; }
        }
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
        #endregion   
    }

    //==========================================================================
    /// <summary>
    /// Summary description for TriggerLibrary
    /// </summary>
    public class TriggerLibrary
    {
        /// <summary>
        /// This field is static, so every TriggerLibrary instance shares one list for the life of
        /// the process.
        /// </summary>
        private static List<DBTrigger> _dbTriggers;
        /// <summary>
        /// This field is also static, so the last constructor call decides which file
        /// InitTriggerLibrary reads.
        /// </summary>
        private static string _definitionFile;
        //-------------------------------------------------------------------
        #region Properties
        //-------------------------------------------------------------------        
        public List<DBTrigger> Triggers
        {
            get
            {
                // The list is created lazily, so Triggers never returns null.
                if (_dbTriggers == null)
                {
                    _dbTriggers = new List<DBTrigger>();
                }
                return _dbTriggers;
            }
        }
        #endregion
        //-------------------------------------------------------------------
        //-------------------------------------------------------------------
        #region Methods
        //-------------------------------------------------------------------        
        public DBTrigger FindTrigger(string name)
        {
            foreach (DBTrigger trigger in this.Triggers)
            {
                // Names match ordinal and case-insensitive. With duplicate names the first one
                // wins, and no match returns null.
                if (string.Compare(trigger.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return trigger;
                }
            }
            return null;
        }
        #endregion
        //-------------------------------------------------------------------
        //-------------------------------------------------------------------
        #region Constructors
        //-------------------------------------------------------------------
        public TriggerLibrary(string definitionFile)
        {
            _definitionFile = definitionFile;
            // Loads only if the shared list is still empty. A second instance built with a
            // different file reuses the triggers already loaded.
            InitTriggerLibrary(false);
        }
        #endregion
        //-------------------------------------------------------------------

        //-------------------------------------------------------------------
        #region Static Methods
        //-------------------------------------------------------------------
        public static void InitTriggerLibrary(bool fResetConfigurations)
        {
            // A reset clears the list, so the count check below is then true and the files are
            // read again.
            if (fResetConfigurations && _dbTriggers != null)
            {
                _dbTriggers.Clear();
            }

            if (_dbTriggers == null || _dbTriggers.Count == 0)
            {
                // If InitTriggerLibrary is called before any constructor, _definitionFile is still
                // null and Path.Combine throws ArgumentNullException.
                string triggerDefPath = System.IO.Path.Combine(MachineConfig.Current.ConnectorPath, _definitionFile);

                TriggerConfiguration triggerConfig = TriggerConfiguration.ReadTriggerConfiguration(triggerDefPath);
                // Passing the field by ref lets BuildTriggers assign the list itself, for instance
                // while it is still null.
                DBTrigger.BuildTriggers(ref _dbTriggers, triggerConfig);

                string client_triggerDefPath = System.IO.Path.Combine(MachineConfig.Current.ClientConfigPath, _definitionFile);
                // The client copy of the file is optional; when it exists, it is applied after the
                // base file, with the extra true argument.
                if (System.IO.File.Exists(client_triggerDefPath))
                {
                    triggerConfig = TriggerConfiguration.ReadTriggerConfiguration(client_triggerDefPath);
                    DBTrigger.BuildTriggers(ref _dbTriggers, triggerConfig, true);
                }
            }
        }

        /// <summary>
        /// This method is used to create the triggers in the DB that are defined by the trigger definition file
        /// </summary>
        /// <returns>bool</returns>
        public bool CreateTriggers()
        {
            // A failing trigger is logged and clears the status, but the loop goes on to the rest.
            // The method returns true only when every trigger succeeded or the list was empty.
            bool status = true;

            foreach (DBTrigger dbTrigger in this.Triggers)
            {
                try
                {
                    dbTrigger.CreateTrigger();
                }
                catch (Exception ex)
                {
                    status = false;
                    Logger.LogError(LogCategory.DB, @"TriggerBuilder.CreateTrigger", "Failed Trigger Update for {0}!.  Exception={1}", dbTrigger.Name, ex.Message);
                }

            }

            return status;
        }
        #endregion
        //-------------------------------------------------------------------
    }
}
