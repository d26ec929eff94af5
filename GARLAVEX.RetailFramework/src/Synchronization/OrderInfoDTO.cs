/*
 * Declares, purely through attributes, how an OrderInfo and its lists map to XML. The OrderInfo
 * element holds five list elements: DiscountOverrides, OrderDiscounts (read from the Discounts
 * property), Problems, Coupons, and Loyalty (read from Balances). Each list element's "[]" child
 * entry names its item element and item type. The map entries then pair each item type's
 * properties with child elements, renaming some, such as OrderDiscount.GarlavexId to DiscountId,
 * DiscountType to Type, OrderCoupon.Code to CouponCode and DiscountOverride.PackageNumber to
 * PackageNum.
 */
using System;
using System.Collections;

using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Data Transfer Object for <see cref="SalesOrder"/>
	/// </summary>
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, null, "Info")]
	[DTOXmlMap(typeof(DiscountOverride), DTOPurpose.Payload, null, "Quantity", "Quantity")]
	[DTOXmlElement(DTOPurpose.Both, null, null, typeof(OrderInfo), "OrderInfo")]
	[DTOXmlElement(DTOPurpose.Payload, "OrderInfo", "DiscountOverrides", typeof(ArrayList), "DiscountOverrides")]
	[DTOXmlElement(DTOPurpose.Payload, "DiscountOverrides", "[]", typeof(DiscountOverride), "DiscountOverride")]
	[DTOXmlElement(DTOPurpose.Payload, "OrderInfo", "Discounts", typeof(ArrayList), "OrderDiscounts")]
	[DTOXmlElement(DTOPurpose.Payload, "OrderDiscounts", "[]", typeof(OrderDiscount), "OrderDiscount")]
	[DTOXmlElement(DTOPurpose.Payload, "OrderInfo", "Problems", typeof(ArrayList), "Problems")]
	[DTOXmlElement(DTOPurpose.Payload, "OrderInfo", "Coupons", typeof(ArrayList), "Coupons")]
	[DTOXmlElement(DTOPurpose.Payload, "Problems", "[]", typeof(OrderProblem), "Problem")]
	[DTOXmlElement(DTOPurpose.Payload, "Coupons", "[]", typeof(OrderCoupon), "Coupon")]
	[DTOXmlElement(DTOPurpose.Payload, "OrderInfo", "Balances", typeof(System.Collections.ArrayList), "Loyalty")]
	[DTOXmlElement(DTOPurpose.Payload, "Loyalty", "[]", typeof(OrderBalance), "Balance")]
	[DTOXmlMap(typeof(OrderDiscount), DTOPurpose.Payload, null, "GarlavexId", "DiscountId")]
	[DTOXmlMap(typeof(OrderDiscount), DTOPurpose.Payload, null, "Discount", "Discount")]
	[DTOXmlMap(typeof(OrderDiscount), DTOPurpose.Payload, "Reason", "GarlavexId", "ReasonId", Direction = DTODirection.Serialize)]
	[DTOXmlMap(typeof(OrderDiscount), DTOPurpose.Payload, null, null, "ReasonId", Direction = DTODirection.Deserialize)]
	[DTOXmlMap(typeof(OrderDiscount), DTOPurpose.Payload, null, "ReasonCode", "ReasonCode")]
	[DTOXmlMap(typeof(OrderDiscount), DTOPurpose.Payload, null, "CouponId", "CouponId")]
	[DTOXmlMap(typeof(OrderDiscount), DTOPurpose.Payload, null, "Override", "Override")]
	[DTOXmlMap(typeof(OrderDiscount), DTOPurpose.Payload, null, "DiscountType", "Type")]
	[DTOXmlMap(typeof(DiscountOverride), DTOPurpose.Payload, null, "ItemId", "ItemId")]
	[DTOXmlMap(typeof(DiscountOverride), DTOPurpose.Payload, null, "DiscountId", "DiscountId")]
	[DTOXmlMap(typeof(DiscountOverride), DTOPurpose.Payload, null, "PackageNumber", "PackageNum")]
	[DTOXmlMap(typeof(DiscountOverride), DTOPurpose.Payload, null, "Override", "Override")]
	[DTOXmlMap(typeof(OrderProblem), DTOPurpose.Payload, null, "ProblemType", "Type")]
	[DTOXmlMap(typeof(OrderProblem), DTOPurpose.Payload, null, "Title", "Title")]
	[DTOXmlMap(typeof(OrderProblem), DTOPurpose.Payload, null, "Description", "Description")]
	[DTOXmlMap(typeof(OrderCoupon), DTOPurpose.Payload, null, "GarlavexId", "CouponId")]
	[DTOXmlMap(typeof(OrderCoupon), DTOPurpose.Payload, null, "Name", "Name")]
	[DTOXmlMap(typeof(OrderCoupon), DTOPurpose.Payload, null, "Code", "CouponCode")]
	[DTOXmlMap(typeof(OrderCoupon), DTOPurpose.Payload, null, "Active", "Active")]
	[DTOXmlMap(typeof(OrderCoupon), DTOPurpose.Payload, null, "Note", "Note")]
	[DTOXmlMap(typeof(OrderBalance), DTOPurpose.Payload, null, "ItemId", "ItemId")]
	[DTOXmlMap(typeof(OrderBalance), DTOPurpose.Payload, null, "Value", "Value")]
	[DTOXmlMap(typeof(OrderBalance), DTOPurpose.Payload, null, "Action", "Action")]
	[DTOXmlMap(typeof(OrderBalance), DTOPurpose.Payload, null, "Status", "Status")]
	public class OrderInfoDTO : DTO
	{
		// Only hands the purpose to the DTO base; the entries tagged Payload apply to the lists,
		// and the OrderInfo element is tagged Both. ReasonId is split by direction: when
		// serializing it comes from the Reason property's GarlavexId, and the deserialize entry
		// names no property.
		public OrderInfoDTO(DTOPurpose purpose) : base (purpose) { }
	}
}
