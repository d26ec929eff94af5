/*
 * Carries the state a business event works on: at most one entity per type, plus a free-form
 * Hashtable. Rules resolve properties by name across the stored entities. The first entity that
 * claims a property supplies its value.
 */
using System;
using System.Reflection;
using System.Collections;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;


namespace GARLAVEX.RetailFramework
{

	public class EventContext
	{
		private EntityTypeCollection entities;

		public EventContext()
		{
			this.entities = new EntityTypeCollection();
			
			this.dictionary = new Hashtable();
		}

        /// <summary>
        /// Keep a general dictionary around for entities and actions to use
        /// </summary>
        public Hashtable Dictionary
        {
		    get { return this.dictionary; }
		    set { this.dictionary = value; }
	    }

		#region Entities

		/// <summary>
		/// Holds a lock on the collection while it tests for the type and reads the entity.
		/// </summary>
		public bool TryGetEntity(Type entityType, out Entity entity)
		{
			entity = null;

			lock (this.entities)
			{
				if (this.entities.Contains(entityType))
				{
					entity = this.entities[entityType];
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The keyed indexer throws when the type is missing; that exception is swallowed, so an
		/// absent type simply returns null.
		/// </summary>
		public Entity GetEntity(Type entityType)
		{
			Entity entity = null;

			try
			{
				entity = this.entities[entityType];
			}
			catch 
			{}

			return entity;
		}

		/// <summary>
		/// Replaces any entity already stored under the same type, so the newest instance wins. A
		/// null entity throws at GetType.
		/// </summary>
		public void SetEntity(Entity entity)
		{
			Type type = entity.GetType();

			if (this.entities.Contains(type))
			{
				this.entities.Remove(type);
			}

			this.entities.Add(entity);
		}

		/// <summary>
		/// Retrieving the underlying value of a business property
		/// bypasses property constraints (ex. MinLength or MaxLength)
		/// </summary>
		/// <param name="property"></param>
		/// <returns></returns>
		public object GetPropertyUnderlyingValue(string property)
		{
			if (property == null)
			{
				throw new ArgumentNullException();
			}

			object val = null;

			// Entities are searched in insertion order, and the first one claiming the property
			// ends the search. A BusinessType result is unwrapped by reading its Value property
			// through reflection.
			foreach (Entity entity in this.entities)
			{
				if (entity != null)
				{
					if (entity.IsEntityProperty(property))
					{
						val = entity.GetNamespaceProperty(property);

						if (val != null && val is BusinessType)
						{

						    val = val.GetType().InvokeMember("Value",
						                                     BindingFlags.GetProperty,
						                                     null,
						                                     val,
						                                     null);
                        }
						break;
					}
				}
			}

			return val;
		}

		public string GetProperty(string property)
		{
			if (property == null)
			{
				throw new ArgumentNullException();
			}

			string val = null;
			object entProp;

			// Unlike the underlying-value lookup, an entity that claims the property but returns
			// null does not stop the search. Later entities are still tried. The result is the
			// ToString text, and null means no entity supplied a value.
			foreach (Entity entity in this.entities)
			{
				if (entity.IsEntityProperty(property))
				{
					entProp = entity.GetNamespaceProperty(property);
					if (entProp != null)
					{
						val = entProp.ToString();
						break;
					};
				}
			}

			return val;
		}
		#endregion Entities

		private Hashtable dictionary;

	}
}
