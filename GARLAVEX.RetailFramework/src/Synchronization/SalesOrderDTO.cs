/*
 * Declares through attributes how a sales order and its purchaser, receiver, order lines and ship
 * packages map to and from XML elements under a SalesOrders root. Each entry is tagged Payload,
 * Results or Both: Payload entries carry the order's full content, Results entries the SyncResult
 * and SyncReason values, and Both entries the ids that appear in either kind of document. Most
 * entries pair a property path with an element name, but the CustomerId element has no property
 * and is handled by the GetCustomerId and SetCustomerId methods, which the attribute names as
 * strings, so renaming them breaks that mapping. An order line writes its Id from
 * OrderProduct.GarlavexId but reads it back into ProductGarlavexId, so the two directions touch
 * different properties. The Price element of a line fills FullPrice, and the line's own Price
 * property is only set in OnAfterDeserializeObject.
 */
using System;
using System.Collections;

using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Data Transfer Object for <see cref="SalesOrder"/>: the order with its receiver, purchaser,
	/// items and packages. Central answers an upload with the ids of the order and its packages
	/// (the Results elements), which OrderService.SubmitOrder reads back.
	/// </summary>
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "SalesOrders")]
	[DTOXmlElement(DTOPurpose.Both, "SalesOrders", null, typeof(SalesOrder), "SalesOrder")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Results, null, "SyncResult", "Status")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "OrderDate", "OrderDate")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "OrderTitle", "OrderTitle")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "ReferenceNumber", "ReferenceNumber")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "Status", "OrderStatus")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "PaymentStatus", "PaymentStatus")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "ShipStatus", "ShipStatus")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "SalesChannel", "Channel")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, null, "CustomerId", SerializeMethod = "GetCustomerId", DeserializeMethod = "SetCustomerId")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "CustomerAccountNumber", "CustomerAccountNumber")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "PickupSiteGarlavexId", "PickupSiteId")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "TaxCode", "TaxCode")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "TaxRate", "TaxRate")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "IsTaxable", "Taxable")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "Subtotal", "Price")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "OrderDiscount", "Discount")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "Tax", "Tax")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "ShippingCharge", "Shipping")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "Deposit", "Deposit")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "Total", "Total")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "Comment", "Comment")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "ShippingNotes", "ShippingNotes")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "MarkedPaid", "MarkedPaid")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "ExportOrder", "ExportOrder")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "IsGift", "IsGift")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "Closed", "Closed")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(SalesOrder), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]

	[DTOXmlElement(DTOPurpose.Payload, "SalesOrder", "Purchaser", typeof(PartySummary), "Purchaser")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, null, "AccountNumber", "AccountNumber")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, null, "FirstName", "FirstName")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, null, "LastName", "LastName")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, null, "CompanyName", "Company")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, null, "EMail", "EMail")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, null, "Phone", "Phone")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, "Address", "Address1", "Address1")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, "Address", "Address2", "Address2")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, "Address", "City", "City")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, "Address", "State", "State")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, "Address", "Zip", "Zip")]
	[DTOXmlMap(typeof(PartySummary), DTOPurpose.Payload, "Address", "Country", "Country")]

	[DTOXmlElement(DTOPurpose.Payload, "SalesOrder", "Receiver", typeof(DeliveryReceiver), "Receiver")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, null, "FirstName", "FirstName")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, null, "LastName", "LastName")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, null, "CompanyName", "Company")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, null, "EMail", "EMail")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, null, "Phone", "Phone")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, null, "Instructions", "Instructions")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, "Address", "Address1", "Address1")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, "Address", "Address2", "Address2")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, "Address", "City", "City")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, "Address", "State", "State")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, "Address", "Zip", "Zip")]
	[DTOXmlMap(typeof(DeliveryReceiver), DTOPurpose.Payload, "Address", "Country", "Country")]

	[DTOXmlElement(DTOPurpose.Payload, "SalesOrder", "OrderLines", typeof(ArrayList), "Items")]
	[DTOXmlElement(DTOPurpose.Payload, "Items", "[]", typeof(OrderLine), "Item")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, "OrderProduct", "GarlavexId", "Id", Direction = DTODirection.Serialize)]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "ProductGarlavexId", "Id", Direction = DTODirection.Deserialize)]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "ProductGlobalId", "RemoteId")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "LookupCode", "LookupCodeVal")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "Description", "Name")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "QuantityOrdered", "Quantity")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "FullPrice", "Price")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "DiscountAmount", "Discount")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "Tax", "Tax")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "IsTaxable", "Taxable")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "Weight", "Weight")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "PackageNumber", "PackageNum")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "Comment", "Comment")]

	[DTOXmlElement(DTOPurpose.Both, "SalesOrder", "Packages", typeof(EntityCollection), "Packages")]
	[DTOXmlElement(DTOPurpose.Both, "Packages", "[]", typeof(ShipPackage), "Package")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Results, null, "SyncResult", "Status")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Payload, null, "PackageNumber", "PackageNum")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Payload, null, "Title", "Title")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Payload, null, "SiteGarlavexId", "SiteId")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Payload, null, "ShippingServiceGarlavexId", "ServiceId")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Payload, null, "ShippingCharge", "Shipping")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Payload, null, "ShippingTax", "ShippingTax")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Payload, null, "Discount", "Discount")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Payload, null, "TrackingNumber", "TrackingNum")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Payload, null, "ShippedDate", "Shipped")]
	[DTOXmlMap(typeof(ShipPackage), DTOPurpose.Payload, null, "Delivered", "Delivered")]
	public class SalesOrderDTO : DTO
	{
		// The caller picks the purpose, so one class serves both an upload built from Payload and
		// Both entries and a reply that carries Results and Both entries.
		public SalesOrderDTO(DTOPurpose purpose) : base (purpose) { }

		/// <summary>The order's customer as central knows it: the customer's central id.</summary>
		public object GetCustomerId(object obj, string elementName)
		{
			// The cast assumes the mapped object is a SalesOrder; any other type throws
			// InvalidCastException here.
			Customer customer = ((SalesOrder)obj).Customer;
			// An order without a customer yields null rather than throwing. Otherwise the
			// customer's GarlavexId is returned boxed as an object.
			return customer == null ? null : customer.GarlavexId;
		}

		/// <summary>Links the order to the local customer with that central id, when the store has it.</summary>
		public void SetCustomerId(object obj, DTOXmlMapAttribute mapEntry, string value)
		{
			// The element text arrives as a string, so it has to be parsed before it can be used
			// for a lookup.
			int garlavexId;
			// TryParse fails on null, empty, non-numeric or out-of-range text, and zero or
			// negative ids are also rejected. For example, "42" goes on to the lookup, while "0"
			// or "abc" stop here.
			if (!int.TryParse(value, out garlavexId) || garlavexId <= 0)
			{
				// Returning leaves the order's CustomerId as it was, so bad input is silently
				// ignored rather than clearing the link.
				return;
			}

			// The lookup is by central id through the registry's factory, not by local id, and the
			// parsed int is wrapped in a BusinessId for it.
			Customer customer = BusinessRegistry.Factory.LoadByGarlavexId<Customer>(new BusinessId(garlavexId));
			// When the store has no customer with that central id, nothing is set and no error is
			// raised, so the order keeps any customer it already had.
			if (customer != null)
			{
				((SalesOrder)obj).CustomerId = customer.Id;
			}
		}

		/// <summary>Each line sells at its price less its discount, as <see cref="OrderLineDTO"/> gives it.</summary>
		protected override void OnAfterDeserializeObject(object obj)
		{
			// Every deserialized line is visited, and an order with no lines simply does nothing
			// here.
			foreach (OrderLine line in ((SalesOrder)obj).OrderLines)
			{
				// Price is overwritten whatever it held. For example, FullPrice 20.00 with
				// DiscountAmount 2.50 gives Price 17.50. Because Price has no attribute entry of
				// its own, this line is the only place the mapping sets it.
				line.Price = line.FullPrice - line.DiscountAmount;
			}
		}
	}
}
