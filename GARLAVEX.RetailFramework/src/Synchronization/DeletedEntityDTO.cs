/*
 * Declares a generic "Deletes" root with "Delete" children for deleted entities, carrying Id and
 * RemoteId in both directions. Unlike CustomerDeleteDTO, it also maps Status and Reason, so
 * deletion results can come back per record.
 */
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Synchronization
{
    [DTOXmlMap(typeof(DeletedEntity), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(DeletedEntity), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(DeletedEntity), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(DeletedEntity), DTOPurpose.Results, null, "SyncReason", "Reason")]
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "Deletes")]
    [DTOXmlElement(DTOPurpose.Both, "Deletes", null, typeof(DeletedEntity), "Delete")]
   

    public class DeletedEntityDTO :DTO
    {

        public DeletedEntityDTO( DTOPurpose purpose):base (purpose)
        {
        }
    }
}
