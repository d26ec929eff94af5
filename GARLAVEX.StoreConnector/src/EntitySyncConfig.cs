/*
 * Holds one entity's synchronization settings: its entity and DTO types, process type, owner,
 * direction, timer, delete mode, sync counter items, and the central entity token and formats.
 * Only Direction, Owner and SyncTimer can change after construction. The constructor is internal,
 * so instances are created only within this assembly. Initialization reads EntityToken, Direction,
 * SyncCount, Owner and UpdateFormat from each config to build its refresh download requests.
 */
using System;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.StoreConnector.Processes;

namespace GARLAVEX.StoreConnector
{
	public class EntitySyncConfig
	{
		/// <summary>
		/// Arguments are stored exactly as given, with no checks, so null types are accepted.
		/// </summary>
		internal EntitySyncConfig( 
		 Type entityType, 
		 int syncTimer,
		 SyncOwner owner,
		 SyncDir direction,
		 SyncDelete syncDel,
		 Type dtoType,
		 Type syncProcess,
		 CTRLSyncItem syncCount,
		 CTRLSyncItem delSyncCount,
		 CentralTokens.Entities entityToken,
		 CentralTokens.Formats updateFormat,
		 CentralTokens.Formats deleteFormat )
		{
			this.entityType = entityType;
			this.direction = direction;
			this.owner = owner;
			this.syncTimer = syncTimer;
			this.delete = syncDel;
			this.dtoType = dtoType;
			this.syncProcess = syncProcess;
			this.syncCount = syncCount;
			this.delSyncCount = delSyncCount;
			this.entityToken = entityToken;
			this.updateFormat = updateFormat;
			this.deleteFormat = deleteFormat;
		}

		#region public fields
		public CentralTokens.Formats DeleteFormat{ get { return deleteFormat;} }
		public CTRLSyncItem DelSyncCount{ get { return delSyncCount;} }
		public CTRLSyncItem SyncCount{ get { return syncCount;} }
		public CentralTokens.Formats UpdateFormat{ get { return updateFormat;} }

		public Type SyncProcess{ get { return syncProcess;} }
		public SyncDelete Delete{ get { return delete;} }
		/// <summary>
		/// Direction is tested as bit flags elsewhere: a value that includes SyncDir.Export or
		/// SyncDir.ExportHeaders gets a refresh request during initialization.
		/// </summary>
		public SyncDir Direction{ get { return direction;} set { direction = value; } }
		public SyncOwner Owner{ get { return owner;} set { owner = value; } }

		public int SyncTimer{ get { return syncTimer;} set { syncTimer = value; } }
		public CentralTokens.Entities EntityToken{ get { return entityToken;} }
		public Type EntityType{ get { return entityType;} }
		public Type DtoType{ get { return dtoType;} }
		#endregion public fields

		#region local fields

		private Type    entityType;	
		private CentralTokens.Entities entityToken;
		
		private int syncTimer;

		private SyncOwner owner;
		private SyncDir direction;
		private SyncDelete delete;
		private Type dtoType;
		private Type syncProcess;
		private CTRLSyncItem syncCount;
		private CTRLSyncItem delSyncCount;
		private CentralTokens.Formats updateFormat;
		private CentralTokens.Formats deleteFormat;
		#endregion local fields
	}
}
