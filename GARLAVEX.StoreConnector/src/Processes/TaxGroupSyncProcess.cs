/*
 * Syncs tax groups with the standard entity sync, except that each downloaded object goes to the
 * three-argument base overload with false.
 */
using GARLAVEX.RetailFramework;

namespace GARLAVEX.StoreConnector.Processes
{
    /// <summary>
    /// Description of TaxGroupSyncProcess.
    /// </summary>
    internal class TaxGroupSyncProcess : EntitySyncProcess
	{
		protected override bool ProcessDownloadObject(DataSyncType syncType, BusinessObject centralObject)
		{
			return base.ProcessDownloadObject(syncType,centralObject,false);
		}
	}
}
