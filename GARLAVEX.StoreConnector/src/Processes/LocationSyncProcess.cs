/*
 * Extends the base lookup for locations. When the base finds nothing and the central location has
 * a non-null SystemId, a local Location with the same SystemId is returned. A source that is not a
 * Location fails the cast.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Services.Import;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.StoreConnector.Processes
{
	public class LocationSyncProcess : EntitySyncProcess
	{
		protected override Entity FindLocalEntity(Entity srcEntity)
		{
			Location srcLoc = (Location)srcEntity;
			Entity dstLoc = base.FindLocalEntity(srcEntity);
			
			if ((dstLoc == null) && (BusinessType.IsNull(srcLoc.SystemId) == false))
			{
				dstLoc = EntityContext.Find<Location>("SystemId", (int)srcLoc.SystemId);
			}

			return dstLoc;
		}
	}
}
