/*
 * Thirteen sources, 0 to 12; values 0 to 5 match PriceLevel's Override through MSRP, so casting
 * keeps them.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum PriceSource {
		Override					= 0,
		Base						= 1,
		LevelA						= 2,
		LevelB						= 3,
		LevelC						= 4,
		MSRP						= 5,
		Product						= 6,
		ProductClass				= 7,
		Customer					= 8,
		CustomerItem				= 9,
		ProductVariant				= 10,
		CustomerItemVariant			= 11,
		ServerPricing				= 12
	}
}
