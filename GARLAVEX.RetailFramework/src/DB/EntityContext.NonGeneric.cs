using System;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.DB
{
    /// <summary>
    /// Static class used to load and save entities.
    /// </summary>
    public static class EntityContext
    {
        /// <summary>
        /// Loads an entity from the database using its internal id.
        /// </summary>
        /// <param name="id">The id of the entity to load</param>
        /// <typeparam name="T">The type of entity to load</typeparam>
        /// <returns>An instance of the requested entity initialized with values from the database.</returns>
        public static T Load<T>(BusinessId id) where T : Entity, new()
        {
            if (id == null)
            {
                return null;
            }

            T entity = new T();
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "EntityContext.Load<T>", "Loading Entity {0} - Id = {1}", entity.EntityName, id);
            if (DBEntityMapper.GetMapper<T>().Load(entity, (int)id))
            {
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "EntityContext.Load<T>", "Found entity {0} - Id = {1}, GarlavexId = {2}, GlobalId = {3}", entity.EntityName, entity.Id, entity.GarlavexId, entity.GlobalId);
                return entity;
            }
            else
            {
                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "EntityContext.Load<T>", "Entity {0} not found", entity.EntityName);
                return null;
            }
        }

        /// <summary>
        /// Loads an entity from the database using its external id.
        /// </summary>
        /// <param name="propertyName">The property name of the external id of the entity</param>
        /// <param name="value">The external id of the entity to load</param>
        /// <typeparam name="T">The type of entity to load</typeparam>
        /// <returns>An instance of the requested entity initialized with values from the database.</returns>
        public static T Find<T>(string propertyName, string value) where T : Entity, new()
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            T entity = new T();
            if (DBEntityMapper.GetMapper<T>().LoadByExternalId(entity, propertyName, value))
            {
                return entity;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Loads an entity from the database using its external id.
        /// </summary>
        /// <param name="propertyName">The property name of the external id of the entity</param>
        /// <param name="value">The external id of the entity to load</param>
        /// <typeparam name="T">The type of entity to load</typeparam>
        /// <returns>An instance of the requested entity initialized with values from the database.</returns>
        public static T Find<T>(string propertyName, int value) where T : Entity, new()
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            T entity = new T();
            if (DBEntityMapper.GetMapper<T>().LoadByExternalId(entity, propertyName, value))
            {
                return entity;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Saves an entity to the database.
        /// </summary>
        /// <param name="entity">The entity to save</param>
        public static void Save(Entity entity)
        {
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "EntityContext.Save", "Saving Entity {0}", entity.EntityName);
            Save(entity, false);
        }

        /// <summary>
        /// Saves an entity to the database.
        /// </summary>
        /// <param name="entity">The entity to save</param>
        /// <param name="isEntitySync">
        /// Set to true if this save was called by the data synchronizer; otherwise False.
        /// </param>
        public static void Save(Entity entity, bool isEntitySync)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Verbose, "EntityContext.Save", "Entering Save: Entity {0} - Id ({1}), GarlavexId ({2}), GlobalId ({3})", entity.EntityName, entity.Id, entity.GarlavexId, entity.GlobalId);
            
            //Only save if the entity has been updated.
            if (entity.Modified)
            {
                entity.EntityMapper.Save(entity, isEntitySync, EntitySaveType.Full);

                Logger.LogTrace(LogCategory.DataMapper, LogTraceLevel.Debug, "EntityContext.Save", "Post Save: Entity {0} - Id ({1}), GarlavexId ({2}), GlobalId ({3})", entity.EntityName, entity.Id, entity.GarlavexId, entity.GlobalId);

                entity.Reset();
            }
        }
    }
}
