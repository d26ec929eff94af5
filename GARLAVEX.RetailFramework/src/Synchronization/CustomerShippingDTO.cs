/*
 * Maps a customer's shipping Location records to a "ShippingLocations" root with "Location"
 * children, with results limited to Id, RemoteId, Status and Reason. The owning customer travels
 * as the CustomerId element but is held on the location as PartyId, a link id. SetPartyId converts
 * one way on read, and GetPartyId converts back on write, both through the Customer query.
 */
using System;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Synchronization
{
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "Address1", "Address1")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "Address2", "Address2")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "City", "City")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "State", "State")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "Zip", "Zip")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "Country", "Country")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "CompanyName", "Company")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "IsPrimary", "IsPrimary")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "Phone", "Phone")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "Fax", "Fax")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "EMail", "EMail")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "Name", "Name")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "SystemId", "HQId")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "PartyId", "CustomerId",
        DeserializeMethod = "SetPartyId", SerializeMethod = "GetPartyId")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "Created", "Created")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Results, null, "SyncReason", "Reason")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(Location), DTOPurpose.Both, null, "GlobalId", "RemoteId")]

    [DTOXmlElement(DTOPurpose.Both, "ShippingLocations", null, typeof(Location), "Location")]
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "ShippingLocations")]
    public class CustomerShippingDTO: DTO
    {
        public CustomerShippingDTO(DTOPurpose purpose) :
            base(purpose)
        { }

        // Reads CustomerId as an integer Garlavex id and asks the Customer query for the matching
        // link id. For example, value "42" with no match marks the location as failed with reason
        // "Customer (42) Not Found" and leaves PartyId unset. Text that is not a whole number
        // makes Convert.ToInt32 throw.
        public void SetPartyId(object obj, DTOXmlMapAttribute mapEntry, string value)
        {
            // A new Customer entity is created only to reach its Query.
            Customer cust = Entities.BusinessRegistry.Factory.CreateEntity<Customer>();
            Location loc = (Location)obj;
            BusinessTypes.BusinessId linkId = cust.Query.CustomerLinkIdForGarlavexId(new BusinessTypes.BusinessId (Convert.ToInt32(value)));
            if (linkId == null)
            {
                loc.SetSyncResult(DataSyncResult.Failure, String.Format("Customer ({0}) Not Found", value));
                    return;
            }
            loc.SetPropertyValue(mapEntry.PropertyName, linkId);
        }

        // Reverse of SetPartyId: turns the location's PartyId link id back into the customer's
        // Garlavex id for the CustomerId element.
        public object GetPartyId(object obj, String elementName)
        {
            Customer cust = Entities.BusinessRegistry.Factory.CreateEntity<Customer>();
            Location loc = (Location)obj;
            BusinessTypes.BusinessId garlavexId = cust.Query.CustomerGarlavexIdForLinkId(loc.PartyId);
           
            // When the customer cannot be found, serialization stops with an exception instead of
            // writing an empty CustomerId.
            if (garlavexId == null)
            {
                throw new VSFApplicationException(string.Format("Unable to find customer (Location PartyId = {0})", loc.PartyId));
            }
            return garlavexId;
        }
    }
    }
