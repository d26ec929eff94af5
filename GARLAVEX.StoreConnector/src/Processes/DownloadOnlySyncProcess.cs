/*
 * Sync process for entities that only flow down from central. Each upload hook either logs a
 * warning or does nothing and reports success where a result is expected, and no deletes are ever
 * pending. Downloads go through the base EntitySyncProcess, with each central entity treated as
 * newer than the local copy.
 */
using System;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector.Processes
{
	public class DownloadOnlySyncProcess : EntitySyncProcess
	{
		public override bool IsProcessReady()
		{
			return false;
		}

		internal override void BeginUploadDataSync(RetailFramework.DataSyncType synctype, DateTime sinceDateTime)
		{
			Logger.LogWarning(
				LogCategory.ServiceBroker,
                "ImportOnlySyncProcess.BeginUploadDataSync",
                "Imports not supported for this EntitySyncProcess. Entity={0}",
                EntitySyncConfig.EntityType.Name);
		}

		internal override void EndUploadDataSync()
		{
		}

        internal override bool UploadEntities(DataSyncType synctype, DateTime sinceDateTime, string outputFileName)
        {
            Logger.LogWarning(
                LogCategory.ServiceBroker,
                "ImportOnlySyncProcess.ExportEntities",
                "Imports not supported for this EntitySyncProcess. Entity={0}",
                EntitySyncConfig.EntityType.Name);

            // Returns true, the same result as a completed upload.
            return true;
        }

        internal override bool UploadDeletedEntities(string outputFileName, CSiteOp siteOp)
		{
            Logger.LogWarning(
                LogCategory.ServiceBroker,
                "ImportOnlySyncProcess.ExportDeletedEntities",
                "Imports not supported for this EntitySyncProcess. Entity={0}",
                EntitySyncConfig.EntityType.Name);

			return true;
		}

        internal override bool IsDeletesPending()
		{
			return false;
		}

		/// <summary>
		/// Copies the central GlobalId into the local entity, then returns true so the central
		/// version always wins.
		/// </summary>
		protected override bool IsNewerDownloadEntity(RetailFramework.Entity centralEntity, RetailFramework.Entity localEntity)
		{
			localEntity.GlobalId = new BusinessString(centralEntity.GlobalId);
			return true;
		}
	}
}
