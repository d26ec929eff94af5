/*
 * Describes how Coupon entities map to XML for synchronization. A Coupons root holds one Coupon
 * element per entity. The identity elements are declared for both purposes, the content fields for
 * payloads, and Status and Reason for results. The discount reference is the one field declared
 * with PropertyIdMap rather than DTOXmlMap, so its id is converted through the DiscountRule id
 * mapping. Construction only hands the purpose to the DTO base.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Synchronization
{
	// SyncResult and SyncReason are mapped only for Results. The payload Status element (from the
	// Status property) and the results Status element (from SyncResult) share an element name and
	// are told apart only by purpose.
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "Coupons")]
	[DTOXmlElement(DTOPurpose.Both, "Coupons", null, typeof(GARLAVEX.RetailFramework.Entities.Coupon), "Coupon")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[PropertyIdMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, "RuleId", "DiscountId", typeof(GARLAVEX.RetailFramework.Entities.DiscountRule))]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "Status", "Status")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "Name", "Title")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "Code", "CouponCode")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "Description", "Description")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "Limit", "AwardLimit")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "CustomerLimit", "OrderLimit")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "TimeFrame", "TimeFrameType")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "StartDate", "TimeFrameStart")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "EndDate", "TimeFrameEnd")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Payload, null, "Created", "Created")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Coupon), DTOPurpose.Results, null, "SyncResult", "Status")]
	public class CouponDTO : DTO
	{
		#region Constructors
		public CouponDTO( DTOPurpose purpose ) : base( purpose ) { }
		#endregion

	}
}
