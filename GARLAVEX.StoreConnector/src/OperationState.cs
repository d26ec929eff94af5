namespace GARLAVEX.StoreConnector {
	public enum OperationState {

		/// <summary>
		///	Queued for service.
		/// Value guaranteed constant to Central Case 748.
		/// </summary>
		Queued = 0,

		/// <summary>
		/// Operation done with success.
		/// Value guaranteed constant to Central Case 748.
		/// </summary>
		Succeeded = 3,

		/// <summary>
		/// Operation came up short.
		/// Value guaranteed constant to Central Case 748.
		/// </summary>
		Failed = 4,
	
		/// <summary>
		/// Process is doing work.
		/// </summary>
		Processing = 5,

		/// <summary>
		/// I don't need to be serviced.
		/// </summary>
		Ignore = 6,

		Unknown = -1
	}
}
