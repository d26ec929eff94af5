/*
 * Represents membership in a subscriber group: the base receives the SubscriberGroup type, Group
 * casts the inherited group (null for other types), and MembershipState wraps the opt-in field.
 */
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
	[DTOAttribute(typeof(GroupMembershipDTO), "GroupRoster", "GroupRosters")]
	public class GroupMembership : Membership
	{
		private MembershipState optinState;

		public GroupMembership()
			: base(typeof(SubscriberGroup))
		{
		}

		public SubscriberGroup Group
		{
			get { return MembershipGroup as SubscriberGroup; }
		}

		public MembershipState MembershipState
		{
			get { return optinState; }
			set { optinState = value; }
		}
	}
}
