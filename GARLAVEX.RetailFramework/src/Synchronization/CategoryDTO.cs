/*
 * Describes, purely through attributes, how Category entities are laid out in synchronization XML,
 * and the class adds nothing beyond the DTO base. A root Categories element holds one Category
 * element per entity, and each DTOXmlMap pairs two names under a purpose.
 */
using GARLAVEX.RetailFramework.BusinessTypes;
using System.Xml.Serialization;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Synchronization
{
    /// <summary>
    /// The Id and RemoteId pairs use Both, so they travel in payloads and results alike. The other
    /// data fields are Payload only, and SyncResult and SyncReason appear only for Results.
    /// </summary>
    [DTOXmlMap(typeof(Category), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(Category), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(Category), DTOPurpose.Payload, null, "ParentGarlavexId", "ParentId")]
    [DTOXmlMap(typeof(Category), DTOPurpose.Payload, null, "Name", "Name")]
    [DTOXmlMap(typeof(Category), DTOPurpose.Payload, null, "Code", "CategoryCode")]
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "Categories")]
    [DTOXmlMap(typeof(Category), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(Category), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
    [DTOXmlMap(typeof(Category), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(Category), DTOPurpose.Results, null, "SyncReason", "Reason")]

    [DTOXmlElement(DTOPurpose.Both, "Categories", null, typeof(Category), "Category")]

    public class CategoryDTO : DTO
    {
        /// <summary>
        /// Create a category DTO with the specified purpose
        /// </summary>
        /// <param name="purpose">Payload, Results, or Both</param>
        public CategoryDTO(DTOPurpose purpose)
            : base(purpose)
        {
        }
    }
}
