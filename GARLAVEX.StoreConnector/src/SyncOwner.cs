namespace GARLAVEX.StoreConnector {
	/// <summary>
	/// Ever thou ever wondered what table belonged to the instances of this services code ?
	/// or how to accomplish switch offs and what not ?
	/// </summary>
	public enum SyncOwner {
		/// <summary>
		/// Not defined.
		/// </summary>
		None = 0,

		/// <summary>
		/// Both.
		/// </summary>
		Shared = 1,

		/// <summary>
		/// Broker service.
		/// </summary>
		Broker = 2,

		/// <summary>
		/// Central service.
		/// </summary>
		Central = 3
	}

}
