namespace GARLAVEX.RetailFramework.Entities
{
	///<remarks>
	/// attributes of source of the rule
	///</remarks>
	[System.Flags]
	public enum RuleChannels 
	{ 	None		= 0x0000,
		WebStore	= 0x0001,
		Kiosk		= 0x0002,
		Club		= 0x0004,
		Phone		= 0x0008,
		POS			= 0x0010,
		Event		= 0x0020,
		Other		= 0x0040
	}
}
