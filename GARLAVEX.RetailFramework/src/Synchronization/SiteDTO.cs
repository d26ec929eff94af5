/*
 * Maps Site entities to a Sites root holding one Site element each, for synchronization payloads
 * and results. Address parts are read through the site's Address object, and the brand is sent by
 * its GarlavexId as BrandId. The class only passes its purpose to the DTO base.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Synchronization
{
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Payload, "Address", "State", "State")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Payload, null, "BrandGarlavexId", "BrandId")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlElement(DTOPurpose.Both, "Sites", null, typeof(GARLAVEX.RetailFramework.Entities.Site), "Site")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Payload, null, "Name", "Name")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Payload, "Address", "Address1", "Address")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Payload, "Address", "City", "City")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Payload, "Address", "Zip", "Zip")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Payload, "Address", "Country", "Country")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Payload, null, "Created", "Created")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "Sites")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Site), DTOPurpose.Results, null, "SyncResult", "Status")]
	public class SiteDTO : DTO
	{
		#region Constructors
		public SiteDTO( DTOPurpose purpose ) : base( purpose ) { }
		#endregion

	}
}
