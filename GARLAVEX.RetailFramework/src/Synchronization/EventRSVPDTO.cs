/*
 * Maps event rosters: an "EventRoster" root holds "Event" elements, and each has a "Roster" of
 * "Member" elements built from the event's RSVPs collection of EventRSVP entries. Events carry
 * only their Id plus results, so only the roster members' ids and stamps go out as payload. Each
 * member's PartyId travels as CustomerId through PropertyIdMap against Customer, the same pairing
 * that CustomerShippingDTO translates by hand.
 */
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Synchronization
{
    [DTOXmlMap(typeof(Event), DTOPurpose.Both, null, "GarlavexId", "Id")]

    // Results
    [DTOXmlMap(typeof(Event), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(Event), DTOPurpose.Results, null, "SyncReason", "Reason")]
    [DTOXmlMap(typeof(EventRSVP), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(EventRSVP), DTOPurpose.Results, null, "SyncReason", "Reason")]

    // Payload
    [DTOXmlMap(typeof(EventRSVP), DTOPurpose.Payload, null, "Created", "Created")]
    [DTOXmlMap(typeof(EventRSVP), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(EventRSVP), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
    
   
       // Common
    [DTOXmlMap(typeof(EventRSVP), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(EventRSVP), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
    [PropertyIdMap(typeof(EventRSVP), DTOPurpose.Payload, "PartyId", "CustomerId", typeof(Customer),true)]

    [DTOXmlElement(DTOPurpose.Both, null, null, null, "EventRoster")]
    [DTOXmlElement(DTOPurpose.Both, "EventRoster", null, typeof(Event), "Event")]
    [DTOXmlElement(DTOPurpose.Both, "Event", "RSVPs", typeof(EntityCollection), "Roster")]
    [DTOXmlElement(DTOPurpose.Both, "Roster","[]", typeof(EventRSVP), "Member")]
    public class EventRSVPDTO : DTO
    {
        public EventRSVPDTO( DTOPurpose purpose):base (purpose)
        {
        }
    }
}
