/*
 * Maps entity objects onto one or more database tables from a named map definition, then loads,
 * searches, saves, deletes and synchronizes them. The constructor runs LoadMap, which fills the
 * table list, procedure names, property maps (the first becoming the id map), association maps and
 * component maps in that order. Reads build SQL through DBEntityMapCriteria and copy each row into
 * an entity via LoadEntityFromDatabase. Save stages values in each DBField's FieldStorage, writes
 * one insert or update per table, then saves associations inside one DataAccess scope. A static
 * cache holds one mapper per type, and BeginDataSync, GetNextDataSyncEntity and EndDataSync share
 * a DataSet and cursor between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.DB
{
    /// <summary>
    /// Extends EntityMapper with table-backed storage. GetMapper caches instances per entity type,
    /// so the maps loaded in the constructor are built once per type and then reused by every later
    /// GetMapper caller.
    /// </summary>
    public class DBEntityMapper : EntityMapper
    {
        private const char CommaSeparator = ',';
        /// <summary>
        /// Joined as a char into SET fragments in CreateUpdateCommand, so a fragment reads like
        /// Updated=GETDATE() with no spaces around the operator.
        /// </summary>
        private const char EqualsOperator = '=';
        private const char SemiColonSeparator = ';';
        /// <summary>
        /// Name of the stored procedure that EndDataSync executes, with the entity sync name, the
        /// site time captured by BeginDataSync and the central time, to record when a sync
        /// finished.
        /// </summary>
        private const string _updateDataSyncTimeProp = "garlavex_UpdateDataSyncTime";

        //define a dictionary of entity mappers
        private static Dictionary<Type, DBEntityMapper> mappers = new Dictionary<Type, DBEntityMapper>();
        /// <summary>
        /// Built as the entity type name plus "Mapper", so a type named Item gives "ItemMapper";
        /// LoadMap uses this text to find the matching EntityMapDefinition in the map library.
        /// </summary>
        private string _mapName;

        // Line up each property to the fields 
        private List<DBPropertyMap> _propMaps;
        /// <summary>
        /// Filled by SetPropertyMaps and trimmed to the associations that passed validation. While
        /// it is null, LoadAssociations returns true and SaveAssociations and DeleteAssociations
        /// return without doing anything.
        /// </summary>
        private EntityAssociationMap[] _entityAssocMaps;
        /// <summary>
        /// The definition's component list after SetComponentMaps has attached DBField references
        /// to it; null means LoadComponentProperties and SaveComponentFields skip component
        /// processing entirely.
        /// </summary>
        private List<ComponentPropertyMap> _componentMaps;
        /// <summary>
        /// The first property map that CreateMapEntry builds successfully. Load uses it as the
        /// lookup column, and GetNextDataSyncEntity reads the sync result column named after its
        /// PropertyName, so the definition's first valid property has to be the entity id.
        /// </summary>
        private DBPropertyMap _entityIdMap;
        /// <summary>
        /// Resolved tables in definition order. The order matters: SetJoinFields treats index 0 and
        /// 1 as the left and right join tables, and Save writes the tables one after another in
        /// this order.
        /// </summary>
        private List<DBTable> _tablesToMap;

        // Join Definition for multiple tables.
        private String[] _joinFields;
        /// <summary>
        /// Set only by SetJoinFields when exactly two tables are mapped; in every other case it
        /// stays null.
        /// </summary>
        private string _joinClause;
        /// <summary>
        /// Built from the same two columns as the join clause, but with the *= operator in place of
        /// =.
        /// </summary>
        private string _outerJoinClause;

        // Entity Synchonization Procedures
        private string _entitySyncProc;
        /// <summary>
        /// Filled from a ProcedureTypes.IsSyncNeeded entry; while it is null or empty
        /// IsDataSyncNeeded returns 0 without touching the database. The sync update procedure
        /// declared above is filled the same way from a SyncUpdate entry.
        /// </summary>
        private string _isSyncNeededProc;

        // Component Execution Directive
        private ExecuteDirectives _componentMapDirective;

        // Used By Synchronous Interfaces
        private DataSet _syncDataSet;
        /// <summary>
        /// Cursor into the first table of the sync DataSet. BeginDataSync and EndDataSync reset it
        /// to 0, and GetNextDataSyncEntity advances it by one for each entity it returns.
        /// </summary>
        private int _iSyncDataSet;

        //the DataSync DateTimes
        private DateTime _currentSiteSyncTime;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="entityType"></param>
        public DBEntityMapper(Type entityType)
            : base(entityType)
        {
            // Procedure names and component maps start empty and the component directive starts as
            // Always. LoadMap can replace all of these when a definition with this name exists;
            // otherwise the mapper keeps these defaults with no tables or property maps.
            _entitySyncProc = null;
            _isSyncNeededProc = null;
            _componentMaps = null;
            _componentMapDirective = ExecuteDirectives.Always;
            // For example, an entity type named Customer gives the map name "CustomerMapper".
            _mapName = entityType.Name + "Mapper";
			// If no definition carries this name, LoadMap returns false and construction still
			// completes, leaving the mapper with no tables, property maps or association maps.
			LoadMap( _mapName, GlobalRegistry.AppConnector.MapLibrary.Maps );
        }

        /// <summary>
        /// Perform a self test of the configuration and data
        /// </summary>
        /// <param name="writer"></param>
        public override void PerformSelfTest(TextWriter writer)
        {
            writer.WriteLine("--------------------------------------");
            writer.WriteLine( "Entity: {0}", this.EntityType.Name );
            writer.WriteLine();
            writer.WriteLine( "Table Statistics" );
            // Reports each mapped table with its total row count; the empty string passed as the
            // filter means no WHERE clause is added.
            foreach ( DBTable table in this.TablesToMap )
            {
                writer.WriteLine( "\tTable: {0} - RowCount={1}", table.Name, DataAccess.GetTableRowCount( table.Name, "" ));
            }
            // Only when a property named GarlavexId is mapped does the test also count rows in
            // that property's table where GarlavexId is not 0, and reports them as synchronized
            // entities.
            DBPropertyMap pmap = this.FindPropertyMap( "GarlavexId" );
            if ( pmap != null )
            {
                writer.Write( "\tSynchonrized entity count={0}", DataAccess.GetTableRowCount( pmap.Table.Name, "where GarlavexId <> 0" ) );
            }
        }

        /// <summary>
        /// Return an instance of a given entity mapper
        /// </summary>
        /// <typeparam name="T">Class Implements Entity</typeparam>
        /// <returns></returns>
        public static DBEntityMapper GetMapper<T>() where T : Entity
        {
            Type objetType = typeof(T);
            // On a cache miss the application connector's factory gets the first chance to supply
            // a specialized mapper for the type; only a null result falls back to a plain
            // DBEntityMapper. Later calls return the cached instance without loading the map
            // again.
            if (!mappers.ContainsKey(objetType))
            {
                DBEntityMapper mapper = GlobalRegistry.AppConnector.EntityMapperFactory( objetType );
                if ( mapper == null ) mapper = new DBEntityMapper( objetType );               
                mappers[objetType] = mapper;
            }
            return mappers[objetType];
        }

        /// <summary>
        /// Return an instance of a given entity mapper
        /// </summary>
        /// <typeparam name="T">Class Implements Entity</typeparam>
        /// <returns></returns>
        public static DBEntityMapper GetMapper( Type objetType )
        {
            // Same caching rule as the generic overload, keyed by a runtime Type instead of a type
            // parameter.
            if (!mappers.ContainsKey(objetType))
            {
                DBEntityMapper mapper = GlobalRegistry.AppConnector.EntityMapperFactory( objetType );
                if ( mapper == null ) mapper = new DBEntityMapper( objetType );               
                mappers[objetType] = mapper;
            }
            return mappers[objetType];
        }

        /// <summary>
        /// Given a local Id, get remote ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public BusinessId GetRemoteIdFromLocalId(BusinessId id)
        {
            // Depends on a property map named GarlavexId; that map's table and the table's key
            // column decide which table is queried and which column the local id is matched
            // against.
            DBPropertyMap garlavexIdFieldMap = this.FindPropertyMap("GarlavexId");
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.GetRemoteIdFromLocalId", "Looking for {0}", id);
            using (DataAccess dataAccess = new DataAccess())
            {
                // @1 is an integer output parameter that receives GarlavexId, and @2 carries the
                // local key value to match.
                DbParameter[] parms = new DbParameter[2] {
                   DataAccess.CreateOutParameter("@1", SqlDbType.Int),
                   DataAccess.CreateParameter("@2", SqlDbType.Int, id.Value)
				};
                this.FindKeyProperty();
                // For a table Item with key column ItemId this produces: select @1=GarlavexId from
                // [Item] where [ItemId]=@2.
                string sql = string.Format(
                    "select @1=GarlavexId from [{0}] where [{1}]=@2",
                    garlavexIdFieldMap.Table.Name,
                    garlavexIdFieldMap.Table.Key.Name);
                dataAccess.Execute(sql, parms);
                BusinessId retVal;
                // When no row matches, the output stays DBNull and the result becomes
                // BusinessId(0), so callers get 0 for an unknown local id instead of an exception.
                if (parms[0].Value == DBNull.Value)
                    retVal = new BusinessId(0);
                else
                    retVal = new BusinessId((int)parms[0].Value);
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.GetRemoteIdFromLocalId", "Found {0} for {1}", retVal, id);
                return retVal;
            }
        }

        /// <summary>
        /// Given a remote Id, get local ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public BusinessId GetLocalIdFromRemoteId(BusinessId id)
        {
            // Reverse lookup of GetRemoteIdFromLocalId, using the same GarlavexId property map and
            // the same table.
            DBPropertyMap garlavexIdFieldMap = this.FindPropertyMap("GarlavexId");
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.GetLocalIdFromRemoteId", "Looking for {0}", id);

            using (DataAccess dataAccess = new DataAccess())
            {
                DbParameter[] parms = new DbParameter[2] {
                   DataAccess.CreateOutParameter("@1", SqlDbType.Int),
                   DataAccess.CreateParameter("@2", SqlDbType.Int, id.Value)
				};
                this.FindKeyProperty();
                // The roles of the columns are swapped here: the table's key column is selected
                // and GarlavexId is the match, for example select @1=[ItemId] from [Item] where
                // GarlavexId=@2.
                string sql = string.Format(
                    "select @1=[{0}] from [{1}] where GarlavexId=@2",
                    garlavexIdFieldMap.Table.Key.Name,
                    garlavexIdFieldMap.Table.Name);
                dataAccess.Execute(sql, parms);
                BusinessId retVal;
                // A remote id with no matching row yields BusinessId(0), just as in the
                // local-to-remote lookup.
                if (parms[0].Value == DBNull.Value)
                    retVal = new BusinessId(0);
                else
                    retVal = new BusinessId((int)parms[0].Value);
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.GetLocalIdFromRemoteId", "Found {0} for {1}", retVal, id);
                return retVal;
            }
        }

        /// <summary>
        /// Create a new system global Id
        /// </summary>
        /// <returns></returns>
        static public string CreateSystemGlobalId()
        {
            int globalId = 0;
            using (DataAccess dataAccess = new DataAccess())
            {
                DbParameter param = DataAccess.CreateOutParameter( "@1", SqlDbType.Int );
                // One UPDATE both increments the counter and assigns the new value to @1, so the
                // increment and the read happen in a single statement; with NextGlobalId at 41 the
                // row becomes 42 and @1 returns 42.
                dataAccess.ExecuteScalar( "update garlavex_vsfstatus set @1 = NextGlobalId = NextGlobalId + 1", param );
                globalId = (int) param.Value;
                // Complete is called only after the output value has been read into globalId.
                dataAccess.Complete();
            }
            // The result has the form SiteId, a dot, the letter A and the number, so site 7 with
            // counter 42 gives "7.A42"; VerifyGlobalIdentifiers later reads the site part before
            // the first dot.
            string str = string.Format("{0}.A{1}", GlobalRegistry.SiteId, globalId );
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.CreateSystemGlobalId", "Created new GlobalId ({0})", str);
            return str;
        }

        /// <summary>
        /// Returns <see cref="MapName"/>.
        /// </summary>
        public string MapName
        {
            get { return this._mapName; }
        }

        /// <summary>
        /// Property Maps, created on first use
        /// </summary>
        public List<DBPropertyMap> PropMaps
        {
            get 
            {
                // Creates the list on first access, so callers of PropMaps see an empty list
                // rather than null before any map is loaded. Methods that read _propMaps directly
                // do not get this guarantee.
                if ( _propMaps == null ) _propMaps = new List<DBPropertyMap>();
                return _propMaps;
            }
        }

        /// <summary>
        /// Returns <see cref="TablesToMap"/>.
        /// </summary>
        public List<DBTable> TablesToMap
        {
            get 
            {
                // Same lazy creation; SetTableMaps appends resolved tables through this property.
                if ( _tablesToMap == null ) _tablesToMap = new List<DBTable>();
                return _tablesToMap;
            }
        }

        /// <summary>
        /// Returns <see cref="JoinClause"/>.
        /// </summary>
        public string JoinClause
        {
            get { return this._joinClause; }
        }

        /// <summary>
        /// Returns <see cref="OuterJoinClause"/>.
        /// </summary>
        public string OuterJoinClause
        {
            get { return this._outerJoinClause; }
        }

        /// <summary>
        /// Returns <see cref="EntitySyncProc"/>.
        /// </summary>
        public string EntitySyncProc
        {
            // Setting this replaces the procedure name taken from the definition's SyncUpdate
            // entry; BeginDataSync returns 0 while it is null or empty.
            get { return this._entitySyncProc; }
            set { this._entitySyncProc = value; }
        }

        /// <summary>
        /// Returns <see cref="IsSyncNeededProc"/>.
        /// </summary>
        public string IsSyncNeededProc
        {
            // Setting this replaces the name taken from the IsSyncNeeded entry; IsDataSyncNeeded
            // returns 0 while it is null or empty.
            get { return this._isSyncNeededProc; }
            set { this._isSyncNeededProc = value; }
        }

        /// <summary>
        /// Returns <see cref="ComponentMapDirective"/>.
        /// </summary>
        public ExecuteDirectives ComponentMapDirective
        {
            // Read by the IsImportComponent, IsExportComponent and IsSearchComponent checks that
            // decide which components LoadComponentProperties and SaveComponentFields run.
            get { return this._componentMapDirective; }
            set { this._componentMapDirective = value; }
        }

        /// <summary>
        /// Is Always Component Mapper
        /// </summary>
        /// <returns></returns>
        public bool IsAlwaysComponent()
        {
            // Always acts as every mode at once: the Import, Export and Search checks below each
            // return true when the directive is Always.
            return this._componentMapDirective == ExecuteDirectives.Always;
        }

        /// <summary>
        /// Is Import Component Mapper
        /// </summary>
        /// <returns></returns>
        public bool IsImportComponent()
        {
            // For example, with the directive set to Export this returns false while
            // IsExportComponent returns true.
            return IsAlwaysComponent() || ( this._componentMapDirective == ExecuteDirectives.Import );
        }

        /// <summary>
        /// Set Import Component Mapper
        /// </summary>
        public void SetImportComponent()
        {
            // The setters replace the directive outright, so after SetImportComponent the export
            // and search checks return false until the directive changes again.
            this._componentMapDirective = ExecuteDirectives.Import;
        }

        /// <summary>
        /// Is Export Component Mapper
        /// </summary>
        /// <returns></returns>
        public bool IsExportComponent()
        {
            return IsAlwaysComponent() || ( this._componentMapDirective == ExecuteDirectives.Export );
        }

        /// <summary>
        /// Set Export Component Mapper
        /// </summary>
        public void SetExportComponent()
        {
            this._componentMapDirective = ExecuteDirectives.Export;
        }

        /// <summary>
        /// Is Search Component Mapper
        /// </summary>
        /// <returns></returns>
        public bool IsSearchComponent()
        {
            return IsAlwaysComponent() || ( this._componentMapDirective == ExecuteDirectives.Search );
        }

        /// <summary>
        /// Set Search Component Mapper
        /// </summary>
        public void SetSearchComponent()
        {
            this._componentMapDirective = ExecuteDirectives.Search;
        }

        /// <summary>
        /// Resolves each table named in the definition through the application's table library,
        /// assigns the definition's alias, join type and join clause to the returned table object,
        /// and appends it to TablesToMap. Tables the library cannot find are skipped here and show
        /// up only as a count mismatch.
        /// </summary>
        protected bool SetTableMaps( string name, EntityMapDefinition entityMap )
        {
            if ( String.IsNullOrEmpty( name ) ) throw new ArgumentNullException( "name" );
            if ( entityMap == null ) throw new ArgumentNullException( "entityMap" );
            // The count is taken before the loop so it can be compared with what was actually
            // added; three table definitions with one unknown name give the logged mismatch 3!=2
            // and a false result.
            int iMapTableCount = entityMap.TableMaps.Count;
            DBTable dbTable;
            foreach ( TableMapDefinition tableMap in entityMap.TableMaps )
            {
                dbTable = GlobalRegistry.AppConnector.TableLibrary.FindTable( tableMap.Name );
                if ( dbTable == null ) continue;
                dbTable.Alias = tableMap.Alias;
                dbTable.JoinType = tableMap.JoinType;
                dbTable.JoinClause = tableMap.JoinClause;
                this.TablesToMap.Add( dbTable );
            }
            int iTableCount = this.TablesToMap.Count;
            if ( iMapTableCount != iTableCount )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.SetTableMaps", "Table Count mismatch ({0}!={1}) for Load of Map {2}!", iMapTableCount, iTableCount, name );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits text of the form alias.field into its two parts. Exactly one dot is required, so
        /// "field" and "a.b.c" fail, and ".field" or "alias." fail on the empty part; on any
        /// failure both outputs stay null.
        /// </summary>
        public bool SplitNamespaceField( string namespaceField, out string tableAlias, out string fieldName )
        {
            if ( namespaceField == null ) throw new ArgumentNullException( "namespaceField" );

            tableAlias = null;
            fieldName = null;

            string[] namespaceParts = namespaceField.Split( '.' );
            if ( namespaceParts == null || namespaceParts.Length != 2 )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.SplitNamespaceField", "Failed Split of Namespace Field {0}!", namespaceField );
                return false;
            }
            tableAlias = namespaceParts[0];
            fieldName = namespaceParts[1];
            if ( String.IsNullOrEmpty( tableAlias ) )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.SplitNamespaceField", "Table Alias after Split of Field Namespace {0} is Empty!", namespaceField );
                return false;
            }
            if ( String.IsNullOrEmpty( fieldName ) )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.SplitNamespaceField", "Field Name after Split of Field Namespace {0} is Empty!", namespaceField );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Convenience overload for callers that need only the field and not the table it belongs
        /// to.
        /// </summary>
        protected DBField FindNamespaceField( string mapName, EntityMapDefinition entityMap, string fieldNameSpace )
        {
            DBTable dbTableSkip;
            return this.FindNamespaceField( mapName, entityMap, fieldNameSpace, out dbTableSkip );
        }

        /// <summary>
        /// Resolves the alias through the definition's own table maps, taking the first table map
        /// with that alias, then looks the table name up in the table library and the field within
        /// it. For example "i.Price", with a table map of alias i and name Item, returns the Price
        /// field of Item.
        /// </summary>
        protected DBField FindNamespaceField( string mapName, EntityMapDefinition entityMap, string fieldNameSpace, out DBTable dbTable )
        {
            if ( String.IsNullOrEmpty( mapName ) ) throw new ArgumentNullException( "mapName" );
            if ( entityMap == null ) throw new ArgumentNullException( "entityMap" );
            if ( String.IsNullOrEmpty( fieldNameSpace ) ) throw new ArgumentNullException( "fieldNameSpace" );

            dbTable = null;

            string tableAlias, fieldName;
            if ( !this.SplitNamespaceField( fieldNameSpace, out tableAlias, out fieldName ) )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.FindNamespaceField", "Failed Namespace Field Split of {0} during Load of Map {1}!", fieldNameSpace, mapName );
                return null;
            }
            string tableName = null;
            foreach ( TableMapDefinition tableMap in entityMap.TableMaps )
            {
                if ( tableMap.Alias == tableAlias )
                {
                    tableName = tableMap.Name;
                    break;
                }
            }
            if ( tableName == null )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.FindNamespaceField", "Failed to Find Table Alias {0} for Load of Map {1}!", tableAlias, mapName );
                return null;
            }
            // Passes true so that a field missing from a known table is logged as an error.
            return this.FindTableField( mapName, tableName, fieldName, out dbTable, true );
        }

        /// <summary>
        /// Returns null with dbTable still null when a name is empty or the table is unknown; when
        /// only the field is missing, dbTable already holds the table found. fLogError controls
        /// only the missing-field message, for callers that probe a table that may lack the field.
        /// </summary>
        protected DBField FindTableField( string mapName, string tableName, string fieldName, out DBTable dbTable, bool fLogError )
        {
            dbTable = null;
            if ( tableName == null || tableName.Length<1 || fieldName == null || fieldName.Length<1 )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.FindTableField", "Unexpected Parameters for Load of Map {0}!", mapName );
                return null;
            }

            dbTable = GlobalRegistry.AppConnector.TableLibrary.FindTable( tableName );
            if ( dbTable == null )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.FindTableField", "Failed to Find Table {0} for Load of Map {1}!", tableName, mapName );
                return null;
            }
            DBField dbField = dbTable.FindField( fieldName );
            if ( dbField == null )
            {
                if ( fLogError ) Logger.LogError( LogCategory.DB, "DBEntityMapper.FindTableField", "Failed to Find Field {0} for Load of Map {1}!", fieldName, mapName );
                return null;
            }
            return dbField;
        }

        /// <summary>
        /// Only IsSyncNeeded and SyncUpdate entries are recognized and any other procedure type is
        /// ignored; if two entries have the same type, the later one wins. The method returns true
        /// in every case.
        /// </summary>
        protected bool SetProcedureMaps( string mapName, EntityMapDefinition entityMap )
        {
            if (String.IsNullOrEmpty( mapName ) ) throw new ArgumentNullException( "mapName" );
            if ( entityMap == null ) throw new ArgumentNullException( "entityMap" );

            foreach ( ProcedureMapDefinition procMap in entityMap.ProcedureMaps )
            {
                switch ( procMap.Type )
                {
                    case ProcedureTypes.IsSyncNeeded:
                        this._isSyncNeededProc = procMap.Name;
                        break;
                    case ProcedureTypes.SyncUpdate:
                        this._entitySyncProc = procMap.Name;
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds a map for a field that components use as a parameter rather than as an entity
        /// property: the direction is FieldParameter and the property is null, so CreateMapEntry
        /// gives it only the FieldParmFlag and asks for no property name.
        /// </summary>
        protected bool AddFieldToPropertyMap( string mapName, EntityMapDefinition entityMap, string fieldName )
        {
            if ( String.IsNullOrEmpty( mapName ) ) throw new ArgumentNullException( "mapName" );
            if ( entityMap == null ) throw new ArgumentNullException( "entityMap" );
            if ( String.IsNullOrEmpty( fieldName ) ) throw new ArgumentNullException( "fieldName" );

            FieldPropertyMap fieldPropMap = new FieldPropertyMap();
            fieldPropMap.Field = fieldName;
            fieldPropMap.FieldDirection = FieldDirections.FieldParameter;
            fieldPropMap.Property = null;
            fieldPropMap.Entity = null;

            // fieldName here is still the namespaced alias.field text, which CreateMapEntry
            // resolves through the definition.
            DBPropertyMap dbPropMap = this.CreateMapEntry( mapName, entityMap, fieldPropMap );
            if ( dbPropMap == null )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.AddFieldToPropertyMap", "Failed to Create Map Entry for Field Property {0} in Load of Map {1}!", fieldName, mapName );
                return false;
            }
            // Appends to _propMaps directly, so this depends on SetPropertyMaps having created the
            // list first; SetPropertyMaps calls SetComponentMaps, which leads here, only after it
            // has done so.
            this._propMaps.Add( dbPropMap );
            return true;
        }

        /// <summary>
        /// Makes sure a component field has a property map: when a map already holds the same
        /// DBField instance it gets SetFieldParmFlag, and otherwise a parameter-only map is
        /// appended. Returns the resolved field, or null when it cannot be found.
        /// </summary>
        protected DBField GetNamespaceField( string mapName, EntityMapDefinition entityMap, string fieldName )
        {
            if ( String.IsNullOrEmpty( mapName ) ) throw new ArgumentNullException( "mapName" );
            if ( entityMap == null ) throw new ArgumentNullException( "entityMap" );
            if ( String.IsNullOrEmpty( fieldName ) ) throw new ArgumentNullException( "fieldName" );

            DBTable dbTable = null;
            DBField dbField = this.FindNamespaceField( mapName, entityMap, fieldName, out dbTable );
            if ( dbField == null )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.GetNamespaceField", "Failed to Find Field {0} in Load of Map {1}!", fieldName, mapName );
                return null;
            }
            // FindPropertyMap(DBField) compares object references, so only a map holding this same
            // DBField instance counts as a match.
            DBPropertyMap fieldVarProp = this.FindPropertyMap( dbField );
            if ( fieldVarProp == null ) AddFieldToPropertyMap( mapName, entityMap, fieldName );
            else fieldVarProp.SetFieldParmFlag();
            return dbField;
        }

        /// <summary>
        /// For each component, resolves the component's own field when it is a field-type
        /// component, and each of its field parameters, into DBField references through
        /// GetNamespaceField. Null parameters are skipped. Resolving a field can append property
        /// maps as a side effect.
        /// </summary>
        protected void SetComponentMaps( string mapName, EntityMapDefinition entityMap )
        {
            DBField dbField;
            ComponentParameter[] parms;
            DBField dbParmField;
            foreach ( ComponentPropertyMap compProp in entityMap.Components ) 
            {
                if ( compProp.IsFieldType() )
                {
                    dbField = this.GetNamespaceField( mapName, entityMap, compProp.Field );
                    compProp.FieldReference = dbField;
                }
                parms = compProp.ComponentParameters;
                if ( parms != null )
                {
                    foreach ( ComponentParameter parm in parms )
                    {
                        if ( parm != null )
                        {
                            if ( parm.IsFieldParameter() )
                            {
                                dbParmField = this.GetNamespaceField( mapName, entityMap, parm.Field );
                                parm.FieldReference = dbParmField;
                            }
                        }
                    }
                }
            }
            // The component list is stored only after every field reference has been attached to
            // it.
            _componentMaps = entityMap.Components;
        }

        private void WarnForDuplicateFieldName( string mapName, EntityMapDefinition entityMap, DBTable dbTable, DBField dbField )
        {
            DBPropertyMap dbPropMapDup = null;
            foreach ( DBPropertyMap dbPropMap in this._propMaps )
            {
                if ( dbPropMap.Table != null && dbPropMap.Table.Alias == dbTable.Alias && dbPropMap.Field != null && dbPropMap.Field.Name == dbField.Name )
                {
                    dbPropMapDup = dbPropMap;
                    break;
                }
            }
            if ( dbPropMapDup != null )
            {
                string tableName = ( dbPropMapDup.Table == null || dbPropMapDup.Table.Name == null || dbPropMapDup.Table.Name.Length<1 ) ? "{NoCurrentTable}" : dbPropMapDup.Table.Name;
                string dupTableName = ( dbTable.Name == null || dbTable.Name.Length<1 ) ? "{NoDuplicateTable}" : dbTable.Name;
                string fieldName = ( dbField.Name == null || dbField.Name.Length<1 ) ? "{NoFieldName}" : dbField.Name;
                Logger.LogWarning( LogCategory.DB, "DBEntityMapper.WarnForDuplicateFieldName", "Field {0} for Table {1} already exists in Property Map in Table {2} for Mapper {3}!", fieldName, dupTableName, tableName, mapName );
            }
            DBTable dbTableDup;
            DBField dbFieldDup;
            foreach ( TableMapDefinition tableMap in entityMap.TableMaps )
            {
                if ( tableMap != null && tableMap.Name != null && tableMap.Name.Length > 0 )
                {
                    dbFieldDup = this.FindTableField( mapName, tableMap.Name, dbField.Name, out  dbTableDup, false );
                    if ( dbFieldDup != null && (object) dbTableDup != (object) dbTable )
                    {
                        string dupTableName = ( dbTableDup == null || dbTableDup.Name == null || dbTableDup.Name.Length < 1 ) ? "{NoTableFound}" : dbTableDup.Name;
                        string dupFieldTableName = ( dbTable == null || dbTable.Name == null || dbTable.Name.Length < 1 ) ? "{NoTableName}" : dbTable.Name;
                        string fieldName = ( dbField.Name == null || dbField.Name.Length < 1 ) ? "{NoFieldName}" : dbField.Name;
                        Logger.LogWarning( LogCategory.DB, "DBEntityMapper.WarnForDuplicateFieldName", "Field {0} for Table {1} already mapped to Table {2} for Mapper {3}!", fieldName, dupFieldTableName, dupTableName, mapName );
                    }
                }
            }
            DBTable dbLookupTable;
            bool fTableHasField;
            foreach ( TableMapDefinition tableMap in entityMap.TableMaps )
            {
                if ( tableMap != null && tableMap.Name != null && tableMap.Name.Length > 0 )
                {
                    dbLookupTable = GlobalRegistry.AppConnector.TableLibrary.FindTable( tableMap.Name );
                    if ( dbLookupTable != null )
                    {
                        fTableHasField = ( dbLookupTable.FindField( dbField.Name ) != null );
                        if ( dbTable.Name != tableMap.Name )
                        {
                            if ( fTableHasField )
                            {
                                string lookupTableName = ( dbLookupTable == null || dbLookupTable.Name == null || dbLookupTable.Name.Length < 1 ) ? "{NoTableCheck}" : dbLookupTable.Name;
                                string lookupFieldTableName = ( dbTable == null || dbTable.Name == null || dbTable.Name.Length < 1 ) ? "{NoTableName}" : dbTable.Name;
                                string fieldname = ( dbField.Name == null || dbField.Name.Length < 1 ) ? "{NoFieldName}" : dbField.Name;
                                Logger.LogWarning( LogCategory.DB, "DBEntityMapper.WarnForDuplicateFieldName", "Field {0} for Table {1} already within Database Table {2} for Mapper {3}!", fieldname, lookupFieldTableName, lookupTableName, mapName );
                            }
                        }
                        else // Must Have The Field Name
                        {
                            if ( !fTableHasField )
                            {
                                string lookupFieldTableName = ( dbTable == null || dbTable.Name == null || dbTable.Name.Length < 1 ) ? "{NoTableName}" : dbTable.Name;
                                string fieldname = ( dbField.Name == null || dbField.Name.Length < 1 ) ? "{NoFieldName}" : dbField.Name;
                                Logger.LogWarning( LogCategory.DB, "DBEntityMapper.WarnForDuplicateFieldName", "Field {0} for Table {1} not found within Database for Mapper {2}!", fieldname, lookupFieldTableName, mapName );
                            }
                        }
                    }
                    else
                    {
                        Logger.LogWarning( LogCategory.DB, "DBEntityMapper.WarnForDuplicateFieldName", "Table {0} not found within Database Table Configuration for Mapper {1}!", tableMap.Name, mapName );
                    }
                }
            }
        }

        /// <summary>
        /// Turns one FieldPropertyMap from the definition into a DBPropertyMap: resolves the
        /// namespaced field to a table and a field, converts the definition's direction into
        /// MapDirection flags, and reads the property name only when the resulting direction needs
        /// one. Returns null after logging on any lookup failure.
        /// </summary>
        protected DBPropertyMap CreateMapEntry( string mapName, EntityMapDefinition entityMap, FieldPropertyMap fieldPropertyMap )
        {
            if ( String.IsNullOrEmpty( mapName ) ) throw new ArgumentNullException( "mapName" );
            if ( entityMap == null ) throw new ArgumentNullException( "entityMap" );
            if ( fieldPropertyMap == null ) throw new ArgumentNullException( "fieldPropertyMap" );

            string fieldName = fieldPropertyMap.Field;
            if ( fieldName == null || fieldName.Length < 1 )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.CreateMapEntry", "Invalid Field Name in Load of Map {0}!", mapName );
                return null;
            }
            DBTable dbTable;
            DBField dbField = this.FindNamespaceField( mapName, entityMap, fieldName, out dbTable );
            if ( dbTable == null || dbField == null )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.CreateMapEntry", "Failed to Find Field Named {0} in Table for Load of Map {1}!", fieldName, mapName );
                return null;
            }
            // Conversion as written: Both gives PropertyToField plus FieldToProperty, ToField
            // gives PropertyToField, ToProperty gives FieldToProperty, FieldParameter gives only
            // FieldParmFlag, and Calculated or any other value leaves None.
            DBPropertyMap.MapDirection direction = DBPropertyMap.MapDirection.None;
            switch ( fieldPropertyMap.FieldDirection )
            {
                case FieldDirections.Both:
                    direction = DBPropertyMap.MapDirection.PropertyToField | DBPropertyMap.MapDirection.FieldToProperty;
                    break;
                case FieldDirections.ToField:
                    direction = DBPropertyMap.MapDirection.PropertyToField;
                    break;
                case FieldDirections.ToProperty:
                    direction = DBPropertyMap.MapDirection.FieldToProperty;
                    break;
                case FieldDirections.FieldParameter:  // Never Load Fields
                    direction |= DBPropertyMap.MapDirection.FieldParmFlag;
                    break;
                case FieldDirections.Calculated: // Not handled Here!
                    break;
                default:
                    break;
            }

            // Translate Directions from Definitions into Entity Mapper Field Property Directions
            string propertyName = null;
            string nestedObj = null;
            // Property and Entity are read from the definition only when IsPropertyRequired
            // accepts the direction; otherwise both stay null in the new map.
            if ( DBPropertyMap.IsPropertyRequired( direction ) )
            {
                propertyName = fieldPropertyMap.Property;
                if ( propertyName == null || propertyName.Length < 1 )
                {
                    Logger.LogError( LogCategory.DB, "DBEntityMapper.CreateMapEntry", "Invalid Property Name in Load of Map {0}!", mapName );
                    return null;
                }
                nestedObj = fieldPropertyMap.Entity;
            }
            // IsBusinessKey is carried over so that DomainIdPropertyName and LoadByDomainId can
            // find the entity's business key later.
            DBPropertyMap dbPropMap = new DBPropertyMap( dbTable, dbField.Name, nestedObj, propertyName, direction, fieldPropertyMap.IsBusinessKey );
            return dbPropMap;
        }

        /// <summary>
        /// Set Property Maps
        /// </summary>
        /// <param name="entityMap"></param>
        /// <returns></returns>
        protected bool SetPropertyMaps( string mapName, ArrayList maps, EntityMapDefinition entityMap )
        {
            // Rejects a null map name and one that is empty or only blanks, before any state is
            // changed.
            if ( mapName == null ) throw new ArgumentNullException( "mapName" );
            if ( mapName.Trim().Length == 0 ) throw new ArgumentException( "mapName parameter is empty of contains blanks" );
            if ( entityMap == null ) throw new ArgumentNullException( "entityMap" );
   
            // Replaces any previous list, so each call rebuilds the property maps from scratch;
            // definitions that CreateMapEntry rejects are left out, and CreateMapEntry has already
            // logged why.
            _propMaps = new List<DBPropertyMap>();
            // The first map created successfully becomes the id map. If the first definition
            // fails, for example because its alias is unknown, the second one becomes the id map
            // instead.
            bool fFirstMap = false;
            // Set Property Maps
            DBPropertyMap dbPropMap = null;
            foreach ( FieldPropertyMap fieldMap in entityMap.Properties )
            {
                dbPropMap = this.CreateMapEntry( mapName, entityMap, fieldMap );
                if ( dbPropMap != null )
                {
                    _propMaps.Add( dbPropMap );
                    if ( !fFirstMap )
                    {
                        _entityIdMap = dbPropMap;
                        fFirstMap = true;
                    }
                }
            }

            // Setup Entity Association Maps
            string propName, mapper2Name, lockProperty, keyProperty, indexProperty;
            EntityMapDefinition map, map2;
            FieldPropertyMap pmap;
            FieldPropertyMap pmap2;
            List<AssociationPropertyMap> assocMaps = entityMap.AssociationMaps;
            // The array is sized for every association definition, but i counts only entries that
            // are actually stored, so rejected ones leave unused slots only at the end, which are
            // cut off after the loop.
            int count = assocMaps.Count;
            this._entityAssocMaps = new EntityAssociationMap[count];
            int i = 0;
            foreach ( AssociationPropertyMap assocMap in assocMaps )
            {
                // Each association needs a property name, a mapper name, a lock property, a key
                // property and an index property; one that lacks any of them is logged and
                // skipped.
                if (assocMap == null) continue;
                propName = assocMap.Property;
                if ( propName == null || propName.Length < 1 )
                {
                    Logger.LogError( LogCategory.DB, "DBEntityMapper.SetPropertyMaps", "No Property Name for Association Map in Map {0}!", mapName );
                    continue;
                }
                mapper2Name = assocMap.Mapper;
                if ( mapper2Name == null || mapper2Name.Length < 1 )
                {
                    Logger.LogError( LogCategory.DB, "DBEntityMapper.SetPropertyMaps", "No Mapper Name for Assocation Map Property {0} in Map {1}!", propName, mapName );
                    continue;
                }
                lockProperty = assocMap.AssociationLock;
                if ( lockProperty == null || lockProperty.Length < 1 )
                {
                    Logger.LogError( LogCategory.DB, "DBEntityMapper.SetPropertyMaps", "No Association Lock for Association Map Property {0} in Map {1}", propName, mapName );
                    continue;
                }
                keyProperty = assocMap.AssociationKey;
                if ( keyProperty == null || keyProperty.Length < 1 )
                {
                    Logger.LogError( LogCategory.DB, "DBEntityMapper.SetPropertyMaps", "No Association Key for Association Map Property {0} in Map {1}", propName, mapName );
                    continue;
                }
                indexProperty = assocMap.AssociationIndex;
                if ( indexProperty == null || indexProperty.Length < 1 )
                {
                    Logger.LogError( LogCategory.DB, "DBEntityMapper.SetPropertyMaps", "No Association Index for Association Map Property {0} in Map {1}!", propName, mapName );
                    continue;
                }

                // These lookups only check the definitions: a missing map or property is logged,
                // but the association is still created. The lock property is looked up in this
                // mapper's own definition, and the key and index properties in the associated
                // mapper's definition.
                map = MapBuilder.FindMap( maps, mapName );
                if ( map == null ) Logger.LogError( LogCategory.DB, "DBEntityMapper.SetPropertyMaps", "No Entity Mapper Named '{0}' Defined for Association Map Creation!", mapName );
                pmap = MapBuilder.FindFieldPropertyMap( map, lockProperty );
                if ( pmap == null ) Logger.LogError( LogCategory.DB, "DBEntityMapper.SetPropertyMaps", "No Association Lock Named '{0}' for Association Map {1} Creation of Mapper {2}!", lockProperty, mapper2Name, mapName );
                map2 = MapBuilder.FindMap( maps, mapper2Name );
                if ( map2 == null ) Logger.LogError( LogCategory.DB, "DBEntityMapper.SetPropertyMaps", "No Entity Mapper Named '{0}' Defined for Association Map Creation for Mapper {1}!", mapper2Name, mapName );
                pmap2 = MapBuilder.FindFieldPropertyMap( map2, keyProperty );
                if ( pmap2 == null ) Logger.LogError( LogCategory.DB, "DBEntityMapper.SetPropertyMaps", "No Association Key Named '{0}' for Association Map {1} Creation of Mapper {2}!", keyProperty, mapper2Name, mapName );
                pmap2 = MapBuilder.FindFieldPropertyMap( map2, indexProperty );
                if ( pmap2 == null ) Logger.LogError( LogCategory.DB, "DBEntityMapper.SetPropertyMaps", "No Association Index Property Named '{0}' for Association Map {1} Creation of Mapper {2}!", indexProperty, mapper2Name, mapName );

                // Stored in slot i only after every required name is present, then i moves to the
                // next slot.
                this._entityAssocMaps[i] = new EntityAssociationMap( mapper2Name, lockProperty, keyProperty, indexProperty, propName, assocMap.DeleteAction );
                i++;
            }
            // For example, three definitions with one missing its mapper name leave i at 2, and
            // the array is resized to length 2.
            if ( i < count ) Array.Resize( ref this._entityAssocMaps, i );
            // Set Mapping for Components
            SetComponentMaps( mapName, entityMap );
            // Returns true whenever the arguments are valid; individual map failures show up only
            // in the log.
            return true;
        }

        /// <summary>
        /// Finds the definition by name; an unknown name returns false without logging, and a
        /// definition with no tables is logged and returns false before any map is set. Otherwise
        /// it sets tables, procedures and properties in that order and returns true.
        /// </summary>
        private bool LoadMap( string mapName, ArrayList maps)
        {
            if ( mapName == null ) throw new ArgumentNullException( "mapName" );
            if ( maps == null ) throw new ArgumentNullException( "maps" );

            EntityMapDefinition entityMap = MapBuilder.FindMap( maps, mapName );
            if ( entityMap == null ) return false;

            int iTableMapCount = entityMap.TableMaps.Count;
            if ( iTableMapCount < 1 )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.LoadMap", "No Table Maps for Load of Map {0}!", mapName );
                return false;
            }

            // SET TABLE MAPS
            SetTableMaps( mapName, entityMap );

            SetProcedureMaps( mapName, entityMap );

            // SET PROPERTY MAPS
            SetPropertyMaps( mapName, maps, entityMap );
            return true;
        }

        /// <summary>
        /// Creates the entity through reflection with CreateInstance and a null argument list, so
        /// the type's parameterless constructor is used, and NonPublic lets a non-public
        /// constructor work too. The "as" cast gives null if the created object is not an Entity.
        /// </summary>
        public sealed override Entity EntityFactory()
        {
            object[] args = null;
            object ooo = this.EntityType.InvokeMember( null,
                BindingFlags.DeclaredOnly |
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance, null,
                null, args);
            Entity newEntity = ooo as Entity;
            return newEntity;
        }

        /// <summary>
        /// Get Property Map given Property Name
        /// </summary>
        /// <param name="propertyName">Name of Property</param>
        /// <returns>return property map or null</returns>
        public DBPropertyMap GetPropertyMap( string propertyName )
        {
            // Returns the first map whose PropertyName equals the given text exactly, or null.
            // Because it goes through PropMaps it never fails on a list that has not been created.
            foreach ( DBPropertyMap propMap in this.PropMaps )
            {
                if ( propMap.PropertyName == propertyName ) return propMap;
            }
            return null;
        }

        /// <summary>
        /// Set Join Fields for Multi-Table Entities
        /// </summary>
        /// <param name="joinFields">Table Join Fields 0=joinField1, 1=joinField2</param>
        public void SetJoinFields( string[] joinFields )
        {
            // Both clauses are cleared first, so every early return below leaves them null rather
            // than holding an older join.
            this._joinClause = null;
            this._outerJoinClause = null;
            if ( joinFields == null ) return;
            // Only a mapper with exactly two tables gets a join; one or three tables leave both
            // clauses null.
            if ( this.TablesToMap.Count != 2 ) return;
            DBTable table1 = this.TablesToMap[0];
            DBTable table2 = this.TablesToMap[1];
            if ( table1 == null || table2 == null ) return;

            // joinFields must hold at least two names, index 0 for the first table and 1 for the
            // second: aliases a and b with {"ItemId","ItemId"} give (a.ItemId = b.ItemId) here and
            // (a.ItemId *= b.ItemId) for the outer clause.
            this._joinClause = String.Format( "({0}.{1} = {2}.{3})", table1.Alias, joinFields[0], table2.Alias, joinFields[1] );
            this._outerJoinClause = String.Format( "({0}.{1} *= {2}.{3})", table1.Alias, joinFields[0], table2.Alias, joinFields[1] );

            // The join fields are stored only after both clauses have been built.
            this._joinFields = joinFields;
        }

        /// <summary>
        /// Load Entity By Id from the Database.
        /// </summary>
        /// <param name="entity">Entity To Load</param>
        /// <param name="id">Id of Entity to Load</param>
        /// <returns>true - load was successful</returns>
        public virtual bool Load(Entity entity, int id)
        {
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.Load", "Looking for {0} in entity {1}", id, entity.EntityName);

            // An id of 0 stands for no entity, so the method returns false without running a
            // query.
            if ( id == 0 ) return false;

            // The id map is null when no property map could be created for this mapper, for
            // example when no definition was found.
            if (_entityIdMap == null)
            {
                // This is a mapping error to verify that there is a valid ID property to logon to ... an Entity without an ID is just bad.
                Logger.LogError(LogCategory.DB, "DBEntityMapper.Load", "Unable to Load entity.  _entityIdMap Property Map is NULL for Id={0} for {1} Entity!", id, entity.EntityName);
                return false;
            }
            // The id is passed as text because LoadById takes every key value as a string,
            // whatever its type.
            bool retVal = this.LoadById( entity, _entityIdMap, id.ToString() );
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.Load", "Loaded {0} entity {1}", retVal, id, entity.EntityName);
            if (retVal)
            {
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.Load", "Entity: Id ({0}), GarlavexId ({1}), GlobalId ({2})", entity.Id, entity.GarlavexId, entity.GlobalId);
            }

            return retVal;
        }

        /// <summary>
        /// Load Entity By GARLAVEX Id from the Database.
        /// </summary>
        /// <param name="entity">Entity To Load</param>
        /// <param name="id">Id of Entity to Load</param>
        /// <returns>true - load was successful</returns>
        public virtual bool LoadByGarlavexId(Entity entity, int id)
        {
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.LoadByGarlavexId", "Looking for {0} in entity {1}", id, entity.EntityName);

            // As in Load, an id of 0 returns false before any lookup.
            if ( id == 0 ) return false;

            // If no GarlavexId property is mapped, the map is null and LoadById throws
            // ArgumentNullException for idField.
            DBPropertyMap garlavexIdPropMap = this.GetPropertyMap( "GarlavexId" );
            bool retVal = this.LoadById( entity, garlavexIdPropMap, id.ToString() );
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.LoadByGarlavexId", "Loaded {0} entity {1}", retVal, id,
                entity.EntityName);
            if (retVal)
            {
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.LoadByGarlavexId", "Entity: Id ({0}), GarlavexId ({1}), GlobalId ({2})", entity.Id, entity.GarlavexId, entity.GlobalId);
            }
            return retVal;
        }

        /// <summary>
        /// Load Entity By External Id
        /// </summary>
        /// <param name="entity">Entity To Load</param>
        /// <param name="id">External Id of Entity to Load</param>
        /// <returns>true - load successful</returns>
        public virtual bool LoadByExternalId(Entity entity, string searchProperty, int id)
        {
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.LoadByExternalId", "Looking for {0} by {2} in entity {1}", id, entity.EntityName, searchProperty);
            if ( id == 0 ) return false;

            // searchProperty can name any mapped property; if it is not mapped, LoadById receives
            // null and throws ArgumentNullException.
            DBPropertyMap garlavexIdPropMap = this.GetPropertyMap( searchProperty );
            bool retVal = this.LoadById( entity, garlavexIdPropMap, id.ToString() );
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.LoadByGarlavexId", "Loaded {0} entity {1}", retVal, id,
                entity.EntityName);
            if (retVal)
            {
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.LoadByGarlavexId", "Entity: Id ({0}), GarlavexId ({1}), GlobalId ({2})", entity.Id, entity.GarlavexId, entity.GlobalId);
            }
            return retVal;
        }

        /// <summary>
        /// Load entity based on the Domain Id property is denoted as GlobalId
        /// </summary>
        public string DomainIdPropertyName
        {
            get
            {
                // Returns the first map marked as a business key in map order; if none is marked
                // it returns "GlobalId", whether or not a GlobalId property is mapped.
                foreach ( DBPropertyMap propMap in PropMaps )
                {
                    if ( propMap.IsBusinessKey )
                        return propMap.PropertyName;
                }
                return "GlobalId";
            }
        }

        /// <summary>
        /// Get the primary business key value
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public virtual object GetBusinessKey( Entity entity )
        {
            if ( entity == null )
                throw new ArgumentNullException( "entity" );
            // Reads whichever property DomainIdPropertyName picks, with no nested object.
            return GetPropertyValue( entity, DomainIdPropertyName, null );
        }

        /// <summary>
        /// Load entity based on the Domain Id property.
        /// </summary>
        public virtual bool LoadByDomainId( Entity entity, object businessKey )
        {
            if ( entity == null )
                throw new ArgumentNullException( "entity" );
            if ( businessKey == null )
                return false;
            // Makes the same choice as DomainIdPropertyName, but when no business key exists and
            // no GlobalId map exists it returns false instead of loading. The key is passed as
            // text, so an int 15 becomes "15".
            foreach ( DBPropertyMap propMap in PropMaps )
            {
                if ( propMap.IsBusinessKey )
                    return LoadById( entity, propMap, businessKey.ToString() );
            }
            DBPropertyMap globalIdMap = GetPropertyMap( "GlobalId" );
            if ( globalIdMap != null )
                return LoadById( entity, globalIdMap, businessKey.ToString() );
            return false;
        }

        /// <summary>
        /// Load Entity By External Id
        /// </summary>
        /// <param name="entity">Entity To Load</param>
        /// <param name="strId">External Id of Entity to Load</param>
        /// <returns>true - load successful</returns>
        public virtual bool LoadByExternalId(Entity entity, string searchProperty, string strId)
        {
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.LoadByExternalId", "Entering", strId, entity.EntityName, searchProperty);
            if ( entity == null ) throw new ArgumentNullException( "entity" );
            if ( searchProperty == null ) throw new ArgumentNullException( "searchProperty" );
            if ( strId == null ) return false;

            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.LoadByExternalId", "Looking for {0} by {2} in entity {1}", strId, entity.EntityName, searchProperty);
            // The text "0" is treated as no id, matching the 0 check in the integer overloads.
            if ( strId == "0" ) return false;

            DBPropertyMap lookupIdPropMap = this.GetPropertyMap( searchProperty );
            // Single quotes are doubled before the lookup, so O'Neil is passed to LoadById as
            // O''Neil.
            bool retVal = this.LoadById( entity, lookupIdPropMap, strId.Replace("'", "''") );
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.LoadByExternalId", "Loaded {0} entity {1}", retVal, entity.EntityName);
            if (retVal)
            {
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.LoadByGarlavexId", "Entity: Id ({0}), GarlavexId ({1}), GlobalId ({2})", entity.Id, entity.GarlavexId, entity.GlobalId);
            }
            return retVal;
        }

        /// <summary>
        /// Can Synchronize Check into Dependent Entities
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public virtual bool CanSynchronize( Entity entity )
        {
            // Asks the entity whether its dependent entities are ready; any exception from that
            // check is logged and reported as false.
            bool retValue = false;
            try
            {
                retValue = entity.DependentEntitiesOk();
            }
            catch ( Exception e )
            {
                Logger.LogException( LogCategory.EntityMapper, e, "DBEntityMapper.CanSynchronize" );
                return false;
            }
            return retValue;
        }

        /// <summary>
        /// Load Associations
        /// </summary>
        /// <param name="entity">Entity To Get Association From</param>
        /// <returns>true - association load successful</returns>
        public virtual bool LoadAssociations( Entity entity, bool loadSubTree, bool fCheckDependentEntities )
        {
            // For each association, reads the lock value from this entity, searches the associated
            // mapper for entities whose IdProperty equals it, and stores the result according to
            // the target property's type: an EntityCollection keyed by index, an ArrayList holding
            // all, or else just the first. An empty search result leaves the property untouched.
            if ( entity == null )
                throw new ArgumentNullException( "entity" );
            if ( _entityAssocMaps == null )
                return true;
            int id;
            ArrayList entities;
            EntityCollection ec;
            object objIdx;
            int idx;
            foreach ( EntityAssociationMap assocMap in _entityAssocMaps )
            {
                id = assocMap.GetLockValue( entity );
                entities = assocMap.EntityMapper.Search( assocMap.IdProperty, id );
                if ( entities != null && entities.Count > 0 )
                {
                    // In the EntityCollection case, when fCheckDependentEntities is set, any child
                    // that fails DependentEntitiesOk makes the whole method return false;
                    // associations assigned earlier in the loop remain set on the entity.
                    if ( entity.GetPropertyType( assocMap.PropertyName ) == typeof( EntityCollection ) )
                    {
                        ec = new EntityCollection();
                        foreach ( Entity entity2 in entities )
                        {
                            if ( fCheckDependentEntities && !entity2.DependentEntitiesOk() )
                            {
                                return false;
                            }
                            // The index property must hold a boxed int, which becomes the
                            // collection key; a child whose index is 3 is stored under
                            // BusinessId(3).
                            objIdx = entity2.GetPropertyValue( assocMap.IndexProperty );
                            if ( objIdx != null )
                            {
                                idx = (int)objIdx;
                                ec[new BusinessId( idx )] = entity2;
                                // Children in a collection load their own associations with
                                // loadSubTree false, so recursion goes one level further here,
                                // while the other branch below passes loadSubTree on and recurses
                                // through every level.
                                if ( loadSubTree )
                                {
                                    if ( !entity2.LoadAssociations( false, fCheckDependentEntities ) )
                                    {
                                        return false;
                                    }
                                }
                            }
                            else // Warn About Missing Data
                            {
                                string entityName = ( entity2.EntityName == null ) ? "{NullEntityName}" : entity2.EntityName;
                                string idxProperty = ( assocMap.IndexProperty == null ) ? "{NullIndexProperty}" : assocMap.IndexProperty;
                                Logger.LogWarning( LogCategory.DB, "DBEntityMapper.LoadAssociations", "Association Entity {0} does not have Property Value for {1}!", entityName, idxProperty );
                            }
                            // Reset runs on every child in the collection case, including those
                            // left out of the collection for lacking an index value.
                            entity2.Reset();
                        }
                        entity.SetPropertyValue( assocMap.PropertyName, ec );
                    }
                    else
                    {
                        if ( loadSubTree )
                        {
                            foreach ( Entity childEntity in entities )
                            {
                                if ( !childEntity.LoadAssociations( loadSubTree, fCheckDependentEntities ) )
                                {
                                    return false;
                                }
                            }
                        }
                        // An ArrayList property receives every associated entity, in the order the
                        // search returned them.
                        if ( entity.GetPropertyType( assocMap.PropertyName ) == typeof( ArrayList ) )
                        {
                            entity.SetPropertyValue( assocMap.PropertyName, entities ); // Return ALL Association Entities
                        }
                        else
                        {
                            // Any other property type receives only the first entity; extra rows
                            // are logged, so three matches produce a warning that reports 3
                            // entries and entities[0] is assigned.
                            if ( entities.Count > 1 )
                            {
                                string entityName = ( entity.EntityName == null ) ? "{NullEntityName}" : entity.EntityName;
                                string propName = ( assocMap.PropertyName == null ) ? "{NullPropertyName}" : assocMap.PropertyName;
                                Logger.LogWarning( LogCategory.DB, "DBEntityMapper.LoadAssociations", "Entity {0} has associated map for property {1} with {2} entries [1 expected]!", entityName, propName, entities.Count );
                            }
                            entity.SetPropertyValue( assocMap.PropertyName, entities[0] ); // Return FIRST Association Entity!!!!
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Save Associations
        /// </summary>
        /// <param name="entity">Entity To Save Association To</param>
        /// <param name="isEntitySync">True - Savings Entity For Synchronization</param>
        /// <param name="saveType">Entity Save Type</param>
        public void SaveAssociations(Entity entity, bool isEntitySync, EntitySaveType saveType)
        {
            // For each association whose property has a value, saves the associated entity or
            // entities through the associated mapper with the same isEntitySync flag and save
            // type.
            if ( entity == null )
                throw new ArgumentNullException( "entity" );
            if ( _entityAssocMaps == null )
                return;
            object objEntity;
            IEnumerable entities;
            foreach ( EntityAssociationMap assocMap in this._entityAssocMaps )
            {
                objEntity = entity.GetPropertyValue( assocMap.PropertyName );
                if ( objEntity != null )
                {
                    // When GetEntitiesList returns null, the value is treated as a single entity
                    // and cast to Entity directly in the else branch below.
                    entities = EntitySupport.GetEntitiesList(objEntity);
                    if (entities != null)
                    {
                        foreach (Entity entity2 in entities)
                        {
                            // Only children whose SyncResult is still None are saved, so a child
                            // that already carries any result is skipped in this pass.
                            if ( entity2.SyncResult == DataSyncResult.None )
                            {
                                // A child without a link id gets this entity's lock value before
                                // it is saved, so a newly created child points at its parent's
                                // key.
                                if ( entity2.GetPropertyValue( assocMap.IdProperty ) == null )
                                {
                                    int id = assocMap.GetLockValue( entity );
                                    entity2.SetPropertyValue( assocMap.IdProperty, id );
                                }
                                assocMap.EntityMapper.Save( entity2, isEntitySync, saveType );
                            }
                        }
                    }
                    else
                    {
                        // A single associated entity is saved without the SyncResult and link-id
                        // checks that list members get.
                        assocMap.EntityMapper.Save((Entity)objEntity, isEntitySync, saveType);
                    }
                }
            }
        }

        /// <summary>
        /// Find an (Applied) Entity (or its first Matching Entity) Based on Criteria from a Stored Procedure Search
        /// </summary>
        /// <param name="procName">Name of Procedure to Locate Entities</param>
        /// <param name="parmNameValuePairs">Execution Parameters in Name,Value Pairs Exactly How They Should Appear in Search</param>
        /// <returns>Entity (Or null)</returns>
        public Entity SearchProcedure( string procName, params object[] parmNameValuePairs )
        {
            // Loads every entity through GetAll and compares property values in memory; no SQL
            // filter is built from the pairs.
            if ( procName == null ) throw new ArgumentNullException("procName");
            if ( parmNameValuePairs == null ) throw new ArgumentNullException("parmNameValuePairs");
            // An odd number of arguments cannot form name and value pairs, so the method logs and
            // returns null.
            if ( ( parmNameValuePairs.Length % 2 ) != 0 )
            {
                int pnvpCount = parmNameValuePairs == null ? 0 : parmNameValuePairs.Length;
                Logger.LogError( LogCategory.DB, "DBEntityMapper.SearchProcedure", "Incorrect Number of Name Value Pairs {0}!", pnvpCount );
                return null;
            }
            Entity best = null;
            ArrayList entities = GetAll();
            if ( entities != null && entities.Count > 0 )
            {
                int parmPairCount = parmNameValuePairs.Length / 2;

                int parmPairMatches;
                int n;
                bool fValuesMatch;
                string parmName;
                object parmValue;
                string parmValueString;
                object entityValue;
                string entityValueString;
                foreach ( Entity entity in entities )
                {
                    parmPairMatches = 0;
                    // Pairs are checked in order and the loop stops at the first mismatch, so
                    // parmPairMatches counts only the leading run of matching pairs. With pairs
                    // (Name,"A",Size,2), an entity with Name A and Size 3 scores 1 and an entity
                    // with both scores 2.
                    for ( n = 0; n < parmNameValuePairs.Length; n += 2 )
                    {
                        fValuesMatch = false;
                        parmName = parmNameValuePairs[n] as String;
                        parmValue = parmNameValuePairs[n + 1];
                        if ( parmName != null && parmValue != null )
                        {
                            // Both sides are formatted with "{0}", so the int 2 and the text "2"
                            // compare equal, and a null entity value formats as an empty string.
                            parmValueString = String.Format( "{0}", parmValue );
                            entityValue = entity.GetPropertyValue( parmName );
                            if ( parmValueString != null && parmValue != null )
                            {
                                entityValueString = String.Format( "{0}", entityValue );
                                if ( parmValueString == entityValueString )
                                {
                                    parmPairMatches++;
                                    fValuesMatch = true;
                                }
                            }
                        }
                        if ( !fValuesMatch ) break;
                    }
                    // A full match is returned at once; otherwise the first entity that matched at
                    // least the first pair is kept as the best candidate.
                    if ( parmPairMatches == parmPairCount )
                    {
                        best = entity;
                        break;
                    }
                    if ( parmPairMatches > 0 && best == null )
                    {
                        best = entity;
                    }
                }
                // With no partial match at all, the first entity from GetAll is returned anyway;
                // only an empty result gives null.
                if ( best == null )
                {
                    best = entities[0] as Entity;
                }
            }
            return best;
        }

        /// <summary>
        /// Search By Property
        /// </summary>
        /// <param name="searchProperty">indexed column to search for over entities</param>
        /// <param name="searchValue">search for value inside column</param>
        /// <returns>List of entities that index on search property with search value - empty, if nothing found</returns>
        public ArrayList Search(string searchProperty, object searchValue)
        {
            if ( searchProperty == null ) throw new ArgumentNullException( "searchProperty" );
            // A null search value returns an empty list without querying, unlike the ordered
            // overload below, which passes the null value on to the criteria.
            if (searchValue == null ) return new ArrayList(); // one of the usual cases
            DBEntityMapCriteria criteria = new DBEntityMapCriteria( this, searchProperty, searchValue );
            return Search( criteria );
        }

        /// <summary>
        /// Search By Order
        /// </summary>
        /// <param name="searchProperty">indexed column to search for over entities</param>
        /// <param name="searchValue">search for value inside column</param>
        /// <param name="orderProperty">Property Column to Order On</param>
        /// <returns>List of entities that index on search property with search value - empty, if nothing found</returns>
        public ArrayList Search( string searchProperty, object searchValue, string orderProperty )
        {
            if ( searchProperty == null ) throw new ArgumentNullException( "searchProperty" );
            // Adds an ordering property; searchValue is passed through to the criteria unchanged,
            // even when it is null.
            DBEntityMapCriteria criteria = new DBEntityMapCriteria( this, searchProperty, searchValue, orderProperty );
            return Search( criteria );
        }

        /// <summary>
        /// Perform a Search for the Given Column Values and Get Back a DataSet as a Result.
        /// </summary>
        /// <param name="properties">Property Names of Return Columns</param>
        /// <param name="orderProperty">Which Column To Sort By (Can Be Null)</param>
        /// <returns>A Database Dataset.</returns>
        public DataSet Search( string[] properties, string orderProperty )
        {
            // Returns a DataSet of the requested columns with no filter, ordered by orderProperty
            // when one is given.
            return GetDataSet( properties, null, null, orderProperty );
        }

        /// <summary>
        /// Perform a Search for the Given Column Values and Get Back a DataSet as a Result.
        /// </summary>
        /// <param name="properties">Property Names of Return Columns</param>
        /// <param name="orderProperty">Which Column To Sort By (Can Be Null)</param>
        /// <returns>A Database Dataset.</returns>
        public DataSet Search( string searchProperty, object searchValue, string[] properties, string orderProperty )
        {
            if ( searchProperty == null ) throw new ArgumentNullException( "searchProperty" );
            // Same DataSet result, filtered on one property value.
            return GetDataSet( properties, searchProperty, searchValue, orderProperty );
        }

        /// <summary>
        /// Get Count of Entities Based on Indexed Search
        /// </summary>
        /// <param name="searchProperty">Search property</param>
        /// <param name="searchValue">Value inside Search Property</param>
        /// <returns>Number of Entities Matching the Search</returns>
        public int GetCount( string searchProperty, object searchValue )
        {
            if ( searchProperty == null ) throw new ArgumentNullException( "searchProperty" );
            DBEntityMapCriteria criteria = new DBEntityMapCriteria( this, searchProperty, searchValue );
            // A Search directive is held while the count query runs and is disposed once the
            // reader and DataAccess are closed.
            SwitchDirective switchDirective = new SwitchDirective( this, ExecuteDirectives.Search );
            string countSql = criteria.BuildSelectCountStatement();
            int count = 0;
            using ( DataAccess dataAccess = new DataAccess() )
            {
                using ( DbDataReader reader = dataAccess.ExecuteReader( countSql ) )
                {
                    // The value read last wins; a count statement normally returns one row, and if
                    // there are no rows the result stays 0.
                    while ( reader.Read() )
                    {
                        count = reader.GetInt32( 0 );
                    }
                }
            }
            switchDirective.Dispose();
            return count;
        }

        /// <summary>
        /// Get Total Count of Entities in Mapper
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            // Counts every entity without a filter and, unlike the filtered overload, without
            // switching the component directive.
            DBEntityMapCriteria criteria = new DBEntityMapCriteria( this );
            string countSql = criteria.BuildSelectCountStatement();
            int count = 0;
            using ( DataAccess dataAccess = new DataAccess() )
            {
                using ( DbDataReader reader = dataAccess.ExecuteReader( countSql ) )
                {
                    while ( reader.Read() )
                    {
                        count = reader.GetInt32( 0 );
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Get Count of Entities Based on Criteria
        /// </summary>
        /// <param name="criteria">Search Criteria</param>
        /// <returns>Number of Entities Matching Criteria</returns>
        public int GetCount( DBEntityMapCriteria criteria )
        {
            string selSql = criteria.BuildSelectCountStatement();
            int count = 0;
            using ( DataAccess dataAccess = new DataAccess() )
            {
                // Uses ExecuteScalar; a result that is not a boxed int, such as null or DBNull,
                // leaves the count at 0.
                object countObj = dataAccess.ExecuteScalar( selSql );
                if ( countObj != null && countObj is int ) count = (int) countObj;
            }
            return count;
        }

        /// <summary>
        /// Search By Criteria
        /// </summary>
        /// <param name="criteria">Search Criteria</param>
        /// <param name="properties">Property Names of Return Columns</param>
        /// <returns>A Database Dataset.</returns>
        public virtual DataSet Search( DBEntityMapCriteria criteria, string[] properties )
        {
            if ( criteria == null )
                throw new ArgumentNullException( "criteria" );
            if ( properties == null )
                throw new ArgumentNullException( "properties" );

            // The Search directive stays in effect while the DataSet is filled and is disposed
            // after the DataAccess closes.
            SwitchDirective switchDirective = new SwitchDirective( this, ExecuteDirectives.Search );

            string sqlCmd = criteria.BuildSelectStatement( properties );
            DataSet dataSet = new DataSet();
            using ( DataAccess dataAccess = new DataAccess() )
            {
                dataAccess.Fill( sqlCmd, dataSet );
            }
            switchDirective.Dispose();
            return dataSet;
        }

        /// <summary>
        /// Searches the database
        /// </summary>
        /// <param name="criteria">Search Criteria</param>
        /// <returns>ArrayList</returns>
        public virtual ArrayList Search(DBEntityMapCriteria criteria)
        {
            // Runs the criteria's SELECT and builds one entity per row through EntityFactory and
            // LoadEntityFromDataReader, under a Search directive so search components can run
            // during loading.
            if ( criteria == null ) throw new ArgumentNullException( "criteria" );
            SwitchDirective switchDirective = new SwitchDirective( this, ExecuteDirectives.Search );
            ArrayList entities = new ArrayList();

            int iFirstIndex = -1;
            int iLastIndex = 0;
            // Paging counts rows on the client: PageSize 10 with PageNum 2 gives first index 20
            // and last index 29. With PageSize 0, iFirstIndex stays -1 and every row is loaded.
            if ( criteria.PageSize > 0 )
            {
                iFirstIndex = criteria.PageSize * criteria.PageNum;
                iLastIndex = iFirstIndex + criteria.PageSize - 1;
            }
            string sqlCmd = criteria.BuildSelectStatement();
            Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Expanded, "Search(DBEEntityMapCriteria", "Query: {0}", sqlCmd);
           using (DataAccess dataAccess = new DataAccess( ))
            {
                int iCurrentIndex = 0;
                // The reader is closed before the loop that follows it calls OnPostLoadEntity on
                // each loaded entity.
                using ( DbDataReader dataReader = dataAccess.ExecuteReader( sqlCmd ) )
                {
                    while ( dataReader.Read() )
                    {
                        // Rows before the first index are read but skipped, so page 2 of size 10
                        // reads rows 0 to 19 without building entities for them.
                        if ( criteria.PageSize == 0 || iFirstIndex == -1 || iCurrentIndex >= iFirstIndex )
                        {
                            Entity entity = EntityFactory();
                            this.LoadEntityFromDataReader( dataReader, entity );
                            entities.Add( entity );
                            // Each entity is Reset right after its fields are loaded, before
                            // OnPostLoadEntity runs on it.
                            entity.Reset();
                        }
                        iCurrentIndex++;
                        // Stops reading as soon as the last row of the page has been passed, so
                        // with last index 29 the loop ends after the thirtieth row.
                        if ( criteria.PageSize > 0 && iCurrentIndex > iLastIndex ) break;
                    }
                }
                // Call OnPostLoadEntity here.
                foreach ( Entity addEntity in entities )
                    OnPostLoadEntity( addEntity );
            }
            switchDirective.Dispose();
            return entities;
        }

        /// <summary>
        /// Returns all the entities
        /// </summary>
        /// <returns>ArrayList</returns>
        public ArrayList GetAll()
        {
            // No filter or order, so every entity behind this mapper is loaded into memory.
            DBEntityMapCriteria criteria = new DBEntityMapCriteria( this );
            return this.Search( criteria );
        }

        /// <summary>
        /// Returns all the entities
        /// </summary>
        /// <param name="orderProperty">Property to Order Entities Bys</param>
        /// <returns>ArrayList</returns>
        public ArrayList GetAll( string orderProperty )
        {
            // Same full load, ordered by the given property.
            DBEntityMapCriteria criteria = new DBEntityMapCriteria( this, null, null, orderProperty );
            return this.Search( criteria );
        }

        /// <summary>
        /// Returns the results of a GetAll as a Dataset.
        /// </summary>
        /// <param name="properties">Corresponding Maps of the Property Name for the Dataset.</param>
        public DataSet GetAll( string[] properties )
        {
            // Returns the requested columns for every row as a DataSet instead of entities.
            return this.GetDataSet( properties );
        }

        /// <summary>
        /// Returns the results of a GetAll as a Dataset.
        /// </summary>
        /// <param name="orderProperty">Column to Sort On</param>
        /// <param name="properties">Corresponding Maps of the Property Name for the Dataset.</param>
        public virtual DataSet GetAll( string[] properties, string orderProperty )
        {
            // DataSet version of the full load, with ordering.
            return this.GetDataSet( properties, null, null, orderProperty );
        }

        /// <summary>
        /// Get a DataSet of Entities That Don't Exist in the GARLAVEX Table
        /// </summary>
        /// <returns></returns>
        public DataSet GetNewExternalEntityIds()
        {
            // Needs at least two tables, and then picks the last table of type GARLAVEX and the
            // last of type External. If either type is missing, its variable stays null and
            // building the query throws NullReferenceException.
            if ( this.TablesToMap.Count < 2 ) return null;
            DBTable dbTableExt = null;
            DBTable dbTableGARLAVEX = null;
            foreach ( DBTable table in this.TablesToMap )
            {
                switch ( table.TableType )
                {
                    case TableType.GARLAVEX:
                        dbTableGARLAVEX = table;
                        break;
                    case TableType.External:
                        dbTableExt = table;
                        break;
                    case TableType.Unknown:
                        break;
                }
            }

            // Finds external keys with no counterpart: for an external table Item with alias e and
            // a second table with alias g, both keyed on ItemId, it selects each e key that is not
            // among the g keys.
            string query = string.Format(
                "SELECT [{2}].[{0}] Id FROM [{1}] {2} WHERE [{2}].[{0}] NOT IN (SELECT [{5}].[{3}] FROM [{4}] {5})",
                dbTableExt.Key.Name,
                dbTableExt.Name,
                dbTableExt.Alias, 
                dbTableGARLAVEX.Key.Name,
                dbTableGARLAVEX.Name,
                dbTableGARLAVEX.Alias
                );

            // The single result column is renamed to Id.
            return PerformQuery( query, new String[] { "Id" } );
        }

        /// <summary>
        /// Get a DataSet of Deleted External Entities
        /// </summary>
        /// <returns></returns>
        public DataSet GetDeletedExternalEntities()
        {
            if ( this.TablesToMap.Count < 2 ) return null;
            DBTable dbTableExt = null;
            DBTable dbTableGARLAVEX = null;
            foreach ( DBTable table in this.TablesToMap )
            {
                switch ( table.TableType )
                {
                    case TableType.GARLAVEX:
                        dbTableGARLAVEX = table;
                        break;
                    case TableType.External:
                        dbTableExt = table;
                        break;
                    case TableType.Unknown:
                        break;
                }
            }

            // The reverse of GetNewExternalEntityIds: rows of the GARLAVEX-type table whose key no
            // longer appears in the external table, returned with their GarlavexId and GlobalId so
            // the deletion can be recorded.
            string query = string.Format(
                "SELECT [{2}].[{0}] Id, GarlavexId, GlobalId FROM [{1}] {2} WHERE [{2}].[{0}] NOT IN (SELECT [{5}].[{3}] FROM [{4}] {5})",
                dbTableGARLAVEX.Key.Name,
                dbTableGARLAVEX.Name,
                dbTableGARLAVEX.Alias,
                dbTableExt.Key.Name,
                dbTableExt.Name,
                dbTableExt.Alias
                );

            return PerformQuery( query, new String[] { "Id", "GarlavexId", "GlobalId" } );
        }

        /// <summary>
        /// Loads an entity based off of the name of the record in the database
        /// </summary>
        /// <param name="name">The name of the record in the database to load off of</param>
        /// <returns>Entity</returns>
        public virtual Entity LoadByName(string name)
        {
            if ( name == null )
                throw new ArgumentNullException( "name" );
            // Searches on the property named Name and returns the first match in query order, or
            // null when there is none.
            ArrayList entities = Search("Name", name);
            if (entities.Count > 0)
                return (Entity)entities[0];
            return null;
        }

        /// <summary>
        /// Returns a dataset of all the entities for this mapper simple with all properties
        /// </summary>
        /// <returns>DataSet</returns>
        public virtual DataSet GetDataSet(string[] properties)
        {
            // All rows, no filter and no order.
            DataSet dataSet = GetDataSet(properties, null, null, null);
            return dataSet;
        }

        /// <summary>
        /// Returns a dataset of all the entities for this mapper simple with all properties
        /// </summary>
        /// <param name="orderProperty">Property to Order the Results By</param>
        /// <returns>DataSet</returns>
        public virtual DataSet GetDataSet( string[] properties, string orderProperty )
        {
            // All rows, ordered by the given property.
            DataSet dataSet = GetDataSet(properties, null, null, orderProperty);
            return dataSet;
        }

        /// <summary>
        /// Returns a dataset of entities based on search criteria
        /// </summary>
        /// <param name="searchProperty">Search Property</param>
        /// <param name="searchValue">Search Value</param>
        /// <param name="properties">Collection of properties wanted for the dataset</param>
        /// <returns>DataSet</returns>
        public virtual DataSet GetDataSet( string[] properties, string searchProperty, object searchValue, string orderProperty )
        {
            // Builds criteria from the optional filter and order; null filter and order values are
            // passed through to the criteria as they are.
            if ( properties == null ) throw new ArgumentNullException( "properties" );
            DBEntityMapCriteria criteria = new DBEntityMapCriteria( this, searchProperty, searchValue, orderProperty );
            return this.GetDataSet( properties, criteria );
        }

        /// <summary>
        /// Returns a dataset of entities based on search criteria
        /// </summary>
        /// <param name="criteria">Search Criteria</param>
        /// <param name="properties">Collection of properties wanted for the dataset</param>
        /// <returns>DataSet</returns>
        public virtual DataSet GetDataSet( string[] properties, DBEntityMapCriteria criteria )
        {
            if ( properties == null ) throw new ArgumentNullException( "properties" );
            if ( criteria == null ) throw new ArgumentNullException( "criteria" );
            // The SELECT contains only the requested properties, and PerformQuery then renames the
            // result columns to those same names by position.
            string sql = criteria.BuildSelectStatement( properties );
            DataSet dataSet = this.PerformQuery( sql, properties );
            return dataSet;
        }

        /// <summary>
        /// Executes a query against the database
        /// </summary>
        /// <param name="query">The query string to execute</param>
        /// <returns>A Database Dataset.</returns>
        public virtual DataSet PerformQuery(string query)
        {
            // Runs the query with no column renaming.
            return this.PerformQuery(query, null);
        }

        /// <summary>
        /// Executes a query against the database
        /// </summary>
        /// <param name="query">The query string to execute</param>
        /// <param name="properties">Names of return columns</param>
        /// <returns>A Database Dataset.</returns>
        public virtual DataSet PerformQuery( string query, String[] properties )
        {
            if ( query == null ) throw new ArgumentNullException( "query");
            using ( DataAccess dataAccess = new DataAccess() )
            {
                DataSet dataSet = new DataSet();
                dataAccess.Fill( query, dataSet );
                // Renames the first columns of the first result table by position, so
                // {"Id","Name"} renames columns 0 and 1; more names than columns throws.
                if ( properties != null )
                {
                    for ( int iProp = 0; iProp < properties.Length; iProp++ )
                    {
                        dataSet.Tables[0].Columns[iProp].ColumnName = properties[iProp];
                    }
                }
                return dataSet;
            }
        }

        /// <summary>
        /// Performs a query and returns a page of data
        /// </summary>
        /// <param name="query">The query string to execute</param>
        /// <param name="properties">Names of return columns</param>
        /// <param name="pageNumber">Page of results to return (base 0)</param>
        /// <param name="pageSize">Number of rows per page</param>
        /// <returns>A Database Dataset.</returns>
        public virtual DataSet PerformQuery( string query, String[] properties, int pageNumber, int pageSize )
        {
            if ( query == null ) throw new ArgumentNullException( "query" );
            using ( DataAccess dataAccess = new DataAccess() )
            {
                DataSet dataSet = new DataSet();
                // Fill receives the page size and a starting record of pageSize times pageNumber,
                // so page 3 with size 25 starts at record 75.
                dataAccess.Fill( query, dataSet, pageSize, pageSize * pageNumber );

                if ( properties != null )
                {
                    for ( int iProp = 0; iProp < properties.Length; iProp++ )
                    {
                        dataSet.Tables[0].Columns[iProp].ColumnName = properties[iProp];
                    }
                }

                return dataSet;
            }
        }

        /// <summary>
        /// Clear All the Existing Field Values
        /// </summary>
        protected void ClearPropertyMapStorage()
        {
            // Sets FieldStorage to null on every mapped field. Save calls this before staging
            // values and again in its finally block, so values from one save do not carry over
            // into the next and are not held afterwards.
            if ( _propMaps == null ) return;
            foreach ( DBPropertyMap propMap in _propMaps )
            {
                if ( propMap.Field != null )
                {
                    // Keep SOLELY For ComponentProcess Because it Only has a FieldName (i.e. No DBField)
                    propMap.Field.FieldStorage = null;
                }
            }
        }

        /// <summary>
        /// Saves the Entity into the Field Storage - EntityMapper Field Storage for Property to Field(s) Writing.  
        /// </summary>
        /// <param name="entity">Entity to save information from</param>
        protected virtual void SaveEntityToFieldStorage(Entity entity)
        {
            // Copies each PropertyToField property into its field's storage, reading through the
            // nested object when one is set. Maps without that direction keep the null left by
            // ClearPropertyMapStorage, which leaves them out of insert and update commands.
            if ( entity == null )
                throw new ArgumentNullException( "entity" );
            if ( _propMaps == null ) return;
            foreach ( DBPropertyMap propMap in _propMaps )
            {
                if ( propMap.Field != null )
                {
                    if ( propMap.IsPropertyToField() )
                    {
                        // Keep SOLELY For ComponentProcess Because it Only has a FieldName (i.e. No DBField)
                        propMap.Field.FieldStorage = GetPropertyValue( entity, propMap.PropertyName, propMap.NestedObj );
                    }
                }
            }
        }

        /// <summary>
        /// Update Field Value to Be Stored on SQL Write
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propValue"></param>
        protected void UpdateFieldStorage(string propertyName, object propValue)
        {
            if ( propertyName == null )
                throw new ArgumentNullException( propertyName );
            if ( _propMaps != null )
            {
                // Writes the value into every write-enabled map with this property name, which can
                // cover fields in more than one table; SetKeyPropValue uses this to spread a newly
                // generated key.
                foreach ( DBPropertyMap propMap in _propMaps )
                {
                    if ( propMap != null && propMap.PropertyName == propertyName && propMap.IsFieldWriteProperty() && propMap.Field != null )
                    {
                        propMap.Field.FieldStorage = propValue;
                    }
                }
            }
        }

        /// <summary>
        /// Create an Insert SQL Command
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="dbTable"></param>
        /// <returns></returns>
        protected SqlCommand CreateInsertCommand(Entity entity, DBTable dbTable)
        {
            // Builds a parameterized INSERT for one table from staged field storage. A column is
            // included only when its map belongs to this table object, is write-enabled, is not of
            // Key type and holds a non-null value; parameters are numbered @1, @2 and so on in map
            // order.
            SqlCommand cmd = new SqlCommand();
            if ( entity == null ) throw new ArgumentNullException( "entity" );
            if ( dbTable == null ) throw new ArgumentNullException( "dbTable" );

            string strCmd = null;
            string strNames = "";
            string strValues = "";
            int p = 0;
            char sep = ' ';

            object objValue;
            string param;
            foreach ( DBPropertyMap propMap in _propMaps )
            {
                if ( propMap.Field != null && (object)dbTable == (object)propMap.Table && propMap.IsFieldWriteProperty()
                    && propMap.Field.DBFieldType.FieldType != FieldType.Key )
                {
                    objValue = propMap.Field.FieldStorage;
                    // An Updated column with nothing staged is filled with the current local time,
                    // so new rows get a timestamp.
                    if ( objValue == null && propMap.PropertyName == "Updated" ) objValue = DateTime.Now;
                    if ( objValue != null )
                    {
                        p++;
                        param = "@" + p;
                        // String columns are cut to the field's length: with length 10,
                        // "ABCDEFGHIJKL" is stored as "ABCDEFGHIJ".
                        if ( propMap.Field.DBFieldType.FieldType == FieldType.String
                            || propMap.Field.DBFieldType.FieldType == FieldType.FixedString
                            || propMap.Field.DBFieldType.FieldType == FieldType.AnsiString )
                        {
                            if ( objValue.ToString().Length > propMap.Field.Length )
                            {
                                objValue = objValue.ToString().Substring( 0, propMap.Field.Length );
                            }
                        }
                        cmd.Parameters.Add( DataAccess.CreateParameter( param, propMap.Field.DBFieldType.SqlType, objValue ) );
                        // The separator starts as a space and becomes a comma after the first
                        // column, giving lists like " [Name],[Price]" and " @1,@2".
                        strNames += sep + "[" + propMap.Field.Name + "]";
                        strValues += sep + param;
                        sep = ',';
                    }
                }
            }
            if ( strNames != null )
            {
                // Inserts MUST Return RowCount and Key!!!
                if ( dbTable.Key != null )
                {
                    // The trailing SELECT returns the row count and the new identity cast to int;
                    // Save checks the count and, when the second column is not null, writes the
                    // new key back to the entity. Tables without a key return null there and keep
                    // their key unchanged.
                    strCmd = "INSERT INTO [" + dbTable.Name + "] (" + strNames + ") VALUES (" + strValues + "); Select @@RowCount, CAST(@@Identity as Int) as " + dbTable.Key.Name;
                }
                else
                {
                    strCmd = "INSERT INTO [" + dbTable.Name + "] (" + strNames + ") VALUES (" + strValues + "); Select @@RowCount, null";
                }
            }
            cmd.CommandText = strCmd;
            cmd.CommandType = CommandType.Text;
            return cmd;
        }

        /// <summary>
        /// Creates an update SQL Command
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="isEntitySync">True if Updating for a EntitySync Operation</param>
        /// <param name="keyValue">Numeric Value of Key</param>
        /// <returns></returns>
        protected SqlCommand CreateUpdateCommand(Entity entity, bool isEntitySync, DBTable dbTable, int keyValue)
        {
            // Builds a parameterized UPDATE for one table. Fields with null storage are left out
            // rather than set to NULL, so a null property leaves its column unchanged.
            SqlCommand cmd = new SqlCommand();
            if ( entity == null ) throw new ArgumentNullException( "entity" );
            string strCmd = null;
            string strSets = null;
            int p = 0;

            object objValue;
            string sSet;
            string param;
            foreach ( DBPropertyMap propMap in _propMaps )
            {
                if ( propMap.Field != null && (object)dbTable == (object)propMap.Table && propMap.IsFieldWriteProperty()
                    && propMap.Field.DBFieldType.FieldType != FieldType.Key )
                {
                    objValue = null;
                    sSet = null;
                    // The Updated column is set to GETDATE() on normal saves; during an entity
                    // sync it is left out entirely, including any staged value.
                    if ( propMap.PropertyName == "Updated" )
                    {
                        // Only Update the Time if it is NOT an Entity Synchronization
                        if ( !isEntitySync ) sSet = propMap.Field.Name + EqualsOperator + "GETDATE()";
                    }
                    else
                    {
                        objValue = propMap.Field.FieldStorage;
                        if ( objValue != null )
                        {
                            p++;
                            param = "@" + p;
                            if ( propMap.Field.DBFieldType.FieldType == FieldType.String
                                || propMap.Field.DBFieldType.FieldType == FieldType.FixedString
                                || propMap.Field.DBFieldType.FieldType == FieldType.AnsiString )
                            {
                                if ( objValue.ToString().Length > propMap.Field.Length )
                                {
                                    objValue = objValue.ToString().Substring( 0, propMap.Field.Length );
                                }
                            }
                            sSet = "[" + propMap.Field.Name + "]" + EqualsOperator + param;
                            if ( objValue == null ) objValue = DBNull.Value;
                            cmd.Parameters.Add( DataAccess.CreateParameter( param, propMap.Field.DBFieldType.SqlType, objValue ) );
                        }
                    }
                    if ( sSet != null )
                    {
                        // Same separator scheme as the insert: the first SET fragment gets a
                        // leading space and each later one a leading comma.
                        char sep = ',';
                        if ( strSets == null )
                        {
                            strSets = "";
                            sep = ' ';
                        }
                        strSets += sep + sSet;
                    }
                }
            }
            // When no column qualifies, strCmd stays null and the command is returned with no
            // text.
            if ( strSets != null )
            {
                // For example: UPDATE [Item] SET [Name]=@1,Updated=GETDATE() WHERE [ItemId]=42;
                // Select @@ROWCOUNT, null. The null second column tells Save that no new key was
                // generated.
                strCmd = string.Format(
                    "UPDATE [{0}] SET {1} WHERE [{2}]={3}; Select @@ROWCOUNT, null",
                    dbTable.Name,
                    strSets,
                    dbTable.Key.Name,
                    keyValue.ToString()
                    );
            }
            cmd.CommandText = strCmd;
            cmd.CommandType = CommandType.Text;
            return cmd;
        }

        /// <summary>
        /// Verify Global GARLAVEX Id for the Entity
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public virtual bool VerifyGlobalIdentifiers(Entity entity)
        {
            // Accepts an entity when it already has a GarlavexId, or when its GlobalId belongs to
            // this site or to site 0. With site 7, "7.A42" and "0.A5" pass; "9.A1", text with no
            // dot, and ".A1", where the dot is at position 0, fail.
            if (entity == null)
                throw new ArgumentNullException("entity");
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.VerifyGlobalIdentifiers", "Entering for entity {0} - GarlavexId ({2}), GlobalId ({1})", entity.EntityName,
                (BusinessString.IsNullOrEmpty(entity.GlobalId) ? "<null>" : entity.GlobalId.ToString()),
                entity.GarlavexId);
            // An empty GlobalId fails before GarlavexId is looked at.
            if (BusinessString.IsNullOrEmpty(entity.GlobalId))
            {
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.VerifyGlobalIdentifiers", "Returning false = Id is null or empty");
                return false;
            }
            if ( !BusinessType.IsNull(entity.GarlavexId) )
            {
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.VerifyGlobalIdentifiers", "Returning true - evtid exists");
                return true;
            }
            string id = entity.GlobalId.Value;
            int p = id.IndexOf('.');
            // The site part is the text before the first dot and is compared as text with the site
            // id's string form.
            if (p > 0)
            {
                string sid = id.Substring(0, p);
                if (sid == GlobalRegistry.SiteId.ToString())
                {
                    Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.VerifyGlobalIdentifiers", "Returning true - no evtid and globalid using local site ({0})", GlobalRegistry.SiteId);
                    return true;
                }
                if (sid == "0")
                {
                    Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.VerifyGlobalIdentifiers", "Returning true - no evtid and globalid using site 0");
                    return true;
                }
            }
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.VerifyGlobalIdentifiers", "Returning false - no evtid and globalid site is not 0 or local ({0})", GlobalRegistry.SiteId);
            return false;
        }

        /// <summary>
        /// Save Entity
        /// </summary>
        /// <param name="entity"></param>
        public virtual void Save(Entity entity)
        {
            // A plain save: not part of a sync, and every mapped table is written.
            Save(entity, false, EntitySaveType.Full);
        }

        /// <summary>
        /// Save Entity
        /// </summary>
        /// <param name="entity"></param>
        public virtual void Save( Entity entity, bool isEntitySync, EntitySaveType saveType )
        {
            // Order of work: pre-save hook, Export directive, staged field values, one insert or
            // update per table, GlobalId assignment, association saves, commit, then the post-save
            // hook.
            if ( entity == null )
                throw new ArgumentNullException( "entity" );
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.Save", "Enter for entity {0}, isEntitySync {1}, saveType {2}", 
                entity.EntityName, isEntitySync, saveType);

            // Perform Special Actions Related to Save on an Entity
            this.OnPreSaveEntity( entity, isEntitySync, saveType );

            // Make Sure the Import Components Which are NOT Allowed in the Save Command are Inhibitted because they only apply to Export
            SwitchDirective switchDirective = new SwitchDirective(this, ExecuteDirectives.Export, isEntitySync);

            // Everything up to Complete runs in this Required scope, including association saves;
            // an exception skips Complete, marks the entity as Failure and is rethrown.
            using ( DataAccess dataAccess = new DataAccess( DbTransactionScope.Required ) )
            {
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.Save", "Saving entity {0} - Id = {1}, GarlavexId = {2}, GlobalId = {3}",
                    entity.EntityName, entity.Id, entity.GarlavexId, entity.GlobalId);
                try
                {
                    // Storage is cleared, filled from the entity's properties, and then given the
                    // component Save-direction fields, all before any SQL is built.
                    ClearPropertyMapStorage();
                    SaveEntityToFieldStorage( entity );
                    SaveComponentFields( entity );

                    SqlCommand sqlCmd;
                    int keyValue;
                    DbDataReader dataReader;
                    int nRows;
                    foreach ( DBTable table in this.TablesToMap )
                    {
                        // GARLAVEXOnly skips External tables and marks the entity AlreadyDone;
                        // because SyncResult is then no longer None, the Added and Updated marks
                        // below are not applied.
                        if ( saveType == EntitySaveType.GARLAVEXOnly && table.TableType == TableType.External )
                        {
                            entity.SetSyncResult(DataSyncResult.AlreadyDone, "Locally owned data. Only GARLAVEX data updated.");
                            continue;
                        }
                        sqlCmd = null;
                        // GetTableKeyValue returns the key only if a row with it exists, so an
                        // entity whose Id is 50 but has no row yet gets an insert.
                        keyValue = this.GetTableKeyValue(table, entity);
                        if ( keyValue == 0 )
                        {
                            sqlCmd = CreateInsertCommand( entity, table );
                            // Only the first table written sets the result, because later tables
                            // find SyncResult already changed from None.
                            if ( entity.SyncResult == DataSyncResult.None )
                            {
                                entity.SetSyncResult( DataSyncResult.Added );
                            }
                        }
                        else
                        {
                            sqlCmd = CreateUpdateCommand( entity, isEntitySync, table, keyValue );
                            if ( entity.SyncResult == DataSyncResult.None )
                            {
                                entity.SetSyncResult( DataSyncResult.Updated );
                            }
                        }

                        dataReader = dataAccess.ExecuteReader( sqlCmd );
                        using ( dataReader )
                        {
                            if ( dataReader.Read() )
                            {
                                // Get the RowCount If Row is Affected
                                nRows = dataReader.GetInt32( 0 );
                                // Any row count other than 1 throws, which marks the entity as
                                // Failure and aborts the save before Complete.
                                if ( nRows != 1 ) throw new Exception( "EntityMapper - Save should affect one and only one row.  nRows=" + nRows );
                                // Get the Key Value If it is Not Null
                                if ( !dataReader.IsDBNull( 1 ) )
                                {
                                    // A new identity is written to the key property and to every
                                    // matching field storage, so later tables in this loop whose
                                    // maps share that property name insert the same key.
                                    keyValue = dataReader.GetInt32( 1 );
                                    this.SetKeyPropValue( table, entity, keyValue );
                                }
                            }
                        }
                    }

                    // UpdateGlobalId if it exists
                    this.UpdateGlobalId( entity );
                    Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "DBEntityMapper.Save", "Reviewing Ids after UpdateGlobalId {0} - Id = {1}, GarlavexId = {2}, GlobalId = {3}",
                        entity.EntityName, entity.Id, entity.GarlavexId, entity.GlobalId);
                    // Associations are saved after keys and GlobalId are set, so GetLockValue
                    // gives children the parent's final key.
                    entity.SaveAssociations( isEntitySync, saveType );

                    dataAccess.Complete();
                    // Reset runs only after Complete succeeds; on failure the entity keeps its
                    // pending state.
                    entity.Reset();
                }
                catch ( Exception e )
                {
                    entity.SetSyncResult( DataSyncResult.Failure, e.Message );
                    throw;
                }
                finally
                {
                    ClearPropertyMapStorage(); // Don't Hold Onto Stale References
                    // Runs on success and failure alike; OnPostSaveEntity after this block runs
                    // only when no exception escaped.
                    switchDirective.Dispose();
                }
            }
            // Perform Special Actions Related to Save on an Entity
            this.OnPostSaveEntity( entity, isEntitySync, saveType );
        }

        /// <summary>
        /// Delete an Entity From the Database By Key
        /// </summary>
        /// <param name="entity">Entity To Delete</param>
        /// <param name="fMarkDeletedEntity">Mark the Entity as Permanently Deleted</param>
        public virtual void DeleteEntity(Entity entity, bool fMarkDeletedEntity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            // Cascade children are deleted first inside the same scope; an exception from them is
            // thrown before the try, so it skips the Failure mark and logging below.
            using (DataAccess dataAccess = new DataAccess(DbTransactionScope.Required))
            {
                // Deleting a Sales Transaction requires a "Complete Picture" of the entity. 
                DeleteAssociations(entity, fMarkDeletedEntity);
                try
                {
                    // Records a DeletedEntity before the rows are removed, but only for entities
                    // that have a GarlavexId.
                    if ( fMarkDeletedEntity ) this.MarkDeleted( entity );

                    int keyValue;
                    string strCmd;
                    foreach ( DBTable dbTable in this.TablesToMap )
                    {
                        keyValue = this.GetKeyPropValue( dbTable, entity );
                        // Deletes one row per mapped table by that table's key, for example delete
                        // from [Item] where [ItemId] = 42.
                        strCmd = string.Format( "delete from [{0}] where [{1}] = {2} ", dbTable.Name, dbTable.Key.Name, keyValue );
                        dataAccess.Execute( strCmd );
                    }
                    dataAccess.Complete();
                    // The Deleted result is set only after Complete.
                    entity.SetSyncResult( DataSyncResult.Deleted );
                }
                catch ( Exception e )
                {
                    entity.SetSyncResult( DataSyncResult.Failure, e.Message );
                    Logger.LogException( LogCategory.DB, e, "DBEntityMapper.DeleteEntity" );
                    throw;
                }
            }
        }

        /// <summary>
        /// Mark the Entity As Deleted
        /// </summary>
        /// <param name="entity"></param>
        public virtual void MarkDeleted( Entity entity )
        {
            // Entities without a GarlavexId are not recorded; the record is saved through the
            // DeletedEntity's own mapper, and UpdateGlobalId skips that type.
            if ( !BusinessId.NullId( entity.GarlavexId ) )
            {
                DeletedEntity deletedEntity = DeletedEntity.CreateFromEntity( entity );
                deletedEntity.EntityMapper.Save( deletedEntity );
            }
        }

        /// <summary>
        /// Delete Entities based on a Search
        /// </summary>
        /// <param name="searchProperty"></param>
        /// <param name="searchValue"></param>
        public void DeleteEntities( string searchProperty, object searchValue )
        {
            // Loads the matching entities first, then deletes each one through its own mapper with
            // marking enabled, one DeleteEntity call per entity.
            if (searchProperty == null) throw new ArgumentNullException("searchProperty");
            DBEntityMapCriteria criteria = new DBEntityMapCriteria( this, searchProperty, searchValue );
            ArrayList entities = this.Search( criteria );
            if ( entities != null )
            {
                foreach ( Entity entity in entities )
                {
                    entity.EntityMapper.DeleteEntity( entity, true );
                }
            }
        }

        ///<summary>
        ///Deletes all rows in the table
        ///</summary>
        public virtual void DeleteTableRows()
        {
            // Truncates every mapped table in one Required scope, with no association cascade and
            // no deleted-entity records.
            using ( DataAccess dataAccess = new DataAccess( DbTransactionScope.Required ) )
            {
                string strCmd;
                foreach ( DBTable dbTable in this.TablesToMap )
                {
                    strCmd = string.Format( "truncate table [{0}]", dbTable.Name );
                    dataAccess.Execute( strCmd );
                }
                dataAccess.Complete();
            }
        }

        /// <summary>
        /// Delete Associations
        /// </summary>
        /// <param name="entity"></param>
        public void DeleteAssociations(Entity entity, bool fMarkDeletedEntity)
        {
            // Only associations marked Cascade are followed; each child goes through its own
            // mapper's DeleteEntity, which cascades again for that child. A value that
            // GetEntitiesList does not turn into a list is not deleted.
            if ( entity == null )
                throw new ArgumentNullException( "entity" );
            if ( _entityAssocMaps == null ) return;

            object objEntity;
            IEnumerable entities;
            foreach ( EntityAssociationMap assocMap in _entityAssocMaps )
            {
                if ( assocMap.DeleteAction == DeleteAction.Cascade )
                {
                    objEntity = entity.GetPropertyValue( assocMap.PropertyName );
                    if ( objEntity != null )
                    {
                        entities = EntitySupport.GetEntitiesList( objEntity );
                        if ( entities != null )
                        {
                            foreach ( Entity childEntity in entities )
                            {
                                childEntity.EntityMapper.DeleteEntity( childEntity, fMarkDeletedEntity );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Is Data Synchronization Needed
        /// </summary>
        /// <returns>0 - No Entities to Synchronize, 1 - Can Synchronize, 2 - Cannot Synchonize</returns>
        public virtual int IsDataSyncNeeded(out DateTime lastCentralSyncDate)
        {
            // Starts at NullDate, so with no procedure the caller gets 0 and NullDate.
            lastCentralSyncDate = Timeline.NullDate;
            if ( String.IsNullOrEmpty( _isSyncNeededProc ) ) return 0;
            int iResult = 0;
            using ( DataAccess dataAccess = new DataAccess() )
            {
                // Reads only the first row: column 0 is the result code, and column 1 is the last
                // central sync time. No row returns 0 with NullDate.
                using ( DbDataReader dataReader = dataAccess.ExecuteReader( "exec " + _isSyncNeededProc ) )
                {
                    if ( dataReader.Read() )
                    {
                        iResult = dataReader.GetInt32( 0 );
                        // A null Central Date Time Means We Have Never Synchronized
                        if ( dataReader.IsDBNull( 1 ) )
                        {
                            lastCentralSyncDate = Timeline.GetEarlyDate();
                        }
                        else
                        {
                            lastCentralSyncDate = dataReader.GetDateTime( 1 );
                        }
                    }
                }
            }
            return iResult;
        }

        /// <summary>
        /// Start Executing the Data Sync
        /// </summary>
        /// <param name="synctype">0-Full, 1-FromCentral, 2-NewerThanCentral</param>
        /// <param name="sinceCentralDateTime">DateTime of Central For Pull Operations</param>
        /// <returns>Number of Entities That Will Be Synchronized</returns>
        public virtual int BeginDataSync( DataSyncType synctype, DateTime sinceCentralDateTime )
        {
            // Any earlier sync set and cursor are dropped before the procedure runs, even when no
            // procedure is configured.
            _syncDataSet = null;
            _iSyncDataSet = 0;
            if ( String.IsNullOrEmpty( _entitySyncProc ) ) return 0;
            using ( DataAccess dataAccess = new DataAccess( DbTransactionScope.Supress ) )
            {
                DbParameter parmCurSitDate = DataAccess.CreateOutParameter( "@CurrentSiteDateTime", SqlDbType.DateTime );
                // A Full sync sends DBNull as the since date, and other types send the given date;
                // the procedure also returns the site's current time through an output parameter.
                _syncDataSet = dataAccess.ExecuteDataSet(
                    _entitySyncProc, CommandType.StoredProcedure,
                    DataAccess.CreateParameter( "@SyncType", SqlDbType.SmallInt, synctype ),
                    DataAccess.CreateParameter( "@SinceCentralDateTime", SqlDbType.DateTime, ( synctype == DataSyncType.Full ) ? (object) DBNull.Value : (object) sinceCentralDateTime ),
                    parmCurSitDate
                    );
                // Kept for EndDataSync, which records it as the site sync time.
                _currentSiteSyncTime = (DateTime) parmCurSitDate.Value;
                dataAccess.Complete();
            }
            // The row count of the first result table is the number of entities
            // GetNextDataSyncEntity will hand out.
            return _syncDataSet.Tables[0].Rows.Count;
        }

        /// <summary>
        /// Get Next Data Sync Entity
        /// </summary>
        /// <returns></returns>
        public virtual Entity GetNextDataSyncEntity()
        {
            Entity entity = null;
            DataRow row = null;
            // Returns null when there is no set or every row has been used, so callers loop until
            // they receive null.
            if ( _syncDataSet != null && _syncDataSet.Tables.Count > 0 && _iSyncDataSet < _syncDataSet.Tables[0].Rows.Count )
            {
                row = _syncDataSet.Tables[0].Rows[_iSyncDataSet++];
                entity = this.EntityFactory();
                // Reads the column named after the id map's property as an int, so the procedure
                // must return a column with that name; the entity is then loaded by that id.
                entity.Load( new BusinessId( (int) row[_entityIdMap.PropertyName] ) );
            }
            return entity;
        }

        /// <summary>
        /// End the IsDataSyncNeeded process
        /// </summary>
        /// <param name="entitySyncName">Name to Denote Synchronization (E.g. 'Itemization'.</param>
        /// <param name="centralDateTime">This is the Last Modification DateTime on Remote Server - Only 1 Per Transaction.</param>
        public virtual void EndDataSync( string entitySyncName, DateTime centralDateTime )
        {
            // The cursor is reset every time, but the sync times are recorded only when a sync set
            // exists, meaning BeginDataSync ran with a procedure.
            if ( String.IsNullOrEmpty( entitySyncName ) ) throw new ArgumentNullException( "entitySyncName" );
            this._iSyncDataSet = 0;
            if ( _syncDataSet != null )
            {
                _syncDataSet = null;
                using ( DataAccess dataAccess = new DataAccess( DbTransactionScope.Supress ) )
                {
                    string sqlCmd = string.Format( "exec {0} @EntityType, @SiteDateTime, @CentralDateTime", _updateDataSyncTimeProp );
                    int nAffected = dataAccess.Execute( sqlCmd, DataAccess.CreateParameter( "@EntityType", SqlDbType.NVarChar, entitySyncName, 50 ), DataAccess.CreateParameter( "@SiteDateTime", SqlDbType.DateTime, this._currentSiteSyncTime ), DataAccess.CreateParameter( "@CentralDateTime", SqlDbType.DateTime, centralDateTime ) );
                    // The procedure must report exactly one affected row; otherwise this throws
                    // before Complete is called.
                    if ( nAffected != 1 ) throw new Exception( "DBEntityMapper - Error updating the DataSync site time" );
                    dataAccess.Complete();
                }
            }
        }

        /// <summary>
        /// Reset Entity Sync Status (Make All Entities Out-of-Data) - DANGEROUS
        /// </summary>
        public static void ResetEntitySyncStatus()
        {
            // Deletes every sync status row except the one named SalesOrder, and every broker
            // operation row, in one Required scope.
            using ( DataAccess dataAccess = new DataAccess( DbTransactionScope.Required ) )
            {
                dataAccess.Execute( "delete from garlavex_entitysyncstatus where name not in ('SalesOrder')" );
                dataAccess.Execute( "delete from garlavex_brokeroperation" );
                dataAccess.Complete();
            }
        }

        /// <summary>
        /// Whether or not the entity contains an external table as one of its tables
        /// </summary>
        public virtual bool HasExternalTable 
        {
            get 
            {
                // True as soon as any mapped table has type External.
                foreach ( DBTable tableDef in this.TablesToMap )
                {
                    if ( tableDef.TableType == TableType.External )
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Load an Entity By A Given Field
        /// </summary>
        /// <param name="entity">Entity To Load</param>
        /// <param name="idField">Field Property Id Map</param>
        /// <param name="idValue">String Representation of Field Property Value (E.g. Can Be Nummeric or String</param>
        /// <returns>True - Entity Loaded</returns>
        protected virtual bool LoadById(Entity entity, DBPropertyMap idField, string idValue)
        {
            // Builds criteria with one condition on the given map, fetches the matching rows into
            // a DataSet and loads only the first row into the entity.
            if( entity == null ) throw new ArgumentNullException("entity");
            if( idField == null ) throw new ArgumentNullException("idField");
            if( idValue == null ) return false;			     

            bool resultOK = false;

            DBEntityMapCriteria criteria = new DBEntityMapCriteria( this );
            criteria.AddSearchCriteria( idField, idValue );
            string sqlCmd = criteria.BuildSelectStatement();

            using ( DataAccess dataAccess = new DataAccess() )            
            {
                DataSet dataSet = dataAccess.ExecuteDataSet( sqlCmd );
                if ( dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0 )
                {
                    // DataTableReader derives from DbDataReader, so the in-memory row goes through
                    // the same LoadEntityFromDataReader path as a live reader.
                    DataTableReader dataReader = dataSet.Tables[0].CreateDataReader();
                    dataReader.Read();
                    resultOK = LoadEntityFromDataReader( dataReader, entity );
                    // The post-load hook and Reset run only when a row was found; with no row the
                    // method returns false and the entity is untouched.
                    OnPostLoadEntity( entity );
                    entity.Reset();
                }
                dataAccess.Complete();
            }
            return resultOK;
        }

        /// <summary>
        /// Called after an entity is loaded
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnPostLoadEntity(Entity entity)
        {
        }

        /// <summary>
        /// Called before an entity is saved
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnPreSaveEntity( Entity entity, bool isEntitySync, EntitySaveType saveType )
        {
        }

        /// <summary>
        /// Called after an entity is saved
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnPostSaveEntity( Entity entity, bool isEntitySync, EntitySaveType saveType )
        {
        }

        /// <summary>
        /// Runs each load-direction component whose directive is Always, or Import while this
        /// mapper answers true to IsImportComponent, or Search while it answers true to
        /// IsSearchComponent. The Search methods hold a Search directive while rows are loaded.
        /// </summary>
        void LoadComponentProperties( Entity entity, LoadDataHandler loadDataHandler )
        {
            if ( _componentMaps == null ) return;
            ComponentFactory componentProcessor = new ComponentFactory();
            foreach ( ComponentPropertyMap componentMap in this._componentMaps )
            {
                if ( componentMap.IsLoadDirection() )
                {
                    if ( componentMap.IsAlwaysDirective() || ( componentMap.IsImportDirective() && this.IsImportComponent() ) || ( componentMap.IsSearchDirective() && this.IsSearchComponent() ) )
                    {
                        componentProcessor.ExecuteComponent( ComponentDirections.Load, componentMap, entity, this, loadDataHandler );
                    }
                }
            }
        }

        /// <summary>
        /// Runs each save-direction component whose directive is Always, or Export while this
        /// mapper answers true to IsExportComponent; Save switches to an Export directive before
        /// calling this.
        /// </summary>
        protected void SaveComponentFields( Entity entity )
        {
            if ( _componentMaps == null ) return;
            ComponentFactory componentProcessor = new ComponentFactory();
            foreach ( ComponentPropertyMap componentMap in this._componentMaps )
            {
                if ( componentMap.IsSaveDirection() )
                {
                    if ( componentMap.IsAlwaysDirective() || ( componentMap.IsExportDirective() && this.IsExportComponent() ) )
                    {
                        componentProcessor.ExecuteComponent( ComponentDirections.Save, componentMap, entity, this, null );
                    }
                }
            }
        }

        /// <summary>
        /// Load the Entity For Each Field Property Map
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="loadDataHandler"></param>
        /// <returns></returns>
        protected virtual bool LoadEntityFromDatabase( Entity entity, LoadDataHandler loadDataHandler )
        {
            // For each readable map, fetches the field value through the handler; only maps with
            // FieldToProperty assign it, so other readable fields are fetched but not stored on
            // the entity.
            object fieldValue = null;
            foreach ( DBPropertyMap propMap in this._propMaps )
            {
                if ( propMap.IsFieldReadProperty() )
                {
                    try 
                    {
                        fieldValue = loadDataHandler.LoadDataFieldCallback( propMap.Field );
                        if ( propMap.IsFieldToProperty() ) SetPropValue( entity, propMap.PropertyName, propMap.NestedObj, fieldValue );
                    }
                    catch ( Exception e )
                    {
                        // The failing field's name is logged and the exception is rethrown, which
                        // ends the whole load.
                        Logger.LogError( LogCategory.DB, "DBEntityMapper.LoadEntityFromDatabase", "Failed Load Callback or Property Value Set for Field {0}!. Exception={1}", propMap.Field.Name, e.Message );
                        throw;
                    }
                }
            }
            // Components load after the plain properties, using the same data handler.
            LoadComponentProperties( entity, loadDataHandler );
            return true;            
        }

        /// <summary>
        /// Load The Entity from a DataReader
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        internal virtual bool LoadEntityFromDataReader( DbDataReader reader, Entity entity )
        {
            // Alias the database callback
            return LoadEntityFromDatabase( entity, new LoadDataHandler( reader ));
        }

        /// <summary>
        /// Allow Insert Sync
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public virtual bool AllowSyncInsert( Entity entity )
        {
            // Accepts every entity; subclasses can override it.
            return true;
        }

        /// <summary>
        /// Get Table Key Value
        /// </summary>
        /// <param name="dbTable"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        int GetTableKeyValue( DBTable dbTable, Entity entity )
        {
            // Returns the entity's key only if a row with that key exists; a key of 0 or a missing
            // row gives 0, which makes Save insert. For key 42 the query is SELECT ItemId FROM
            // [Item] WHERE ItemId=42.
            string sqlCmd = null;
            int keyValue = 0;
            int entityKey = GetKeyPropValue( dbTable, entity );
            if ( entityKey != 0 )
            {
                sqlCmd = string.Format( "SELECT {0} FROM [{1}] WHERE {0}={2}", dbTable.Key.Name, dbTable.Name, entityKey.ToString() );
                using (DataAccess dataAccess = new DataAccess())
                {
                    using ( DbDataReader dbReader = dataAccess.ExecuteReader( sqlCmd ) )
                    {
                        if ( dbReader.Read() )
                        {
                            keyValue = dbReader.GetInt32( 0 );
                        }
                    }
                    dataAccess.Complete();
                }
            }
            return keyValue;
        }

        /// <summary>
        /// Find Property Map Entry from DBField
        /// </summary>
        /// <param name="dbField"></param>
        /// <returns></returns>
        public DBPropertyMap FindPropertyMap( DBField dbField )
        {
            // Matches by object reference rather than by field name.
            if ( dbField == null ) throw new ArgumentNullException( "dbField" );
            if ( _propMaps != null )
            {
                foreach ( DBPropertyMap propMap in _propMaps )
                {
                    if ( (object) propMap.Field == (object) dbField ) return propMap;
                }
            }
            return null;
        }

        /// <summary>
        /// Find Property Map Entry from Property Name
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public DBPropertyMap FindPropertyMap(string propertyName)
        {
            // Returns the first map whose PropertyName matches exactly, or null.
            if (propertyName == null) throw new ArgumentNullException("propertyName");
            if (_propMaps != null)
            {
                foreach (DBPropertyMap propMap in _propMaps)
                {
                    if (propMap.PropertyName == propertyName) return propMap;
                }
            }
            return null;
        }

        /// <summary>
        /// Find Property Map Entry from NameSpace.Field Index
        /// </summary>
        /// <param name="namespaceFieldName"></param>
        /// <returns></returns>
        public DBPropertyMap FindNamespacePropertyMap( string namespaceFieldName )
        {
            // Splits alias.field and returns the first map whose table alias and field name both
            // match; a malformed name is logged and gives null.
            if ( namespaceFieldName == null ) throw new ArgumentNullException( "namespaceFieldName" );
            DBPropertyMap dbProp = null;
            string namespaceTable, namespaceField;
            if ( !this.SplitNamespaceField( namespaceFieldName, out namespaceTable, out namespaceField ) )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.FindPropertyMap", "Namespace Field Name {0} could not be split properly!", namespaceFieldName );
                return null;
            }
            if ( _propMaps != null )
            {
                foreach ( DBPropertyMap propMap in _propMaps )
                {
                    if ( propMap != null )
                    {
                        if ( propMap.Table != null )
                        {
                            if ( propMap.Table.Alias == namespaceTable )
                            {
                                if ( propMap.Field != null )
                                {
                                    if ( propMap.Field.Name == namespaceField )
                                    {
                                        dbProp = propMap;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return dbProp;
        }

        /// <summary>
        /// Find The Property Associated with a Key
        /// </summary>
        /// <returns></returns>
        public DBPropertyMap FindKeyProperty()
        {
            // Returns the first map whose field has Key type, in map order; with two tables this
            // is the key of whichever table's key map comes first.
            foreach ( DBPropertyMap property in _propMaps )
            {
                if ( property.Field.DBFieldType.FieldType == FieldType.Key )
                {
                    return property;
                }
            }
            return null;
        }

        /// <summary>
        /// Find The Property Associated with a Table and Property Name
        /// </summary>
        /// <returns></returns>
        public DBPropertyMap FindPropertyMap( DBTable table, string propertyName )
        {
            // The name is compared with the field name, not with PropertyName, and only maps on
            // this table object count; callers pass a table's key column name.
            if ( table == null ) throw new ArgumentNullException( "table" );
            if ( propertyName == null ) throw new ArgumentNullException( "keyName" );
            if ( _propMaps == null )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.FindPropertyMap", "Table, Property Maps, or Key Name is NULL!" );
                return null;
            }
            DBPropertyMap dbPropertyMap = null;
            foreach ( DBPropertyMap property in this._propMaps )
            {
                if ( (object) table == (object) property.Table && property.Field.Name == propertyName )
                {
                    dbPropertyMap = property;
                    break;
                }
            }
            return dbPropertyMap;
        }

        /// <summary>
        /// Verify that the table has a key.
        /// </summary>
        private bool VerifyKeyParameters( DBTable dbTable, Entity entity )
        {
            // A table without a key is logged, and the key getter and setter then fall back to 0
            // or do nothing.
            if ( dbTable.Key == null )
            {
                string entityName = ( entity.EntityName == null ) ? "{NoEntityName}" : entity.EntityName;
                string tableName = ( dbTable.Name == null ) ? "{NoTable}" : dbTable.Name;
                Logger.LogError( LogCategory.DB, "DBEntityMapper.VerifyKeyParameters", "Key is NULL for Table {0} and Entity {1}!", tableName, entityName );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get the value from the (Key) Property Associated with a Table
        /// </summary>
        /// <param name="dbTable"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        private int GetKeyPropValue( DBTable dbTable, Entity entity )
        {
            // Goes from the table's key column to its property map and reads that property; a
            // missing map or a null value gives 0, and a non-int value throws on the cast.
            if ( !this.VerifyKeyParameters( dbTable, entity ) )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.GetKeyPropValue", "Failed Verify Key Parameters!" );
                return 0;
            }
            string keyName = dbTable.Key.Name;
            DBPropertyMap dbKeyProp = this.FindPropertyMap( dbTable, keyName );
            if ( dbKeyProp == null )
            {
                string lookupKeyName = ( keyName == null || keyName.Length < 1 ) ? "{NoKeyName}" : keyName;
                string lookupTableName = ( dbTable == null || dbTable.Name == null || dbTable.Name.Length < 1 ) ? "{NoTableName}" : dbTable.Name;
                string lookupOwnerEntityName = ( entity == null || entity.EntityName == null || entity.EntityName.Length < 1 ) ? "{NoEntityName}" : entity.EntityName;
                Logger.LogError( LogCategory.DB, "DBEntityMapper.GetKeyPropValue", "Property Map for Key {0} on Table {1} and Entity {2} is NULL!", lookupKeyName, lookupTableName, lookupOwnerEntityName );
                return 0;
            }
            object value = GetPropertyValue( entity, dbKeyProp.PropertyName, dbKeyProp.NestedObj );
            if ( value != null ) return (int) value;
            else return 0;
        }

        /// <summary>
        /// Set the Property (Key) and Update Field Storage for Value
        /// </summary>
        /// <param name="dbTable">Table to Update</param>
        /// <param name="entity">DB Entity Where To Get Properties</param>
        /// <param name="propValue">Property Value to Write Back To Database (E.G. Used for New Keys)</param>
        private void SetKeyPropValue( DBTable dbTable, Entity entity, object propValue )
        {
            // Sets the key property and updates field storage, so commands built later in the same
            // save see the new key.
            if ( !this.VerifyKeyParameters( dbTable, entity ) )
            {
                Logger.LogError( LogCategory.DB, "DBEntityMapper.SetKeyPropValue", "Failed Verify Key Parameters!" );
                return;
            }
            string keyName = dbTable.Key.Name;
            DBPropertyMap dbKeyProp = this.FindPropertyMap( dbTable, keyName );
            if ( dbKeyProp == null )
            {
                string lookupKeyName = ( keyName == null || keyName.Length < 1 ) ? "{NoKeyName}" : keyName;
                string lookupTableName = ( dbTable == null || dbTable.Name == null || dbTable.Name.Length < 1 ) ? "{NoTableName}" : dbTable.Name;
                string lookupOwnerEntityName = ( entity == null || entity.EntityName == null || entity.EntityName.Length < 1 ) ? "{NoEntityName}" : entity.EntityName;
                Logger.LogError( LogCategory.DB, "DBEntityMapper.SetKeyPropValue", "Property Map for Key {0} on Table {1} and Entity {2} is NULL!", lookupKeyName, lookupTableName, lookupOwnerEntityName);
                return;
            }
            SetPropValue( entity, dbKeyProp.PropertyName, dbKeyProp.NestedObj, propValue );
            UpdateFieldStorage( dbKeyProp.PropertyName, propValue );
        }

        /// <summary>
        /// Update the Global Id
        /// </summary>
        /// <param name="entity"></param>
        private void UpdateGlobalId(Entity entity)
        {
            // Does nothing when GlobalId is already set and not "0", or when the entity's exact
            // type is DeletedEntity.
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.UpdateGlobalId", "Updating entity {0} - existing id ({2}), evtid ({3}), globalid ({1})", 
                entity.EntityName,
                (BusinessString.IsNullOrEmpty(entity.GlobalId) ? "<null>" : entity.GlobalId.ToString()),
                entity.Id, entity.GarlavexId);
            if ( !BusinessString.IsNullOrEmpty( entity.GlobalId ) && entity.GlobalId != "0")
            {
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.UpdateGlobalId", "Global ID exists and not equal 0");
                return;
            }
            // nothing to do with soft delete, just update for GlobalId at this point
            if ( entity.GetType() == typeof( DeletedEntity ) )
            {
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.UpdateGlobalId", "Entity is DeletedEntity - so return");
                return;
            }

            string sqlCmd = null;
            foreach ( DBPropertyMap propMap in _propMaps )
            {
                // Only the first GlobalId map with PropertyToField is used: a new id is generated
                // on the entity and written straight to that map's table.
                if (propMap.PropertyName == "GlobalId" && propMap.IsPropertyToField())
                {
                    Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.UpdateGlobalId", "Updating entity {0} - existing id ({2}), evtid ({3}), globalid ({1})",
                        entity.EntityName,
                        (BusinessString.IsNullOrEmpty(entity.GlobalId) ? "<null>" : entity.GlobalId.ToString()),
                        entity.Id, entity.GarlavexId);
                    entity.SetNewGlobalId();
                    Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "DBEntityMapper.UpdateGlobalId", "Updating entity {0} - existing id ({2}), evtid ({3}), globalid ({1})",
                        entity.EntityName,
                        (BusinessString.IsNullOrEmpty(entity.GlobalId) ? "<null>" : entity.GlobalId.ToString()),
                        entity.Id, entity.GarlavexId);
                    // The row is found by entity.Id against the table's key column, for example
                    // UPDATE [Item] SET [GlobalId]=@1 WHERE [ItemId]=42.
                    sqlCmd = string.Format( "UPDATE [{0}] SET [{1}]=@1 WHERE [{2}]={3}", propMap.Table.Name, propMap.Field.Name, propMap.Table.Key.Name, (int)entity.Id );
                    using( DataAccess dataAccess = new DataAccess() )
                    {
                        dataAccess.Execute( sqlCmd, DataAccess.CreateParameter( "@1", SqlDbType.NVarChar, (string)entity.GlobalId ) );
                        dataAccess.Complete();
                    }
                    break;
                }
            }
        }
    }
}
