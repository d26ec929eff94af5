/*
 * Three RSVP states numbered 0 to 2; None is the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum RSVPState {
		None,
		Attending,
		NotAttending,
	}
}
