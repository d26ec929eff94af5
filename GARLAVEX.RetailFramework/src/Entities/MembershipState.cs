/*
 * Opt-in states 0 to 2; None is zero and the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum MembershipState {
		None,
		OptedIn,
		OptedOut
	}
}
