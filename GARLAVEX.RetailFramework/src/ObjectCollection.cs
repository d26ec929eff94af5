using System;
using System.Collections.Specialized;
using System.Security.Permissions;

namespace GARLAVEX.RetailFramework
{
	public class ObjectCollection : NameObjectCollectionBase
	{
		/// <summary>
		///  Checks for null values.
		///  Returns true or false.
		/// </summary>
		public bool IsNull(string key)
		{
			if (BaseGet(key) == null)
				return true;
			return false;
		}

		/// <summary>
		///  Checks for null values by enum key.
		/// </summary>
		public bool IsNull(Enum key)
		{
			return IsNull(key.ToString());
		}

		#region Indexers
		/// <summary>
		///  Gets the object from the object collection
		///  If object is null then return back null
		/// </summary>
		public object this[string key]
		{
			get {
				if (IsNull(key))
					return null;
				return BaseGet(key);
			}
			set { BaseSet(key, value); }
		}

		/// <summary>
		///  Gets the object from the object collection
		/// </summary>
		public object this[int key]
		{
			get { return BaseGet(key.ToString()); }
			set { BaseSet(key.ToString(), value); }
		}

		public object this[Enum key]
		{
			get { return this[key.ToString()]; }
			set { this[key.ToString()] = value; }
		}

		#endregion

		#region Additional Methods
		/// <summary>
		///  Return the objects for indexed access.
		/// </summary>
		public object[] Objects
		{
			get { return this.BaseGetAllValues(typeof (object)); }
		}
		#endregion
	}

}
