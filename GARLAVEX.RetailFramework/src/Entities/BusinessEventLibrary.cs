/*
 * Builds the business-layer event library. The base receives the library's name and the business
 * layer, then the constructor registers one BusinessEvent for each of six BusinessEventID values,
 * in a fixed order, each created from the enum value cast to int.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public class BusinessEventLibrary : EventLibrary
	{
		#region Constructors

		public BusinessEventLibrary()
			: base("BusinessLayerEventLibrary", VSFLayer.Business)
		{
			BusinessEvent theEvent = new BusinessEvent((int)BusinessEventID.Write);
			AddEvent(theEvent);

			theEvent = new BusinessEvent((int)BusinessEventID.Delete);
			AddEvent(theEvent);

			theEvent = new BusinessEvent((int)BusinessEventID.AddMember);
			AddEvent(theEvent);

			theEvent = new BusinessEvent((int)BusinessEventID.RemoveMember);
			AddEvent(theEvent);

			theEvent = new BusinessEvent((int)BusinessEventID.SynchronizeAdapters);
			AddEvent(theEvent);

			theEvent = new BusinessEvent((int)BusinessEventID.Adapt);
			AddEvent(theEvent);
		}

		#endregion
	}
}
