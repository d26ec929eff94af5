namespace GARLAVEX.StoreConnector {
	public enum BrokerState {
		/// <summary>
		/// Deamon idle in normal mode for transfer.
		/// </summary>
		NormalIdle = 0,		//**DANGER** Target call to web service when this order has been changed

		/// <summary>
		/// Deamon is initializing.
		/// </summary>
		Initializing = 1,
		/// <summary>
		/// Deamon is busy doing sync jobs, cannot be interrupted.
		/// </summary>
		Processing = 2,

		/// <summary>
		/// Deamon is in sleeping mode.
		/// </summary>
		Sleeping = 3,

		/// <summary>
		/// Deamon prcocessing is disabled.
		/// </summary>
		Deactived = 4, 

		/// <summary>
		/// Deamon is in off hour process, no sync can be running.
		/// </summary>
		OffHours = 5,

		/// <summary>
		/// Deamon is in active idle mode.
		/// </summary>
		ActiveIdle = 6,

		/// <summary>
		/// Deamon is in normal processing mode.
		/// </summary>
		NormalProcessing = 7,

		/// <summary>
		/// State not known (the monitor shows it as waiting).
		/// </summary>
		Unknown = 8,

		/// <summary>
		/// Deamon is waiting for access to central to be granted.
		/// </summary>
		AccessPending = 9,

		/// <summary>
		/// Deamon cannot reach central and works offline.
		/// </summary>
		OfflineState = 10
	}
}
