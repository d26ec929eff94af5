/*
 * Maps Tender entities for RMS. It refuses every tender insert that arrives through
 * synchronization.
 */
using System.Data.Common;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.AppConnectors.RMS
{
	/// <summary>
	/// Entity Mapper for Tender
	/// </summary>
	/// <remarks>For RMS 16.x</remarks>
	public class TenderMapper : DBEntityMapper
	{
		public TenderMapper() : base(typeof(Tender))
		{
		}

		public override bool AllowSyncInsert(Entity entity)
		{
			Logger.LogWarning(LogCategory.Sync, "TenderMapper.AllowSyncInsert", "Tender Code Inserts from Director not allowed.");
			// Every call logs a warning and returns false, whatever the entity holds.
			return false;
		}
	}
}
