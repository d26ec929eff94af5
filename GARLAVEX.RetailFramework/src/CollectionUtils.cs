/*
 * Static helpers copy an ArrayList, IList, Array or EntityCollection into a typed List<T> of
 * entities, casting each element in source order.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace GARLAVEX.RetailFramework
{
	public class CollectionUtils
	{
		
		public static List<T> ConvertToList<T>(ArrayList array) where T: Entity
		{
			// Capacity is pre-set to the source count so the list never regrows, and an element
			// that is not a T makes the foreach cast throw InvalidCastException, so no partial
			// list is returned.
			List<T> list = new List<T>(array.Count);

			foreach (T entity in array)
			{
				list.Add(entity);
			}

			return list;
		}

		public static List<T> ConvertToList<T>(IList array) where T: Entity
		{
			List<T> list = new List<T>(array.Count);

			foreach (T entity in array)
			{
				list.Add(entity);
			}

			return list;
		}


		public static List<T> ConvertToList<T>(Array array) where T: Entity
		{
			List<T> list = new List<T>(array.Length);

			foreach (T entity in array)
			{
				list.Add(entity);
			}

			return list;
		}

		public static List<T> ConvertToList<T>(EntityCollection collection) where T : Entity
		{
			List<T> list = new List<T>(collection.Count);

			foreach (T entity in collection)
			{
				list.Add(entity);
			}

			return list;
		}
	}
}
