using System;

namespace GARLAVEX.RetailFramework.DB
{
    /// <summary>
    /// A utility class that defines high-level access to entity loading and saving.
    /// </summary>
    public static class EntityContext<T> where T : Entity, new()
    {
        /// <summary>
        /// Retrieves all entities of type T.
        /// </summary>
        public static EntityList<T> GetAll()
        {
            EntityQuery<T> query = new EntityQuery<T>();
            DBEntityMapper mapper = DBEntityMapper.GetMapper<T>();
            return query.Execute();
        }

        /// <summary>
        /// Retrieves all entities of type T, loading only the given properties.
        /// </summary>
        /// <param name="properties">An array of entity properties.</param>
        public static EntityList<T> GetAll(string[] properties)
        {
            EntityQuery<T> query = new EntityQuery<T>(properties);
            DBEntityMapper mapper = DBEntityMapper.GetMapper<T>();
            return query.Execute();
        }

        /// <summary>
        /// Loads an entity of type T by its identifier.
        /// </summary>
        /// <param name="id">The identifier of the entity to load.</param>
        /// <returns>Returns the entity instance.</returns>
        public static T Load(BusinessTypes.BusinessId id)
        {
            if (id == null)
            {
                //There is nothing to load.  Return a null entity.
                return null;
            }

            T result = new T();
            Logging.Logger.LogTrace(Logging.LogCategory.DataMapper, Logging.LogTraceLevel.Verbose,
                "EntityContext.Load<T>", "Loading Entity {0} - Id = {1}",
                result.EntityName, id);

            if (DBEntityMapper.GetMapper<T>().Load(result, (int)id))
            {
                Logging.Logger.LogTrace(Logging.LogCategory.DataMapper, Logging.LogTraceLevel.Debug,
                    "EntityContext.Load<T>", "Found entity {0} - Id = {1}, GarlavexId = {2}, GlobalId = {3}",
                    result.EntityName, result.Id, result.GarlavexId, result.GlobalId);
                return result;
            }
            else
            {
                Logging.Logger.LogTrace(Logging.LogCategory.DataMapper, Logging.LogTraceLevel.Debug,
                    "EntityContext.Load<T>", "Entity {0} not found", result.EntityName);
                return null;
            }

        }

        /// <summary>
        /// Loads an entity of type T by its GARLAVEX identifier.
        /// </summary>
        /// <param name="id">The identifier of the entity to load.</param>
        /// <returns>Returns the entity instance.</returns>
        public static T LoadByGarlavexId(BusinessTypes.BusinessId id)
        {
            if (id == null)
            {
                //There is nothing to load.  Return a null entity.
                return null;
            }

            T result = new T();
            Logging.Logger.LogTrace(Logging.LogCategory.DataMapper, Logging.LogTraceLevel.Verbose,
                "EntityContext.LoadByGarlavexId<T>", "Loading Entity {0} - GarlavexId = {1}",
                result.EntityName, id);

            if (DBEntityMapper.GetMapper<T>().LoadByGarlavexId(result, (int)id))
            {
                Logging.Logger.LogTrace(Logging.LogCategory.DataMapper, Logging.LogTraceLevel.Debug,
                    "EntityContext.LoadLoadByGarlavexId<T>", "Found entity {0} - Id = {1}, GarlavexId = {2}, GlobalId = {3}",
                    result.EntityName, result.Id, result.GarlavexId, result.GlobalId);
                return result;
            }
            else
            {
                Logging.Logger.LogTrace(Logging.LogCategory.DataMapper, Logging.LogTraceLevel.Debug,
                    "EntityContext.LoadByGarlavexId<T>", "Entity {0} not found", result.EntityName);
                return null;
            }

        }

        /// <summary>
        /// Loads an entity of type T by an external identifier property.
        /// </summary>
        /// <param name="propertyName">The name of the property holding the external identifier.</param>
        /// <param name="value">The external identifier of the entity to load.</param>
        /// <returns>Returns the entity instance.</returns>
        public static T LoadByExternalId(string propertyName, int value)
        {
            if (propertyName == null) { throw new ArgumentNullException("propertyName"); }

            T result = new T();
            Logging.Logger.LogTrace(Logging.LogCategory.DataMapper, Logging.LogTraceLevel.Verbose,
                "EntityContext.LoadByExternalId<T>", "Loading Entity {0} by {1} - External Id = {2}",
                result.EntityName, propertyName, value);

            if (DBEntityMapper.GetMapper<T>().LoadByExternalId(result, propertyName, value))
            {
                Logging.Logger.LogTrace(Logging.LogCategory.DataMapper, Logging.LogTraceLevel.Debug,
                    "EntityContext.LoadLoadByExternalId<T>", "Found entity {0} - Id = {1}, GarlavexId = {2}, GlobalId = {3}",
                    result.EntityName, result.Id, result.GarlavexId, result.GlobalId);
                return result;
            }
            else
            {
                Logging.Logger.LogTrace(Logging.LogCategory.DataMapper, Logging.LogTraceLevel.Debug,
                    "EntityContext.LoadByGarlavexId<T>", "Entity {0} not found", result.EntityName);
                return null;
            }

        }

        /// <summary>
        /// Saves an entity of type T.
        /// </summary>
        /// <param name="entity">The entity to save.</param>
        public static void Save(T entity)
        {
            Logging.Logger.LogTrace(Logging.LogCategory.DataMapper, Logging.LogTraceLevel.Verbose,
                "EntityContext.Save", "Saving Entity {0} - Id = {1}, GarlavexId = {2}, GlobalId = {3}",
                entity.EntityName, entity.Id, entity.GarlavexId, entity.GlobalId);
            Save(entity, false);
        }

        /// <summary>
        /// Saves an entity of type T.
        /// </summary>
        /// <param name="entity">The entity to save.</param>
        /// <param name="isEntitySync">Should only be used for Entity Synch from Datapump. Default is false.
        /// Performs a full save but allow entity with GARLAVEX_NOT_IMPORTED = 1</param>
        public static void Save(T entity, bool isEntitySync)
        {
            if (entity == null) { throw new ArgumentNullException("entity"); }

            Logging.Logger.LogTrace(Logging.LogCategory.DataMapper, Logging.LogTraceLevel.Verbose,
                "EntityContext.Save", "Saving Entity {0} (entity sync = {4}) - Id = {1}, GarlavexId = {2}, GlobalId = {3}",
                entity.EntityName, entity.Id, entity.GarlavexId, entity.GlobalId, isEntitySync);
            DBEntityMapper.GetMapper<T>().Save(entity, isEntitySync, EntitySaveType.Full);
        }
    }
}
