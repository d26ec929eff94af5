using System;
using System.Collections;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Data;
using System.Data;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Wrapper for garlavex_DeletedEntity table and access into it.
    /// 
    /// Once an entity is deleted, all that remains is this entry in the table to identify
    /// that there once was an entity there
    /// </summary>
    public class DeletedEntity : Entity
    {
        private BusinessId uniqueId;
        private BusinessString name;
        private BusinessId groupId;
        private BusinessString memberGlobalId;
        private BusinessId memberGarlavexId;

        #region Accessors
        public BusinessId GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }
        public BusinessString MemberGlobalId
        {
            get { return memberGlobalId; }
            set { memberGlobalId = value; }
        }
        public BusinessId MemberGarlavexId
        {
            get { return memberGarlavexId; }
            set { memberGarlavexId = value; }
        }

        public BusinessId UniqueId
        {
            get { return uniqueId; }
            set { uniqueId = value; }
        }
        
        public BusinessString Name
        {
            get { return name; }
            set { name = value; }
        }
        #endregion

        #region static 
        /// <summary>
        /// create a new DeletedEntity entry from a current entity.
        /// This is the thing to do prior to removing it from the database if you wish to maintain
        /// some sort of notification of what was lost
        /// </summary>
        /// <param name="entity">The entity about to be deleted</param>
        /// <returns>DeletedEntity wrapped around key entity data</returns>
        public static DeletedEntity CreateFromEntity(Entity entity)
        {
            DeletedEntity deletedEntity = new DeletedEntity();
            
            deletedEntity.Name = new BusinessString(entity.GetType().Name);   
            deletedEntity.Id = entity.Id;
            deletedEntity.GarlavexId = entity.GarlavexId;
            deletedEntity.GlobalId = new BusinessString(entity.GlobalId);

            return deletedEntity;
        }
        #endregion

        /// <summary>
        /// get a count of the number of deleted entities of a given type...
        /// </summary>
        public int GetNumDeleted(string strEntityType)
        {
            return EntityMapper.GetCount("Name", strEntityType);
        }

        public ArrayList GetDeletedEntities(string strEntityType)
        {
            return EntityMapper.Search("Name", strEntityType);
        }

        public ArrayList GetDeletedEntities(string strEntityType, string orderByProp)
        {
            return EntityMapper.Search("Name", strEntityType, orderByProp);
        }

        public bool IsEntityDeleted(Entity entity)
        {
            int garlavexId = BusinessId.NullId(entity.GarlavexId) ? 0 : entity.GarlavexId.Value;
            string globalId = BusinessString.IsNullOrEmpty(entity.GlobalId) ? "" : entity.GlobalId.Value;

            string strSql = String.Format("select 1 from garlavex_deletedentity where name = '{0}' and (GarlavexId ={1} or GlobalId = '{2}')",
                                entity.GetType().Name.Replace("'", "''"), garlavexId, globalId.Replace("'", "''"));

            DataSet ds = EntityMapper.PerformQuery(strSql);

            return (ds.Tables[0].Rows.Count > 0);

        }

        /// <summary>
        /// Purge the DeletedEntity tables of all (or at least all of a given type)
        /// </summary>
        public void DeleteAll(string strEntityType)
        {
            string strSql = "delete from garlavex_DeletedEntity";
            if (strEntityType.Length > 0)
            {
                strSql = String.Format("delete from garlavex_DeletedEntity where Name='{0}'", strEntityType.Replace("'", "''"));
            }

            using (DataAccess da = new DataAccess())
            {
                da.Execute(strSql);
                da.Complete();
            }
        }
    }
}
