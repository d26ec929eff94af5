/*
 * Links a party to a group through ids, loading each related object lazily and caching it.
 * Changing an id to a different value drops the cached object. Assigning an object sets the id
 * from it, or to a new default BusinessId when null. The group's concrete type is given to the
 * constructor because MembershipGroup builds the group through the business factory.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Data;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    [DependsOnEntity( typeof( Group ), "MembershipGroup" )]
    [DependsOnEntity( typeof( Party  ), "Member" )]
    public class Membership : Entity
    {
        private Type groupEntityType;
        private BusinessId partyId;
        private BusinessId groupId;
        private Party member;
        private Group group;

        public Membership( Type groupEntityType )
        {
            this.groupEntityType = groupEntityType;
        }

        public BusinessId PartyId
        {
            get { return partyId; }
            set 
            { 
                if( partyId != value )
                {
                    member = null;
                }
                partyId = value; 
            }
        }

        public Party Member
        {
            get 
            {
                if( member == null 
                    && ! BusinessType.IsNull( partyId )
                    )
                {
                    // Loading goes through EntityContext<Customer>, so a lazily loaded member is a
                    // Customer.
                    member = EntityContext<Customer>.Load( partyId ); 
                }
                return member;
            }
            set 
            { 
                member = value; 
                // Assigning null resets the id to a new default BusinessId.
                partyId = member != null ? member.Id : new BusinessId();
            }
        }

        public BusinessId GroupId
        {
            get { return groupId; }
            set 
            { 
                if( groupId != value )
                {
                    group = null;
                }
                groupId = value; 
            }
        }

        public Group MembershipGroup
        {
            get
            {
                if( group == null
                    && ! BusinessType.IsNull( groupId )
                    )
                {
                    // Uses the type passed to the constructor. If Load fails the cache stays null,
                    // so each later access tries the load again.
                    group = (Group) BusinessRegistry.Factory.CreateEntity( groupEntityType );
                    if( ! group.Load( groupId ) )
                    {
                        group = null;
                    }
                }
                return group; 
            }
            set 
            {
                group = value;
                groupId = group != null ? group.Id : new BusinessId();
            }
        }
    }
}
