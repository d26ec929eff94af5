/*
 * Seven kinds with explicit values 0 through 6; Product is zero.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum CustomCodeType {
		Product					= 0,
		Customer				= 1,
		Order					= 2,
		Club					= 3,
		ClubMembership			= 4,
		List					= 5,
		Subscriber				= 6,
	}
}
