/*
 * Holds one association from an entity to another entity's mapper, built from a mapper name plus
 * lock, id, index and property names. The mapper itself is resolved lazily on the first read of
 * EntityMapper and then cached, while GetLockValue reads the lock value from whichever entity it
 * is given.
 */
namespace GARLAVEX.RetailFramework.DB
{
	using System;
	using GARLAVEX.RetailFramework;

	/// <summary>
	/// Description of EntityAssociationMap.
	/// </summary>
	public class EntityAssociationMap
	{
		public const string DefaultAssociationLock	= "Id";

        private string _mapperName;  // hold map name until mapper created
		private DBEntityMapper _entityMapper;
		
		public string	LockProperty;
		public string	IdProperty;
		public string	IndexProperty;
		public string	PropertyName;
		public DeleteAction DeleteAction;

		public EntityAssociationMap( string mapperName, string lockProperty, string idProperty, string indexProperty, string propertyName, DeleteAction deleteAction)
		{
            _mapperName = mapperName;
			LockProperty	= lockProperty;
			IdProperty		= idProperty;
			IndexProperty	= indexProperty;
			PropertyName	= propertyName;
            DeleteAction = deleteAction;
		}

        public DBEntityMapper EntityMapper
        {
            get
            {
                if (_entityMapper == null)
                {
                    // The entity name is the mapper name cut at the first "Mapper", so
                    // "OrderMapper" gives "Order". A name that starts with "Mapper" (index 0) or
                    // lacks it throws, and a null name throws on IndexOf.
                    int ix = _mapperName.IndexOf("Mapper");
                    if (ix > 0)
                    {
                        string entityName = _mapperName.Substring(0, ix);
                        _entityMapper = GlobalRegistry.Factory.CreateEntity(entityName).EntityMapper;
                    }
                    else
                        throw new Exception("EntityAssociationMap - Entity Association map should be named EntityName + 'Mapper'");
                }

                return _entityMapper;
            }
            set
            {
                _entityMapper = value;
            }
        }

        /// <summary>
        /// Returns 0 for a null entity, or for a null Id when the lock is the default "Id". Any
        /// other lock property is read by name and cast to int, so it must hold an int.
        /// </summary>
        public int GetLockValue(Entity entity)
        {
            if (entity == null)
                return 0;

            int lockValue = 0;
            if (LockProperty == DefaultAssociationLock)
            {
                if (entity.Id != null)
                    lockValue = entity.Id.Value;
                else
                    lockValue = 0;
            }
            else
                lockValue = (int)entity.GetPropertyValue(LockProperty);

            return lockValue;
        }
    }
}
