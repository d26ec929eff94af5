/*
 * Price levels 0 to 6; Override is zero and All is six.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum PriceLevel {
		Override					= 0,
		Base						= 1,
		Level1						= 2,
		Level2						= 3,
		Level3						= 4,
		MSRP						= 5,
		All							= 6,
	}
}
