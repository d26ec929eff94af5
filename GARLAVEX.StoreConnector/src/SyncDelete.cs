using System;

namespace GARLAVEX.StoreConnector {

	/// <summary>
	/// Sync Entity Attribute
	/// Specify Sync entity Delete type default is None. server to store import is only valid sync direction.
	/// </summary>
	public enum SyncDelete {
		/// <summary>
		/// No delete process involved.
		/// </summary>
		None = 0,
		/// <summary>
		/// SvrToStr
		/// </summary>
		Import = 1,
		/// <summary>
		/// StrToSvr
		/// </summary>
		Export = 2,
		/// <summary>
		/// Both
		/// </summary>
		Both = 3
	}
}
