/*
 * Membership states 0 to 2; Active is zero and so the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum ClubMembershipStatus {
		Active					= 0,
		Inactive				= 1,
		Closed					= 2
	}
}
