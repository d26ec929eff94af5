/*
 * Club payment kinds 0 to 3; None is zero, the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum ClubPaymentType {
		None					= 0,
		Assigned				= 1,
		Sponsor					= 2,
		Primary					= 3
	}
}
