/*
 * Holds a fixed table that pairs each entity's compact type name with a plural, spaced label, and
 * exposes it through a single static property.
 */
namespace GARLAVEX.StoreConnector.Admin
{
	internal class EntityDef
	{
		/// <summary>
		/// Each row is {name, label}: column 0 is the compact name and column 1 is the plural text.
		/// For example, [3,0] is "SiteDevice" and [3,1] is "Devices". The labels cannot be derived
		/// from the names (Location becomes "Shipping Locations"), so every pair is written out.
		/// Walking rows 0 to GetLength(0)-1 yields the entities in this order.
		/// </summary>
		private static readonly string[,] _entityList =
			{
				{"Customer", "Customers"}, 
				{"PaymentMethod", "Payment Methods"},
				{"Site", "Sites"},
				{"SiteDevice", "Devices"},
				{"Location", "Shipping Locations"},
				{"Product", "Products"},
				{"ProductClass", "Product Classes"},
				{"ProductVariant", "Product Variants"},
				{"Category", "Product Categories"},
				{"Supplier", "Suppliers"},
				{"ProductSupplier", "Product Suppliers"},
				{"ProductAlias", "Product Aliases"},
				{"Event", "Events"},
				{"EventRSVP", "Event RSVPs"},
				{"SubscriberGroup", "Groups"},
				{"GroupMembership", "Group Memberships"},
				{"Club", "Clubs"},
				{"ClubMembership", "Club Memberships"},
				{"Tax", "Taxes"},
				{"TaxGroup", "Tax Groups"},
				{"ShippingCarrier", "Shipping Carriers"},
				{"ShippingService", "Shipping Services"},
				{"ShippingRateSchedule", "Shipping Rate Schedules"},
				{"Zone", "Shipping Zones"},
				{"ZoneGroup", "Shipping Zone Groups"},
				{"SalesOrder", "Sales Orders"},
				{"OrderLine", "Sales Order Lines"},
				{"PhysicalInventory", "Physical Inventories"},
				{"PhysicalInventoryEntry", "Physical Inventory Lines"},
				{"PurchaseOrder", "Purchase Orders"},
				{"PurchaseOrderLine", "Purchase Order Lines"},
				{"Tender", "Tenders"},
				{"LoyaltyProgram", "Loyalty Programs"},
				{"LoyaltyMembership", "Loyalty Memberships"},
				{"DiscountRule", "Discount Rules"},
				{"Coupon", "Coupons"},
				{"LoyaltyDiscountAssoc", "Loyalty Discount Associations"},
				{"ProductDiscountAssoc", "Product Discount Associations"},
				{"CategoryDiscountAssoc", "Category Discount Associations"},
				{"CustomerRuleAssoc", "Customer Rule Associations"},
				{"ReasonCode", "Reason Codes"},
				{"TransactionBatch", "Transaction Batches"},
				{"SalesTransaction", "Sales Transactions"},
				{"SalesTransactionLine", "Sales Transaction Lines"},
				{"TaxLine", "Tax Lines"},
				{"TaxTotals", "Tax Totals"},
				{"TenderTotals", "Tender Totals"},
				{"TenderEntry", "Tender Lines"},
				{"Shipment", "Shipments"}
			};

		/// <summary>
		/// Returns the field's array instance itself. readonly fixes only the reference, so an
		/// element written through this property is seen by every later reader.
		/// </summary>
		public static string[,] EntityList
		{
			get { return _entityList; }
		}
	}
}
