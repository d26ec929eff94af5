/*
 * Sync process for orders in which uploads are refused, while downloads go through the base
 * EntitySyncProcess unchanged.
 */
using System;
using System.Security;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector.Processes
{
	public class OrderSyncProcess : EntitySyncProcess
	{
		protected const string reasonCancelNotSupported = "Canceling orders not supported";

		internal override bool UploadEntities(DataSyncType synctype, DateTime sinceDateTime, string outputFileName)
		{
            // Every upload attempt logs an error and returns false, whatever the sync type or
            // date.
            Logger.LogError(LogCategory.Orders, "OrderSyncProcess.WriteEntityChangesToFile", "Orders cannot be passed to Central!");
			return false;
		}
		protected override bool ProcessDownloadObject( DataSyncType syncType, BusinessObject centralEntity )
		{
			return base.ProcessDownloadObject(syncType, centralEntity);
		}
	}
}
