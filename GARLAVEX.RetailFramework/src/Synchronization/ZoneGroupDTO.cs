/*
 * Maps ZoneGroup entities into a ShippingZoneGroups root with one ZoneGroup element each. Under
 * each group, a Zones element built from its Zones collection holds one Zone element per Zone
 * entity. The nested zones are declared for payloads only, so results carry just each group's Id,
 * RemoteId, Status and Reason. Construction just passes the purpose to the DTO base.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Synchronization
{
	[DTOXmlElement(DTOPurpose.Both, "ShippingZoneGroups", null, typeof(GARLAVEX.RetailFramework.Entities.ZoneGroup), "ZoneGroup")]
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "ShippingZoneGroups")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Zone), DTOPurpose.Payload, null, "Zip2", "Zip2")]
	[DTOXmlElement(DTOPurpose.Payload, "ZoneGroup", "Zones", typeof(EntityCollection), "Zones")]
	[DTOXmlElement(DTOPurpose.Payload, "Zones", "[]", typeof(GARLAVEX.RetailFramework.Entities.Zone), "Zone")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ZoneGroup), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ZoneGroup), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ZoneGroup), DTOPurpose.Payload, null, "Name", "Name")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ZoneGroup), DTOPurpose.Payload, null, "OutOfZoneMessage", "OutOfZoneMessage")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ZoneGroup), DTOPurpose.Payload, null, "ZoneType", "ZoneType")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ZoneGroup), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ZoneGroup), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ZoneGroup), DTOPurpose.Results, null, "SyncResult", "Status")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ZoneGroup), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Zone), DTOPurpose.Payload, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Zone), DTOPurpose.Payload, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Zone), DTOPurpose.Payload, null, "Name", "Name")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Zone), DTOPurpose.Payload, null, "State", "State")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Zone), DTOPurpose.Payload, null, "Zip1", "Zip1")]
	public class ZoneGroupDTO : DTO
	{
		#region Constructors
		public ZoneGroupDTO( DTOPurpose purpose ) : base( purpose ) { }
		#endregion

	}
}
