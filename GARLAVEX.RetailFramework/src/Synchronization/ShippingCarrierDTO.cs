/*
 * Describes a two-level XML tree for shipping data. A ShippingCarriers root holds one Carrier
 * element per ShippingCarrier. Under each carrier, a ShippingServices element built from the
 * carrier's Services collection holds one Service element per ShippingService. Carriers and
 * services both carry Id and RemoteId for both purposes, their content fields for payloads, and
 * Status and Reason for results. The class only passes its purpose to the DTO base.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Synchronization
{
	// Carriers and services each map SyncResult to Status and SyncReason to Reason, so per-service
	// results sit beside per-carrier ones.
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingService), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "ShippingCarriers")]
	[DTOXmlElement(DTOPurpose.Both, "ShippingCarriers", null, typeof(GARLAVEX.RetailFramework.Entities.ShippingCarrier), "Carrier")]
	[DTOXmlElement(DTOPurpose.Both, "Carrier", "Services", typeof(EntityCollection), "ShippingServices")]
	[DTOXmlElement(DTOPurpose.Both, "ShippingServices", "[]", typeof(GARLAVEX.RetailFramework.Entities.ShippingService), "Service")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingCarrier), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingCarrier), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingCarrier), DTOPurpose.Payload, null, "Name", "Name")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingCarrier), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingCarrier), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingCarrier), DTOPurpose.Results, null, "SyncResult", "Status")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingCarrier), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingService), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingService), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingService), DTOPurpose.Payload, null, "Name", "Name")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingService), DTOPurpose.Payload, null, "ChargeByWeight", "ChargeByWeight")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingService), DTOPurpose.Payload, null, "Interpolate", "Interpolate")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingService), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingService), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingService), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ShippingService), DTOPurpose.Results, null, "SyncResult", "Status")]
	public class ShippingCarrierDTO : DTO
	{
		#region Constructors
		public ShippingCarrierDTO( DTOPurpose purpose ) : base( purpose ) { }
		#endregion

	}
}
