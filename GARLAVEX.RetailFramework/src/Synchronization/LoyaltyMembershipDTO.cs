/*
 * Maps loyalty program rosters to XML through attributes alone. A LoyaltyRoster root holds a
 * Loyalty element for each program, whose Memberships collection becomes a Roster of Member
 * elements. The program carries just its GarlavexId. Each membership carries its ids, Created and
 * a CustomerId mapped to PartyId, plus sync status and reason in results.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Synchronization;

// Template Generated Code

namespace GARLAVEX.RetailFramework.Synchronization
{
/// <summary>
/// The Member element is the only one here declared with StrongAssociation set to false.
/// </summary>
[DTOXmlElement(DTOPurpose.Both, null, null, null, "LoyaltyRoster")]
[DTOXmlMap(typeof(LoyaltyMembership), DTOPurpose.Results, null, "SyncReason", "Reason")]
[DTOXmlElement(DTOPurpose.Both, "LoyaltyRoster", null, typeof(LoyaltyProgram), "Loyalty")]
[DTOXmlElement(DTOPurpose.Both, "Loyalty", "Memberships", typeof(EntityCollection), "Roster")]
[DTOXmlElement(DTOPurpose.Both, "Roster", "[]", typeof(LoyaltyMembership), "Member", StrongAssociation = false)]
[DTOXmlMap(typeof(LoyaltyProgram), DTOPurpose.Both, null, "GarlavexId", "Id")]
[DTOXmlMap(typeof(LoyaltyMembership), DTOPurpose.Both, null, "GarlavexId", "Id")]
[DTOXmlMap(typeof(LoyaltyMembership), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
[PropertyIdMap(typeof(LoyaltyMembership), DTOPurpose.Payload, "PartyId", "CustomerId", typeof(Customer), true)]
[DTOXmlMap(typeof(LoyaltyMembership), DTOPurpose.Payload, null, "Created", "Created")]
[DTOXmlMap(typeof(LoyaltyMembership), DTOPurpose.Results, null, "SyncResult", "Status")]
public class LoyaltyMembershipDTO : DTO
{
	public LoyaltyMembershipDTO(DTOPurpose purpose) : base(purpose) {}

}
}
