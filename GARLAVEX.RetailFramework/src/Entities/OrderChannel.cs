/*
 * Order channels numbered 1 to 6; zero matches no member.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum OrderChannel {
		WebStore				= 1,
		RetailStore				= 2,
		Phone					= 3,
		Kiosk					= 4,
		Club					= 5,
		Other					= 6
	}
}
