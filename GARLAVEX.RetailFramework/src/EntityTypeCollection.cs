/*
 * Keyed collection holding at most one entity per runtime type, keyed by GetType().
 */
using System;
using System.Collections.ObjectModel;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework
{
	public class EntityTypeCollection: KeyedCollection<Type, Entity>
	{

		protected override Type GetKeyForItem(Entity item)
		{
			return item.GetType();
		}

	}
}
