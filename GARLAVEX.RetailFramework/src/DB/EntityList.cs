using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.DB
{
    /// <summary>
    /// Enumerable list of entities loaded from the rows of a DataTable
    /// </summary>
    public class EntityList<T> : IEnumerable<T> where T : Entity, new()
    {
        DataTable entitySource;
        DBEntityMapper mapper;

        internal EntityList(DBEntityMapper mapper, DataTable entitySource)
        {
            this.mapper = mapper;
            this.entitySource = entitySource;
        }

        #region IEnumerable<T> Members

        /// <summary>
        /// Returns an enumerator that creates an entity for each row of the source table
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            DbDataReader rdr = entitySource.CreateDataReader();
            while (rdr.Read())
            {
                T entity = new T();
                mapper.LoadEntityFromDataReader(rdr, entity);
                yield return entity;
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that creates an entity for each row of the source table
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            DbDataReader rdr = entitySource.CreateDataReader();
            while (rdr.Read())
            {
                T entity = new T();
                mapper.LoadEntityFromDataReader(rdr, entity);
                yield return entity;
            }
        }

        #endregion
    }
}
