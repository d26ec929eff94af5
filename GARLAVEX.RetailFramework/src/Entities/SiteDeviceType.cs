/*
 * Device kinds 1 to 3; default zero matches no named member.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum SiteDeviceType {
		Register			= 1,
		Kiosk				= 2,
		Handheld			= 3
	}
}
