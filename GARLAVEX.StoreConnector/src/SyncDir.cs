using System;

namespace GARLAVEX.StoreConnector {

	/// <summary>
	/// Sync Entity Attribute
	/// Specify Sync entity direction.
	/// </summary>
	[Flags]
	public enum SyncDir {
		/// <summary>
		/// None
		/// </summary>
		None = 0,

		/// <summary>
		/// server to store data import.
		/// </summary>
		Import = 1,

		/// <summary>
		/// store to server data export.
		/// </summary>
		Export = 2,

		/// <summary>
		/// both
		/// </summary>
		Both = 3,
		
		/// <summary>
		/// Only to be use as a flag in conjunction with SyncDir.Export. Only export the header portion of a multi-table entity to central 
		/// </summary>
		ExportHeaders = 4
	}
}
