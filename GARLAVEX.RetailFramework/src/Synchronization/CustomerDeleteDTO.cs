/*
 * Declares the XML shape for sending customer deletions: a "Customers" root whose "Customer"
 * children carry only a deleted entity's Id and RemoteId. Every mapping is Payload only, so no
 * Status or Reason results are mapped here.
 */
using GARLAVEX.RetailFramework.Entities;
namespace GARLAVEX.RetailFramework.Synchronization
{
    [DTOXmlMap(typeof(DeletedEntity), DTOPurpose.Payload, null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(DeletedEntity), DTOPurpose.Payload, null, "GarlavexId", "Id")]
    [DTOXmlElement(DTOPurpose.Payload, null, null, null, "Customers")]
    [DTOXmlElement(DTOPurpose.Payload, "Customers", null, typeof(DeletedEntity), "Customer")]
    public class CustomerDeleteDTO:DTO
    {
        public CustomerDeleteDTO(DTOPurpose purpose):base (purpose)
        {
        }
     }
}
