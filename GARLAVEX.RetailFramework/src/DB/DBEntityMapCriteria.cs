/*
 * Accumulates search conditions and sort orders against a DBEntityMapper's property maps and turns
 * them into SQL SELECT text. Constructors and the Add methods resolve property names through the
 * mapper and append to two lists. The Build methods then read those lists along with the mapper's
 * tables and property maps. BuildSelectStatement joins the select, from, where and order clauses
 * in that order, while BuildSelectCountStatement reuses only the from and where clauses. Criteria
 * can be added between builds, and each build uses the lists as they stand at that moment.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.DB
{
    /// <summary>
    /// The DBEntityMapCriteria class is to store entity pre-populating details
    /// </summary>
    public class DBEntityMapCriteria
    {
        /// <summary>
        /// Resolves property names to column maps and supplies the table list used for the FROM
        /// clause.
        /// </summary>
        DBEntityMapper _mapper;
        /// <summary>
        /// Conditions in the order they are joined in the WHERE clause; the Logical connector of
        /// the first one is never written.
        /// </summary>
        List<DBSearchCriteria> _searchCriteriaList;
        /// <summary>
        /// Sort keys in the order they appear in ORDER BY.
        /// </summary>
        List<DBOrderCriteria> _orderCriteriaList;
        int _pageNum;
        int _pageSize;

        /// <summary>
        /// Property for store page number
        /// </summary>
        public int PageNum
        {
            get { return _pageNum; }
            set { _pageNum = value; }
        }

        /// <summary>
        /// Property for store page size
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        public DBEntityMapCriteria(DBEntityMapper mapper)
        {
            _mapper = mapper;
            this._searchCriteriaList = new List<DBSearchCriteria>();
            this._orderCriteriaList = new List<DBOrderCriteria>();
            this._pageNum = 0;
            this._pageNum = 0;
        }

        /// <summary>
        /// A null or empty property name leaves the search list empty, so built statements have no
        /// WHERE clause.
        /// </summary>
        public DBEntityMapCriteria(DBEntityMapper mapper, string searchPropertyName, object searchValue)
            : this(mapper)
        {
            if (!string.IsNullOrEmpty(searchPropertyName))
            {
                DBPropertyMap prop = _mapper.GetPropertyMap(searchPropertyName);
                _searchCriteriaList.Add(new DBSearchCriteria(prop, searchValue));
            }
        }

        /// <summary>
        /// The order column, when given, is always sorted ascending; AddOrderCriteria takes an
        /// explicit direction.
        /// </summary>
        public DBEntityMapCriteria(DBEntityMapper mapper, string searchPropertyName, object searchValue, string orderPropertyName)
            : this(mapper, searchPropertyName, searchValue)
        {
            if (!string.IsNullOrEmpty(orderPropertyName))
            {
                DBPropertyMap prop = _mapper.GetPropertyMap(orderPropertyName);
                _orderCriteriaList.Add(new DBOrderCriteria(prop, OrderDirection.Ascending));
            }
        }

        /// <summary>
        /// Null or empty names are skipped, so { "Id", "", "Name" } selects two columns, and the
        /// remaining names keep their given order.
        /// </summary>
        public string BuildSelectStatement(string[] properties)
        {
            List<DBPropertyMap> propList = new List<DBPropertyMap>(properties.Length);
            DBPropertyMap prop;
            foreach (string propName in properties)
            {
                if (!string.IsNullOrEmpty(propName))
                {
                    prop = _mapper.GetPropertyMap(propName);
                    propList.Add(prop);
                }
            }
            return BuildSelectStatement(propList);
        }
        
        /// <summary>
        /// Selects every property map the mapper holds.
        /// </summary>
        public string BuildSelectStatement()
        {
            return BuildSelectStatement(_mapper.PropMaps);
        }

        public string BuildSelectStatement(List<DBPropertyMap> propertyList)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(BuildSelectClause(propertyList));
            sb.Append(BuildFromClause());
            sb.Append(BuildWhereClause());
            sb.Append(BuildOrderClause());

            return sb.ToString();
        }

        /// <summary>
        /// Omits the ORDER BY clause, so order criteria do not affect the count. The FROM and WHERE
        /// text is built the same way as in the full select, so the count covers the same rows.
        /// </summary>
        public string BuildSelectCountStatement()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT COUNT(*)");            
            sb.Append(BuildFromClause());
            sb.Append(BuildWhereClause());

            return sb.ToString();
        }

        private string BuildSelectClause(List<DBPropertyMap> propertyList)
        {
            // Each column is followed by a comma and the last character is trimmed, so two maps
            // give SELECT [a].[Id],[a].[Name]. An empty list would trim the space instead, leaving
            // SELECT with no columns.
            StringBuilder sb = new StringBuilder("SELECT ");
            foreach (DBPropertyMap prop in propertyList)
            {
                sb.AppendFormat("[{0}].[{1}],", prop.Table.Alias, prop.Field.Name);
            }
            sb.Length -= 1;

            return sb.ToString();
        }

        private string BuildFromClause()
        {
            StringBuilder sb = new StringBuilder(" FROM ");
            // Only the first table marked PrimaryTable is written after FROM; the second loop then
            // adds every other table as a join, in list order.
            for (int i = 0; i < _mapper.TablesToMap.Count; i++)
            {
                DBTable table = _mapper.TablesToMap[i];
                if (table.JoinType == JoinType.PrimaryTable)
                {
                    sb.AppendFormat("[{0}] {1}", table.Name, table.Alias);
                    break;
                }
            }

            for (int ii = 0; ii < _mapper.TablesToMap.Count; ii++)
            {
                DBTable table = _mapper.TablesToMap[ii];
                if (table.JoinType != JoinType.PrimaryTable)
                {
                    switch (table.JoinType)
                    {
                        case JoinType.InnerJoin:
                            sb.Append(" JOIN ");
                            break;
                        case JoinType.LeftOuterJoin:
                            sb.Append(" LEFT OUTER JOIN ");
                            break;
                        case JoinType.RightOuterJoin:
                            sb.Append(" RIGHT OUTER JOIN ");
                            break;
                        case JoinType.FullOuterJoin:
                            sb.Append(" FULL OUTER JOIN ");
                            break;
                    }
                    // The table's JoinClause text is inserted after ON exactly as it stands.
                    sb.AppendFormat("[{0}] {1} ON {2}", table.Name, table.Alias, table.JoinClause);
                }
            }
            
            return sb.ToString();
        }

        private string BuildWhereClause()
        {
            if (_searchCriteriaList.Count == 0)
            {
                return "";
            }

            StringBuilder sb = new StringBuilder(" WHERE ");
            for (int i = 0; i < _searchCriteriaList.Count; i++)
            {
                DBSearchCriteria criteria = _searchCriteriaList[i];
                // Each criterion after the first is prefixed by the name of its own Logical value,
                // so the connector belongs to the condition it precedes.
                if (i > 0)
                {
                    sb.AppendFormat(" {0} ", criteria.Logical.ToString());
                }
                // Append(char, count) writes OpenParens copies of '(', letting callers group
                // conditions. The open and close counts must balance across the whole list for the
                // SQL to parse.
                sb.Append('(', criteria.OpenParens);
                sb.AppendFormat("[{0}].[{1}]", criteria.Property.Table.Alias, criteria.Property.Field.Name);
                switch (criteria.Op)
                {
                    case SearchOp.Equal:
                        sb.Append("=");
                        break;
                    case SearchOp.GreaterThan:
                        sb.Append(">");
                        break;
                    case SearchOp.GreaterThanOrEqual:
                        sb.Append(">=");
                        break;
                    case SearchOp.In:
                        sb.Append(" IN ");
                        break;
                    case SearchOp.IsNotNull:
                        sb.Append(" IS NOT NULL ");
                        break;
                    case SearchOp.IsNull:
                        sb.Append(" IS NULL ");
                        break;
                    case SearchOp.LessThan:
                        sb.Append("<");
                        break;
                    case SearchOp.LessThanOrEqual:
                        sb.Append("<=");
                        break;
                    case SearchOp.Like:
                        sb.Append(" LIKE ");
                        break;
                    case SearchOp.NotEqual:
                        sb.Append("<>");
                        break;
                }
                // A null value writes nothing after the operator, which suits IS NULL and IS NOT
                // NULL.
                if (criteria.Value != null)
                {
                    // IN values are written unquoted, so the value's text must already be a
                    // parenthesised list, for example (1,2,3); other values are wrapped in single
                    // quotes. In both cases embedded quotes are doubled, so O'Neil becomes
                    // 'O''Neil'.
                    if (criteria.Op == SearchOp.In)
                    {
                        sb.AppendFormat("{0}", criteria.Value.ToString().Replace("'", "''"));
                    }
                    else
                    {
                        sb.AppendFormat("'{0}'", criteria.Value.ToString().Replace("'", "''"));
                    }
                }
                sb.Append(')', criteria.CloseParens);
            }

            return sb.ToString();
        }

        private string BuildOrderClause()
        {
            // An empty list adds nothing. Otherwise each key gets ASC or DESC followed by a comma,
            // and the final comma is trimmed.
            if (_orderCriteriaList.Count == 0)
            {
                return "";
            }

            StringBuilder sb = new StringBuilder(" ORDER BY ");
            foreach (DBOrderCriteria order in _orderCriteriaList)
            {
                sb.AppendFormat("[{0}].[{1}] {2},", order.Property.Table.Alias, order.Property.Field.Name, 
                                                                         (order.Direction == OrderDirection.Ascending ? "ASC" : "DESC"));
            }
            sb.Length -= 1;

            return sb.ToString();
        }

        /// <summary>
        /// Unlike the constructors, this overload does not skip a null or empty name; it passes the
        /// name straight to the mapper.
        /// </summary>
        public void AddSearchCriteria(string searchPropertyName, object searchValue)
        {
            DBPropertyMap prop = _mapper.GetPropertyMap(searchPropertyName);
            _searchCriteriaList.Add(new DBSearchCriteria(prop, searchValue));
        }

        public void AddSearchCriteria(DBPropertyMap searchProp, object searchValue)
        {
            _searchCriteriaList.Add(new DBSearchCriteria(searchProp, searchValue));
        }

        public void AddSearchCriteria(DBSearchCriteria criteria)
        {
            _searchCriteriaList.Add(criteria);
        }

        public void AddOrderCriteria(string orderPropertyName, OrderDirection direction)
        {
            DBPropertyMap prop = _mapper.GetPropertyMap(orderPropertyName);
            _orderCriteriaList.Add(new DBOrderCriteria(prop, direction));
        }

        public void AddOrderCriteria(DBPropertyMap orderProp, OrderDirection direction)
        {
            _orderCriteriaList.Add(new DBOrderCriteria(orderProp, direction));
        }

    }
}
