/*
 * Builds entity objects by reflection and fills them from the database through entity mappers.
 * Each Load method first creates an empty entity with CreateEntity, then asks a mapper to populate
 * it. It returns the entity only when the mapper reports success, and otherwise returns null.
 * Generic methods get their mapper from DBEntityMapper.GetMapper<T>, while the string-typed ones
 * resolve the type by name and get the mapper from
 * GlobalRegistry.AppConnector.EntityMapperFactory.
 */
using System;
using System.Reflection;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.RetailFramework
{
	public class VSFFactory
	{
        /// <summary>
        /// Creates the entity.
        /// </summary>
        /// <param name="entityName">E.g.: "Customer"</param>
        /// <returns></returns>
        public virtual Entity CreateEntity(string entityName)
        {
            // The name is prefixed with the Entities namespace, so "Customer" becomes
            // GARLAVEX.RetailFramework.Entities.Customer. With throwOnError set to true, an
            // unknown name throws instead of returning null.
            var type = Type.GetType("GARLAVEX.RetailFramework.Entities." + entityName, true);
            return CreateEntity(type);
        }

        public virtual Entity CreateEntity(Type entityType)
        {
            var args = new object[] { };

            // CreateInstance with an empty argument array runs the parameterless constructor, and
            // NonPublic lets it reach a constructor that is not public.
            var newObject = entityType.InvokeMember(null,
                                BindingFlags.DeclaredOnly |
                                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance, 
                                null, null, args);

            // A type that is not an Entity yields null here rather than an exception.
            var entity = newObject as Entity;
            return entity;
        }

		public virtual T CreateEntity<T>() where T : Entity
		{
           var args = new object[] { };

           var newObject = typeof(T).InvokeMember(null,
                               BindingFlags.DeclaredOnly |
                               BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance,
                               null, null, args);
            // T is constrained to Entity, so the created object is cast straight to T.
            return (T)newObject;
		}

        public T Load<T>( BusinessId id ) where T : Entity
		{
			// A null id returns default(T), which is null, without touching the database.
			if ( !BusinessType.IsNull( id ) )
			{
                T entity = CreateEntity<T>();

                if (DBEntityMapper.GetMapper<T>().Load(entity, id)) // no way to do a compile time map for T until Entity is mapped for all entities.
				{
					return entity;
				}
			}

			return default(T);
		}

		public T Load<T>( int idValue ) where T : Entity
		{
			return Load<T>( new BusinessId( idValue ) );
		}

		public T LoadByGarlavexId<T>( BusinessId id ) where T : Entity
		{
			if ( !BusinessType.IsNull( id ) )
			{
                T entity = CreateEntity<T>();

                if (DBEntityMapper.GetMapper<T>().LoadByGarlavexId(entity, id)) // no way to do a compile time map for T until Entity is mapped for all entities.
				{
					return entity;
				}
			}

			return default(T);
		}

		/// <summary>
		/// Load the entity from the Id table using the globalid
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="globalId"></param>
		/// <returns>The entity object</returns>
		public T LoadByGlobalId<T>( BusinessString globalId ) where T : Entity
		{
			if ( !BusinessString.IsNullOrEmpty( globalId ) )
			{
                T entity = CreateEntity<T>();

				// The GlobalId lookup goes through the general external-id path with the property
				// name fixed to "GlobalId".
				if ( DBEntityMapper.GetMapper<T>().LoadByExternalId(entity, "GlobalId", globalId ) )
				{
					return entity;
				}
			}

			return default(T);
		}

		public T LoadByDomainId<T>( string domainId ) where T : Entity
		{
			return LoadByDomainId<T>( new BusinessString( domainId ) );
		}

		public T LoadByDomainId<T>( BusinessString domainId ) where T : Entity
		{
			if ( !BusinessString.IsNullOrEmpty( domainId ) )
			{
                T entity = CreateEntity<T>();

				if ( DBEntityMapper.GetMapper<T>().LoadByDomainId( entity, domainId ) )
				{
					return entity;
				}
			}

			return default(T);
		}

		public T Find<T>( string propertyName, string value ) where T : Entity
		{
			if ( string.IsNullOrEmpty( propertyName ) )
			{
				throw new VSFApplicationException(
					string.Format( @"Cannot find entity.  PropertyName is empty. Entity {0}", DBEntityMapper.GetMapper<T>().EntityType.Name ) );
			}

			// Only null is rejected for value, so an empty string is still searched for, whereas
			// an empty propertyName throws.
			if ( value == null )
			{
				throw new VSFApplicationException(
					string.Format( @"Cannot find entity.  Search value is empty. Entity {0}", DBEntityMapper.GetMapper<T>().EntityType.Name ) );
			}
            T entity = CreateEntity<T>();

            if (DBEntityMapper.GetMapper<T>().LoadByExternalId(entity, propertyName, value)) // no way to do a compile time map for T until Entity is mapped for all entities.
            {
                return entity;
            }

            return default(T);
		}
        

		public Entity LoadByGarlavexId( string entityType, BusinessId id )
		{
		    // Both non-generic loaders reject a null or empty type name up front with
		    // ArgumentNullException.
		    if (string.IsNullOrEmpty(entityType))
		    {
		        throw new ArgumentNullException("entityType");
		    }
            
			// A null id gives null, matching the generic LoadByGarlavexId.
			if ( !BusinessType.IsNull( id ) )
			{
				// The Type resolved here selects the mapper, while the entity itself is created
				// from the same name by CreateEntity(string).
				System.Type type = GetType( entityType );
				Entity entity = CreateEntity( entityType );

				if ( GetMapper( type ).LoadByGarlavexId( entity, id ) )
				{
					return entity;
				}
			}

			return null;
		}

		public Entity LoadByGlobalId( string entityType, BusinessString globalId )
		{
            if (string.IsNullOrEmpty(entityType))
            {
                throw new ArgumentNullException("entityType");
            }

            // Unlike the generic LoadByGlobalId, an empty global id throws here instead of
            // returning null.
            if ( BusinessString.IsNullOrEmpty( globalId ) )
			{
				throw new VSFApplicationException(
					string.Format( "Cannot load entity.  GlobalId is 0.  Entity {0}", entityType ) );
			}

			var type = GetType( entityType );
			Entity entity = CreateEntity(entityType);

			if ( GetMapper( type ).LoadByExternalId( entity, "GlobalId", globalId ) )
			{
				return entity;
			}

			return null;
		}

		System.Type GetType( string entityName )
		{
			System.Type type = System.Type.GetType( "GARLAVEX.RetailFramework.Entities." + entityName, true );
			if ( type == null )
			{
				throw new VSFApplicationException(
					string.Format( "Cannot load entity.  Entity {0} is not a supported entity type", entityName ) );
			}

			return type;
		}

		DBEntityMapper GetMapper( System.Type type )
		{
			// When the factory returns no mapper, a VSFApplicationException naming the entity type
			// is thrown.
			DBEntityMapper mapper = GlobalRegistry.AppConnector.EntityMapperFactory( type );
			if ( mapper == null )
			{
				throw new VSFApplicationException( string.Format( "Cannot load entity.  Mapper for entity {0} not found.", type.Name ) );
			}

			return mapper;
		}
	}
}
