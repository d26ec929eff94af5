/*
 * Syncs tenders with the standard entity sync, except that each downloaded object goes to the
 * three-argument base overload with false.
 */
using GARLAVEX.RetailFramework;

namespace GARLAVEX.StoreConnector.Processes
{
    /// <summary>
    /// Description of TenderSyncProcess.
    /// </summary>
    internal class TenderSyncProcess : EntitySyncProcess
	{
		protected override bool ProcessDownloadObject(DataSyncType syncType, BusinessObject centralObject)
		{
			return base.ProcessDownloadObject(syncType,centralObject, false);
		}
	}
}
