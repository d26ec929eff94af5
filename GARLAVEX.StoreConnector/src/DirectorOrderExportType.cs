namespace GARLAVEX.StoreConnector {
	// SC specific enumeration for Director order export type
	public enum DirectorOrderExportType {

		// Export closed web orders to Central
		ExportClosedWebOrders

	}

}
