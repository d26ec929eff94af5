/*
 * Describes a query over entities of type T and turns it into SQL text. EntityQuery holds the
 * mapper for T, an optional list of property names, paging values and a lazily created filter of
 * conditions. EntityQueryBuilder reads that query, resolves the names to property maps, then
 * writes clauses into a shared StringBuilder. GetPropertyMaps must run before BuildSelectClause,
 * because only it fills the map list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

using GARLAVEX.RetailFramework;

namespace GARLAVEX.RetailFramework.DB
{
    /// <summary>
    /// Keeps the query it was made for and the property maps chosen from it, so its build steps
    /// share one view of the query.
    /// </summary>
    public class EntityQueryBuilder<T> where T : Entity, new()
    {
        private EntityQuery<T> query;
        /// <summary>
        /// Null until GetPropertyMaps runs, so any clause builder that reads it needs that call
        /// first.
        /// </summary>
        private List<DBPropertyMap> propertyMaps;

        internal EntityQueryBuilder(EntityQuery<T> query)
        {
            this.query = query;
        }

        public System.Data.SqlClient.SqlCommand CreateCommand()
        {
            // Runs first because BuildSelectClause reads propertyMaps and would fail on null.
            GetPropertyMaps();

            StringBuilder builder = new StringBuilder();
            BuildSelectClause(builder);

            return null;
        }

        /// <summary>
        /// With no names requested, takes the mapper's PropMaps list itself, not a copy. Otherwise
        /// it resolves each name in order, keeping duplicates. A null, empty or unknown name throws
        /// VSFApplicationException, so one bad name fails the call and leaves propertyMaps holding
        /// only the maps found so far.
        /// </summary>
        protected virtual void GetPropertyMaps()
        {
            // Properties never returns null: an unset array reads as empty, which selects every
            // mapped property.
            if (query.Properties.Length == 0)
            {
                propertyMaps = query.EntityMapper.PropMaps;
            }
            else
            {
                propertyMaps = new List<DBPropertyMap>();
                foreach (string name in query.Properties)
                {
                    if (String.IsNullOrEmpty(name))
                    {
                        throw new VSFApplicationException("Invalid Property name specified");
                    }

                    DBPropertyMap map = query.EntityMapper.GetPropertyMap(name);
                    if (map == null)
                    {
                        throw new VSFApplicationException(String.Format("Property {0} Not Found", name));
                    }

                    propertyMaps.Add(map);
                }
            }
        }

        private void BuildSelectClause(StringBuilder builder)
        {
            builder.Append("select ");
            // Columns are joined by commas with no spaces: aliases t1 and t2 with fields Id and
            // Name give "select [t1].[Id],[t2].[Name] ". An empty map list yields just "select  ".
            for (int i = 0; i < propertyMaps.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }

                DBPropertyMap map = propertyMaps[i];
                builder.AppendFormat("[{0}].[{1}]", map.Table.Alias, map.Field.Name);
            }
            // The trailing space lets the next clause be appended straight after.
            builder.Append(' ');
        }

        private void BuildFromClause(StringBuilder builder)
        {
            builder.Append("from ");
            // Writes each table as "[Name] Alias" in the order TablesToMap gives them.
            foreach (DBTable table in query.EntityMapper.TablesToMap)
            {
                builder.AppendFormat("[{0}] {1}", table.Name, table.Alias);
            }
        }
    }

    /// <summary>
    /// Summary description for QueryFilter
    /// </summary>
    public class QueryFilter
    {
        /// <summary>
        /// Created on the first read of Conditions, so a filter that is never read holds no list.
        /// </summary>
        private List<QueryCondition> conditions;

        public List<QueryCondition> Conditions
        {
            get
            {
                if (conditions == null)
                {
                    conditions = new List<QueryCondition>();
                }

                return conditions;
            }
        }
    }

    /// <summary>
    /// Summary description for QueryCondition
    /// </summary>
    public class QueryCondition
    {
        private QueryOperator op;
        private string propertyName;
        private object value;

        /// <summary>
        /// Only a null property name is rejected here; an empty name and a null value are both kept
        /// as given.
        /// </summary>
        public QueryCondition(string property, QueryOperator op, object value)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            propertyName = property;
            this.op = op;
            this.value = value;
        }

        public QueryOperator Operator
        {
            get
            {
                return op;
            }
        }

        public string PropertyName
        {
            get
            {
                return propertyName;
            }
        }

        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }
    }

    public class DeleteEntityQuery<T> where T : Entity, new()
    {
        private QueryFilter filter;

        /// <summary>
        /// Made on first access and then reused, so conditions added through it persist on this
        /// query.
        /// </summary>
        public QueryFilter Filter
        {
            get
            {
                if (filter == null)
                {
                    filter = new QueryFilter();
                }

                return filter;
            }
        }

        public EntityList<T> Execute()
        {
            return null;
        }
    }

    /// <summary>
    /// Summary description for EntityQuery
    /// </summary>
    public class EntityQuery<T> where T : Entity, new()
    {
        private DBEntityMapper mapper;
        private QueryFilter filter;
        private string[] properties;
        private int pageNum;
        /// <summary>
        /// The page size starts at -1 and the page number at 0. Neither setter checks the value it
        /// is given.
        /// </summary>
        private int pageSize = -1;

        public EntityQuery()
        {
            // Each query gets its mapper once, from DBEntityMapper.GetMapper<T>(), and keeps it
            // for its lifetime.
            this.mapper = DBEntityMapper.GetMapper<T>();
        }

        public EntityQuery(string[] properties)
            : this()
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            // Copies the caller's array, so later edits to it do not change this query. The
            // Properties setter, by contrast, stores the given array as it is.
            this.properties = new string[properties.Length];
            properties.CopyTo(this.properties, 0);
        }

        public DBEntityMapper EntityMapper
        {
            get
            {
                return mapper;
            }
        }

        public int PageNumber
        {
            get
            {
                return pageNum;
            }
            set
            {
                pageNum = value;
            }
        }

        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
            }
        }

        public string[] Properties
        {
            get
            {
                if (properties == null)
                {
                    properties = new string[0];
                }

                return properties;
            }
            set
            {
                properties = value;
            }
        }

        public QueryFilter Filter
        {
            get
            {
                if (filter == null)
                {
                    filter = new QueryFilter();
                }

                return filter;
            }
        }

        public EntityList<T> Execute()
        {
            // The builder reads this query's mapper, property names and filter through its public
            // properties.
            EntityQueryBuilder<T> builder = new EntityQueryBuilder<T>(this);

            return null;
        }
    }
}
