/*
 * Club, group and event RSVP membership mappers share one deletion rule. MarkDeleted reloads the
 * stored membership and saves a DeletedEntity carrying its group and member ids for later sync.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.AppConnectors.HQ
{
    public abstract class MembershipMapper : DBEntityMapper
    {
        public MembershipMapper(Type membershipType) : base(membershipType)
        {
        }

        /// <summary>
        /// Mark an entity as deleted and add to deleted entity list for later sync
        /// </summary>
        /// <param name="entity">Entity to delete</param>
        public override void MarkDeleted(Entity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            // An entity without an Id has no stored row to reload, so nothing is recorded.
            if (BusinessType.IsNull(entity.Id))
                return;

            // The membership is reloaded from its Id to read the stored GroupId and Member. The
            // cast requires every mapped type, EventRSVP included, to be a Membership.
            Membership membership = (Membership)BusinessRegistry.Factory.CreateEntity(entity.GetType());
            // If the reload fails or the membership has no Member, no DeletedEntity is written.
            if (membership.Load(entity.Id) && membership.Member != null)
            {
                DeletedEntity deleted = DeletedEntity.CreateFromEntity(membership);
                deleted.GroupId = membership.GroupId;
                deleted.MemberGlobalId = membership.Member.GlobalId;
                deleted.MemberGarlavexId = membership.Member.GarlavexId;
                deleted.EntityMapper.Save(deleted);
            }
        }
    }

    public class ClubMembershipMapper: MembershipMapper
    {
        public ClubMembershipMapper() : base(typeof(ClubMembership))
        {
        }
    }

    public class GroupMembershipMapper : MembershipMapper
    {
        public GroupMembershipMapper() : base(typeof(GroupMembership))
        {
        }
    }

    public class EventMembershipMapper : MembershipMapper
    {
        public EventMembershipMapper() : base(typeof(EventRSVP))
        {
        }
    }
}
