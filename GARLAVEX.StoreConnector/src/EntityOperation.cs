namespace GARLAVEX.StoreConnector {
	// SC specific enumeration for data entity operations
	public enum EntityOperation { 

		// Import
		Import = 0,

		// Delete during import
		ImportDelete = 1,

		// Export
		Export = 2,

		// Delete during export
		ExportDelete = 3,

		Unknown = -1

	}

}
