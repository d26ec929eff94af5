namespace GARLAVEX.RetailFramework.Entities
{
	public enum PriceSource {
		Override					= 0,
		Base						= 1,
		LevelA						= 2,
		LevelB						= 3,
		LevelC						= 4,
		MSRP						= 5
	}
}
