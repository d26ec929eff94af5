/*
 * Represents one response to an event as a membership tied to the Event type, with EventId
 * aliasing the inherited GroupId and plain fields for RSVP state and comment.
 */
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
	[DTOAttribute(typeof(EventRSVPDTO), "EventRoster", "EventRosters")]
	public class EventRSVP : Membership
	{
		private RSVPState rsvpState;
		private string comment;

		public EventRSVP()
			: base(typeof(Event))
		{
		}

		public BusinessId EventId
		{
			get
			{
				return GroupId;
			}
			set
			{
				GroupId = value;
			}
		}

		public Event Event
		{
			// Null when the group is missing or is not an Event.
			get { return MembershipGroup as Event; }
		}

		public RSVPState RsvpState
		{
			get { return rsvpState; }
			set { rsvpState = value; }
		}

		public string Comment
		{
			get { return comment; }
			set { comment = value; }
		}
	}
}
