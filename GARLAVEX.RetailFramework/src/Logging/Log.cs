/*
 * Logging enums: 51 categories with explicit values 0 to 50, four event types 0 to 3, and six
 * trace levels 0 to 5.
 */
namespace GARLAVEX.RetailFramework.Logging {
	public enum LogCategory
	{
		Backup				= 0,
		Central				= 1,
		Component			= 2,
		Data				= 3,
		DataMapper			= 4,
		DB					= 5,
		Delete				= 6,
		DiscountEngine		= 7,
		DTO					= 8,
		Entity				= 9,
		Entity_OrderLine	= 10,
		Export				= 11,
		Handheld			= 12,
		Import				= 13,
		Install				= 14,
		IO					= 15,
		Kiosk				= 16,
		Logging				= 17,
		Memberships			= 18,
		Orders				= 19,
		Platform			= 20,
		Process				= 21,
		RMSHooks			= 22,
		ServiceBroker		= 23,
		Sync				= 24,
		UI					= 25,
		Utility				= 26,
		EntityMapper		= 27,
		Application			= 28,
		POSLibrary			= 29,
		AdoConnection		= 30,
		Execution			= 31,
		Diagnostic			= 32,
		Communications		= 33,
		Protocol			= 34,
		Operations			= 35,
		Status				= 36,
		Setup				= 37,
		System				= 38,
		RetrieveUpdates		= 39,
		Debug				= 40,
		Customer			= 41,
		Statistics			= 42,
		/// <summary>
		/// None is 43, not zero, so a default LogCategory is Backup rather than None.
		/// </summary>
		None				= 43,
		ImportRegistration	= 44,
		ImportExport		= 45,
		Error				= 46,
		DataIntegrity		= 47,
		DBEntity			= 48,
		Configuration		= 49,
		Business			= 50,
	}

	/// <summary>
	/// Event types rise in severity from Trace 0 to Error 3.
	/// </summary>
	public enum LogEventType {
		Trace		= 0,
		Information	= 1,
		Warning		= 2,
		Error		= 3,
	}

	/// <summary>
	/// Levels grow with detail from Silent 0 to Debug 5, so they order by number.
	/// </summary>
	public enum LogTraceLevel {
		Silent		= 0,	// do not write
		Whisper		= 1,	// write basic info
		Basic		= 2,	// write all info
		Expanded	= 3,	// write the parts used in expansion
		Verbose		= 4,	// write all details
		Debug		= 5		// write all debug info
	}
}
