/*
 * Records deletions of club, group and event memberships: the abstract base overrides MarkDeleted,
 * and the three subclasses only bind it to their entity type. Before the entity leaves the core
 * tables, MarkDeleted reloads it by Id and saves a DeletedEntity carrying its group and member
 * identifiers.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;


namespace GARLAVEX.AppConnectors.RMS
{
    public abstract  class MembershipMapper : DBEntityMapper
    {
        public MembershipMapper(Type membershipType)
            : base( membershipType)
        { 
        }

        #region DBEntityMapper overrides
        public override void MarkDeleted(Entity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            // An entity with a null Id has nothing stored to reload, so no deletion is recorded.
            if (BusinessId.IsNull(entity.Id))
            {
                return;
            }

            // Load using entity Id since MarkDelete is performed before the entity is actually deleted from core tables
            Membership memberShip = (Membership)BusinessRegistry.Factory.CreateEntity(entity.GetType());
            // If the load fails or the membership has no member, no deleted record is written,
            // because the member identifiers copied below would be unavailable.
            if (memberShip.Load(entity.Id) && memberShip.Member != null)
            {
                DeletedEntity deletedEntity = DeletedEntity.CreateFromEntity(memberShip);
                deletedEntity.GroupId = memberShip.GroupId;
                deletedEntity.MemberGlobalId = memberShip.Member.GlobalId;
                deletedEntity.MemberGarlavexId = memberShip.Member.GarlavexId;
                deletedEntity.EntityMapper.Save(deletedEntity);
            }
        }
        #endregion
    }

    public class ClubMembershipMapper : MembershipMapper
    {
        public ClubMembershipMapper()
            :base (typeof(GARLAVEX.RetailFramework.Entities.ClubMembership))
        {  
        }
    }

    public class GroupMembershipMapper : MembershipMapper
    {
        public GroupMembershipMapper()
            : base(typeof(GARLAVEX.RetailFramework.Entities.GroupMembership))
        {
        }
    }

    /// <summary>
    /// Binds the shared deletion tracking to the EventRSVP entity type.
    /// </summary>
    public class EventMembershipMapper : MembershipMapper
    {
        public EventMembershipMapper()
            : base(typeof(GARLAVEX.RetailFramework.Entities.EventRSVP))
        {
        }
    }
}
