using System;

namespace GARLAVEX.StoreConnector {

	/// <summary>
	/// Sync Entity Attribute 
	/// Specify Sync entity running mode. 
	/// </summary>
	public enum SyncMode {
		
		/// <summary>
		/// Sync's in normal operation.
		/// </summary>
		AllHours,

		/// <summary>
		/// Sync's in offhours operation. Home office will respond.
		/// </summary>
		OffHours
	}
}
