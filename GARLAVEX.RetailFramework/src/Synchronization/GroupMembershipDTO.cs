/*
 * Maps group rosters: a "GroupRoster" root holds "Group" elements, and each has a "Roster" of
 * "Member" elements drawn from the group's Memberships collection of GroupMembership entries.
 * Groups carry only their Id, plus Status and Reason in results. Each member carries its ids, its
 * Created, CentralSync and RemoteSync stamps, and a CustomerId. That CustomerId comes from the
 * member's PartyId through PropertyIdMap against Customer, as in EventRSVPDTO.
 */
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Synchronization
{
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Both, null, "GarlavexId", "Id")]
    // Results
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Results, null, "SyncReason", "Reason")]
    [DTOXmlMap(typeof(GroupMembership), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(GroupMembership), DTOPurpose.Results, null, "SyncReason", "Reason")]

    //PayLoad

    [DTOXmlMap(typeof(GroupMembership), DTOPurpose.Payload, null, "Created", "Created")]
    [DTOXmlMap(typeof(GroupMembership), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
    [DTOXmlMap(typeof(GroupMembership), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
    

    // Common
    [DTOXmlMap(typeof(GroupMembership), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(GroupMembership), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
    [PropertyIdMap(typeof(GroupMembership), DTOPurpose.Payload, "PartyId", "CustomerId", typeof(Customer), true)]
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "GroupRoster")]
    [DTOXmlElement(DTOPurpose.Both, "GroupRoster", null, typeof(SubscriberGroup), "Group")]
    [DTOXmlElement(DTOPurpose.Both, "Group", "Memberships", typeof(EntityCollection), "Roster")]
    [DTOXmlElement(DTOPurpose.Both, "Roster", "[]", typeof(GroupMembership), "Member")]
    public class GroupMembershipDTO : DTO
    {
        public GroupMembershipDTO(DTOPurpose purpose)
            : base(purpose)
        { }
    }
}
