/*
 * Saves each downloaded broker profile locally and marks it successfully synced; the central
 * cross-check always returns true.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.CentralWebService;

namespace GARLAVEX.StoreConnector.Processes
{
	public class BrokerProfileSyncProcess : DownloadOnlySyncProcess
	{
		protected override bool ProcessDownloadObject(DataSyncType syncType, BusinessObject centralEntity )
		{
			BrokerProfile brokerProfile = centralEntity as BrokerProfile;

			brokerProfile.Save( );
			centralEntity.SetSyncResult( DataSyncResult.Success );

			return true;
		}

		protected override bool CentralCrossCheckOk( Entity centralEntity, ref Entity currEntity)
		{
			return true;
		}

	}
}
