/*
 * Carries a collection of entities marked as deleted; the collection is created empty on first
 * read, so DeletedEntities never returns null.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public class RosterDeleteEntity: Entity
	{
		private EntityCollection	deletedEntities;

		public EntityCollection DeletedEntities
		{
			get 
			{ 
				if (deletedEntities == null)
				{
					deletedEntities = new EntityCollection();
				}

				return deletedEntities; 
			}
			
			set { deletedEntities = value; }

		}

		public RosterDeleteEntity()
		{
		}

	}
}
