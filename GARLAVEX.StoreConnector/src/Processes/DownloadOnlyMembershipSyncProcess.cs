/*
 * Makes membership sync download-only by overriding every upload step of MembershipSyncProcess;
 * downloads use the inherited logic unchanged. BeginUploadDataSync, EndUploadDataSync,
 * UploadEntities and UploadDeletedEntities only log a warning naming the configured entity type.
 * UploadEntities and UploadDeletedEntities still return true, and IsDeletesPending always reports
 * nothing to send. IsProcessReady returns false whatever the configuration or pending data.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Services;
using GARLAVEX.RetailFramework.Synchronization;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.IO;

namespace GARLAVEX.StoreConnector.Processes
{
	/// <summary>
	/// Description of DownloadOnlyMembershipSyncProcess.
	/// </summary>
	public class DownloadOnlyMembershipSyncProcess : MembershipSyncProcess
	{
		public override bool IsProcessReady()
		{
			// Not Ready to Process
			return false;
		}

		internal override void BeginUploadDataSync(DataSyncType synctype, DateTime sinceDateTime)
		{
			// Logs only; nothing is prepared, so EndUploadDataSync has no matching state to
			// release.
			Logger.LogWarning(LogCategory.Communications, "DownloadOnlyMembershipSyncProcess.BeginUploadDataSync", "Uploads not supported for this EntitySyncProcess. Entity={0}",
				EntitySyncConfig.EntityType.Name);
		}

		internal override void EndUploadDataSync()
		{
			Logger.LogWarning(LogCategory.Communications, "DownloadOnlyMembershipSyncProcess.EndUploadDataSync", "Uploads not supported for this EntitySyncProcess. Entity={0}",
				EntitySyncConfig.EntityType.Name);
		}

        internal override bool UploadEntities(DataSyncType synctype, DateTime sinceDateTime, string outputFileName)
		{
			Logger.LogWarning(LogCategory.Communications, "DownloadOnlyMembershipSyncProcess.UploadEntities", "Uploads not supported for this EntitySyncProcess. Entity={0}",
								EntitySyncConfig.EntityType.Name);
			// Reports success although nothing is written to outputFileName, so an upload step on
			// this class does not register as a failure.
			return true;
		}

        internal override bool IsDeletesPending()
        {
            // Always false, so there are never local deletes to hand to UploadDeletedEntities.
            return false;
        }


        internal override bool UploadDeletedEntities(string outputFileName, CSiteOp siteOp)
		{
			Logger.LogWarning(LogCategory.Communications, "DownloadOnlyMembershipSyncProcess.UploadDeletedEntities", "Uploads not supported for this EntitySyncProcess. Entity={0}",
								EntitySyncConfig.EntityType.Name);
			// Like UploadEntities, returns true without writing outputFileName or touching siteOp.
			return true;
		}


	}
}
