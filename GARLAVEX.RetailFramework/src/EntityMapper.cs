using System;
using System.IO;
using System.Linq;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;
using System.Reflection;

namespace GARLAVEX.RetailFramework
{
	public abstract class EntityMapper
	{
		public Type EntityType
		{
			get { return _entityType; }
			set { _entityType = value; }
		}

        private Type _entityType;


        public EntityMapper(Type entityType)
		{
			_entityType = entityType;
		}

        public abstract Entity EntityFactory();

        public abstract void PerformSelfTest(TextWriter writer);

		#region Defaul EntityFactory
        /// <summary>
        /// Default entity factory. Used by RetailBroker.
        /// </summary>
        /// <param name="objType">Type of the Entity to instantiate.</param>
        /// <returns>New instance of the requested Entity.</returns>
		public static BusinessObject EntityFactory(Type objType)
		{
            BusinessObject entity = null;

            Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose,
                "EntityMapper.EntityFactory", "Entering for {0}",
                objType.Name);

			try
			{
                bool mapperAvailable = true;
                if ((objType.FullName == "GARLAVEX.RetailFramework.Entities.NoteHistory") ||
                    (objType.FullName == "GARLAVEX.RetailFramework.Entities.ShippingRateEntry") ||
                    (objType.FullName == "GARLAVEX.RetailFramework.Entities.Location")
                    )
                {
                    // Mapper not available in CE till now
                    Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Debug,
                        "EntityMapper.EntityFactory", "Mapper not available");
                    mapperAvailable = false;
                }

                DBEntityMapper mapper = null;
                if (mapperAvailable)
                {
                    mapper = GlobalRegistry.AppConnector.EntityMapperFactory(objType);
                }

                if (mapper != null)
                {
                    Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Debug,
                        "EntityMapper.EntityFactory", "Found mapper, calling EntityFactory");
                    entity = mapper.EntityFactory();
                }
                else
                {
                    Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose,
                        "EntityMapper.EntityFactory", "mapper not found, so instantiate entity using reflection");
                    Type[] typeArray = {};
                    ConstructorInfo constructor = objType.GetConstructor(typeArray);
                    entity = (BusinessObject)constructor.Invoke(null);
                }
			}
			catch (Exception e)
			{
                Logger.LogError(LogCategory.DataMapper, "EntityMapper.EntityFactory", "EntityMapper - Unable to create Entity.  Type={0}, e={1}",
                    objType.ToString(), e.Message);
			}
            finally
            {
                if (entity == null)
                {
                    string message = string.Format("EntityMapper - Unable to create Entity.  Type={0}", objType.ToString());
                    throw new Exception(message);
                }
            }

			return entity;
		}
		#endregion Defaul EntityFactory

		#region Helpers
		/// <summary>
        /// Helper function that is used to set an Entity's property value.
        /// </summary>
        /// <param name="entity">The Entity that will have the property set.</param>
        /// <param name="propName">The name of the property that will be set.</param>
        /// <param name="nestedProp">Some Entities contain nested Entities, if this parameter is set
        /// the value will only be set on the nested Entity.</param>
        /// <param name="propValue">The value to set to the property.</param>
        /// <example>
        /// For example, you have the Customer entity that contains the Person child object, you
        /// would to that with: entity, "FirstName", "Person", propValue
        /// </example>
        protected void SetPropValue(Entity entity, string propName, string nestedProp, object propValue)
        {
            Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose,
                "EntityMapper.SetPropValue", "Entering for entity {0}: propName {1}, nested {2}, propValue {3}",
                entity != null ? entity.EntityName : "<null>", propName, nestedProp!=null ? nestedProp : "<null>", propValue);

            if (entity == null) { throw new ArgumentNullException("entity"); }

            BusinessObject ent = entity; 

            if (nestedProp != null)
            {
                // Retrieve the child object
                ent = (BusinessObject)entity.GetPropertyValue(nestedProp);
                if (ent == null)
                {
                    // Not yet instantiated, so lets instantiate it if possible
                    Type entType = entity.GetPropertyType(nestedProp);
                    if (entType != null)
                    {
                        // Create it based on its type

                        Type[] typeArray = {};
                        ConstructorInfo constructor = entType.GetConstructor(typeArray);
                        object[] parameters = {};
                        ent = (BusinessObject)constructor.Invoke(parameters);

                        entity.SetPropertyValue(nestedProp, ent);
                    }
                }
            }

            if (ent == null)
            {
                //If the entity is still null the nestedProp property
                //was not found on the entity or recreating/instantiating a new one for that property
                //was not possible.
                InvalidPropertyException ex = new InvalidPropertyException("EntityMapper.SetPropValue", null, entity, propName);
                Logger.LogException(LogCategory.EntityMapper, ex, "EntityMapper.SetPropValue");
                throw ex;
            }

            ent.SetPropertyValue(propName, propValue);
        }

        /// <summary>
        /// Helper function that is used to retrieve the value of an Entity's property.
        /// </summary>
        /// <param name="entity">The Entity that contains the property to read from.</param>
        /// <param name="propertyName">The name of the property that to get the value from.</param>
        /// <param name="nestedPropertyName">Some Entities contain nested Entities, if this parameter is set
        /// the value will only be read from the nested Entity.</param>
        /// <returns>The value of the requested property.</returns>
        /// <example>
        /// For example, you have the Customer entity that contains the Person child object, you
        /// would do that with: entity, "FirstName", "Person", 
        /// </example>
        protected object GetPropertyValue(Entity entity, string propertyName, string nestedPropertyName)
        {
            Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose,
                "EntityMapper.GetPropertyValue", "Entering for entity {0}: propertyName {1}, nestedPropertyName {2}",
                entity.EntityName, propertyName, nestedPropertyName == null ? "<null>" : nestedPropertyName);

            object value = null;
            Entity ent = null;

            if (nestedPropertyName != null)
            {
                // Retrieve the child object
                ent = (Entity)entity.GetPropertyValue(nestedPropertyName);
                if (ent != null)
                {
                    value = ent.GetPropertyValue(propertyName);
                }
            }
            else
            {
                value = entity.GetPropertyValue(propertyName);
            }

            Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose,
                "EntityMapper.GetPropertyValue", "Found value",
                value==null ? "<null>" : value.ToString());

            return value;
        }
		#endregion Helpers
	}
}
