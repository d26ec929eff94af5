/*
 * Maps Tender entities and refuses any insert that comes through sync.
 */
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.AppConnectors.HQ
{
    public class TenderMapper : DBEntityMapper
    {
        public TenderMapper():base(typeof(Tender))
        {
        }
        /// <summary>
        /// Every call logs a warning and returns false, whatever the entity.
        /// </summary>
        public override bool AllowSyncInsert(RetailFramework.Entity entity)
        {
            Logger.LogWarning(LogCategory.DBEntity, "TenderMapper.AllowSyncInsert", "Tender Code Inserts from Director not allowed.");
            return false;
        }
    }
}
