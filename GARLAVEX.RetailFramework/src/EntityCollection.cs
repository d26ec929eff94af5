/*
 * Stores Entity objects in a NameObjectCollectionBase under string keys. Add uses the current key
 * count as the key, while the BusinessId members look up, set and remove entries by id.ToString().
 * Enumeration yields the stored entities rather than their keys, and Find scans them in insertion
 * order with a callback. Two helpers read a named property from the first entity that has it, and
 * a debugger view shows the entities as a flat array.
 */
using System;
using System.Security.Permissions;
using System.Reflection;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework
{
	[DebuggerDisplay("Count={Count}")]
	[DebuggerTypeProxy(typeof(EntityCollectionDebugView))] 
	public class EntityCollection : NameObjectCollectionBase
	{
		#region  Public Members

		public EntityCollection()
		{
		}
		
		/// <summary>
		/// True only for an entry stored under the id's string form; entries added through Add are
		/// keyed "0", "1" and so on.
		/// </summary>
		public bool Contains(BusinessId id)
		{
			return BaseGet(id.ToString()) != null;
		}

		/// <summary>
		/// Sets entity to null when the key is absent, and there is no success flag, so callers
		/// must test for null.
		/// </summary>
		public void TryGetValue(BusinessId key, out Entity entity)
		{
			entity = (Entity)this.BaseGet(key.ToString());
		}

		public void RemoveAt(int index)
		{
			this.BaseRemoveAt(index);
		}

		// Use this when Removing from a List
		public void Remove(BusinessId key)
		{
			BaseRemove(key.ToString());
		}

		// Use this when you know the type secured object is an Entity
		public new Entity this[int key] 
		{
			// The int is turned into a key string, so this[2] finds the entry keyed "2" rather
			// than the third position, and after a removal the two can differ. The setter adds the
			// key if it is new.
			get { return BaseGet(key.ToString()) as Entity; }
			set { BaseSet(key.ToString(), value); }
		}		

		// Use this when you know the type secured object is an Entity
		public Entity Find(BusinessId id)
		{
			return (Find( new FindEntityCallback(delegate(Entity e) { return e.Id == id; })));
		}

		// Use when you need to find an entity in a list
		public Entity Find(FindEntityCallback callback)
		{
			// Returns the first match in storage order, or null when nothing matches or the
			// collection is empty.
			foreach (Entity obj in this.BaseGetAllValues())
			{
				if (callback(obj))
					return obj;
			}

			return null;
		}

		// Dereference operator overload
		public Entity this[BusinessId key]
		{
			get { return BaseGet(key.ToString()) as Entity; }
			set { BaseSet(key.ToString(), value); }
		}

		// Iterator (Note that multiple iterators create different iterator objects)
		public override IEnumerator GetEnumerator()
		{
			// Overrides the base enumerator, which yields keys, so a foreach over the collection
			// yields Entity values.
			return (BaseGetAllValues().GetEnumerator());
		}

        // Type-correcting getter for a (popular) property
        public object GetPropertyUnderlyingValue(string property)
        {
            if (property == null) throw new ArgumentNullException();

            object valueObj = null;
            foreach (Entity obj in BaseGetAllValues())
            {
                // Stops at the first entity that has the property even if its value is null, and a
                // BusinessType value is unwrapped by reading its Value property through
                // reflection.
                if ((obj != null) && (obj.IsEntityProperty(property)))
                {
                    valueObj = obj.GetNamespaceProperty(property);

                    if ((valueObj != null) && (valueObj is BusinessType))
                    {
                        valueObj = valueObj.GetType().InvokeMember("Value", System.Reflection.BindingFlags.GetProperty, null, valueObj, null);
                    }
                    break;
                }
            }
            return valueObj;
        }

		// Convenience getter for a (popular) property
		public string GetProperty(string property)
		{
			if (property == null) throw new ArgumentNullException();

			string ret = null;
			foreach (Entity obj in BaseGetAllValues())
			{
				if ((obj != null) && (obj.IsEntityProperty(property)))
				{
					object valueObj = obj.GetNamespaceProperty(property);
					// Unlike GetPropertyUnderlyingValue, a null value here moves on to the next
					// entity that has the property.
					if (valueObj != null)
					{
						ret = valueObj.ToString();
						break;
					}
				}
			}
			return ret;
		}


		public int Add(object value)
		{
			lock (this)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				if (!(value is Entity))
				{
					throw new ArgumentException("value must derive from the Entity class");
				}

				// The key starts at the current count and skips keys already in use: with three
				// entries keyed "0" to "2", the new one gets "3" and 3 is returned.
				string[] keys = this.BaseGetAllKeys();
				int key = keys.Length;
				while (Array.IndexOf(keys, key.ToString()) >= 0)
					key++;
				this.BaseAdd(key.ToString(), value);
				return key;
			}
		}
		#endregion
	}

	// Useful debug function
	[DebuggerDisplay("{value}, Id={key}")]
	class KeyPairs
	{
		/// <summary>
		/// Holds one id and entity so the DebuggerDisplay attribute can show them as a pair.
		/// </summary>
		BusinessId key;
		Entity value;

		public KeyPairs(BusinessId keyIn, Entity valueIn)
		{
			key   = keyIn;
			value = valueIn;
		}
	}

	// Collection Viewer
	class EntityCollectionDebugView
	{
		private EntityCollection _coll;

		public EntityCollectionDebugView(EntityCollection coll)
		{
			_coll = coll;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public Entity[] Entities
		{
			get
			{
				// Sized from Count and filled through the collection's enumerator, so the debugger
				// shows the values in storage order.
				Entity[] pairs = new Entity[_coll.Count];

				int i = 0;
				foreach (Entity pair in _coll)
				{
					pairs[i] = pair;
					i++;
				}

				return pairs;
			} 
		}
	}
}
