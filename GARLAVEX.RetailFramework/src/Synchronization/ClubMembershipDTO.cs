/*
 * Declares through attributes how club membership rosters are shaped in synchronization XML, with
 * no logic of its own. A ClubRoster root holds Club elements, each Club holds a Roster built from
 * its Memberships collection, and the Roster holds Member elements for ClubMembership entities.
 * DTOXmlMap pairs plain values, while PropertyIdMap pairs id fields with the entity type they
 * refer to: Customer, Site or PaymentMethod.
 */
using GARLAVEX.RetailFramework.BusinessTypes;
using System.Xml.Serialization;
using GARLAVEX.RetailFramework.DB;

using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Synchronization
{
    #region ClubMember

    // A Club carries only its id pair and the result fields, and all membership data hangs off the
    // Member entries, which are marked with "[]" and StrongAssociation = false. Only the PartyId
    // mapping passes an extra true argument. Only StartDate, ExpirationDate and ReactivationDate
    // set TimeSync = false, so Created, Updated and CentralSync keep the attribute's default.
    [DTOXmlMap(typeof(Club), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(Club), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(Club), DTOPurpose.Results, null, "SyncReason", "Reason")]

    [DTOXmlElement(DTOPurpose.Both, "ClubRoster", null, typeof(Club), "Club")]
    [DTOXmlElement(DTOPurpose.Both, "Club", "Memberships", typeof(EntityCollection), "Roster")]
    [DTOXmlElement(DTOPurpose.Both, "Roster", "[]", typeof(ClubMembership), "Member", StrongAssociation = false)]

    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
    [PropertyIdMap(typeof(ClubMembership), DTOPurpose.Payload, "PartyId", "CustomerId", typeof(Customer), true)]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "Updated", "RemoteSync")]

    [PropertyIdMap(typeof(ClubMembership), DTOPurpose.Payload, "PickupSiteId", "PickupSiteId", typeof(Site))]
    
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "Comment", "Comment")]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "Created", "Created")]
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "ClubRoster")]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "Status", "Status")]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "ReferenceNumber", "ReferenceNum")]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "StartDate", "StartDate", TimeSync = false)]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "ExpirationDate", "ExpireDate", TimeSync = false)]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "ReactivationDate", "ActiveDate", TimeSync = false)]

    [PropertyIdMap(typeof(ClubMembership), DTOPurpose.Payload, "PaymentMethodId", "MethodId", typeof(PaymentMethod))]

    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "CustomCode1", "CustomCode1")]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "CustomCode2", "CustomCode2")]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "CustomCode3", "CustomCode3")]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "CustomCode4", "CustomCode4")]
    
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "PaymentType", "Payment")]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Results, null, "SyncReason", "Reason")]

    [PropertyIdMap(typeof(ClubMembership), DTOPurpose.Payload, "ReferralCustomerId", "ReferralId", typeof(Customer))]
    [PropertyIdMap(typeof(ClubMembership), DTOPurpose.Payload, "GiftCustomerId", "SponsorId", typeof(Customer))]
    [DTOXmlMap(typeof(ClubMembership), DTOPurpose.Payload, null, "ShipToLocationId", "ShippingId")]

    public class ClubMembershipDTO : DTO
    {
        // The purpose decides which of the mappings above apply (Payload, Results or Both), and it
        // is handed unchanged to the DTO base.
        public ClubMembershipDTO(DTOPurpose purpose) : base(purpose)
        {
        }
    }

    #endregion
}
