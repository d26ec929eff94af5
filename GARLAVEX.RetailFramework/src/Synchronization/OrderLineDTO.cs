/*
 * Maps each OrderLine to an Item element under Items. Several elements are routed through the
 * helper methods named in the SerializeMethod and DeserializeMethod entries rather than read or
 * written directly. When writing, Price, PriceLevel, Discount and TaxExempt come from GetPrice,
 * GetPriceLevel, GetDiscountProperty and GetTaxProperty. When reading, Name is cut by
 * SetItemDescription and TaxExempt is inverted by SetTaxProperty. After a line is read,
 * OnAfterDeserializeObject resolves its local ProductId and rebuilds Price from FullPrice (the
 * Price element) minus DiscountAmount (the Discount element).
 */
using System;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Data Transfer Object for <see cref="OrderLine"/>
	/// </summary>
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "Items")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "OrderDiscountAmount", "OrderDiscount")]
	[DTOXmlElement(DTOPurpose.Payload, "Items", "[]", typeof(OrderLine), "Item")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, "OrderProduct", "GarlavexId", "Id", Direction = DTODirection.Serialize)]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "ProductGarlavexId", "Id", Direction = DTODirection.Deserialize)]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "LookupCode", "LookupCodeVal")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "ProductGlobalId", "RemoteId")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "Description", "Name", DeserializeMethod="SetItemDescription")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, null, "WebAlias")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "Weight", "Weight")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, null, "RootItemId")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, null, "ProductFlags")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, null, "Type")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, null, "PackageNum")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "QuantityOrdered", "Quantity")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "PriceLevel", "PriceLevel", SerializeMethod="GetPriceLevel")]

	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "FullPrice", "Price",
		SerializeMethod="GetPrice")]

	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "LookupCode", "LookupCodeVal")]

	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "DiscountRuleId", "DiscountId")]

	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "CouponGarlavexId", "CouponId")]

	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "DiscountAmount", "Discount", SerializeMethod="GetDiscountProperty")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, "DiscountReason", "GarlavexId", "ReasonId", Direction = DTODirection.Serialize)]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, null, "ReasonId", Direction = DTODirection.Deserialize)]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "DiscountReasonCode", "ReasonCode")]

	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "Tax", "Tax")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, null, "TaxExempt", SerializeMethod="GetTaxProperty", DeserializeMethod="SetTaxProperty")]

	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, "OverrideAmount", "Override")]
	[DTOXmlMap(typeof(OrderLine), DTOPurpose.Payload, null, null, "Variant")]
	public class OrderLineDTO : DTO
	{
		public OrderLineDTO(DTOPurpose purpose) : base (purpose) {}

		// The element is TaxExempt, so the flag is written inverted: a taxable line writes false.
		public object GetTaxProperty(object obj, string elementName)
		{
			return !((OrderLine)obj).IsTaxable;
		}

		// Mirrors GetTaxProperty: the text "true" sets IsTaxable to false. Boolean.Parse throws on
		// text other than true or false, ignoring case and surrounding whitespace.
		public void SetTaxProperty(object obj, DTOXmlMapAttribute mapEntry, string value)
		{
			OrderLine line = obj as OrderLine;
			line.IsTaxable = !Boolean.Parse(value);
		}

		// The Price element holds the discounted Price when the discount came from the POS, and
		// FullPrice otherwise. For example, with FullPrice 20 and Price 15, a POS line writes 15
		// and any other line writes 20. It returns null when obj is not an OrderLine.
		public object GetPrice (object obj, string elementName)
		{
			OrderLine line = obj as OrderLine;
			if (line == null)
			{
				return null;
			}

			if (line.DiscountSource == DiscountSource.POS)
			{
				return line.Price;
			}

			return line.FullPrice;
		}

		// For POS-sourced discounts, a level of 0 is written in place of the line's own
		// PriceLevel.
		public object GetPriceLevel (object obj, string elementName)
		{
			OrderLine line = obj as OrderLine;
			if (line == null)
			{
				return null;
			}

			if (line.DiscountSource == DiscountSource.POS)
			{
				return 0;
			}

			return line.PriceLevel;
		}

		// The Discount element is always FullPrice minus Price, whatever the discount source; for
		// example, 20 − 15 writes 5.
		public object GetDiscountProperty (object obj, string elementName)
		{
			OrderLine line = (OrderLine)obj;

			return line.FullPrice.Value - (decimal)line.Price;
		}

		public void SetDiscountProperty (object obj, DTOXmlMapAttribute mapEntry, string value)
		{
		}

		// Names longer than 30 characters are cut to their first 30, so a 45-character name keeps
		// characters 0–29. Null or shorter values pass through unchanged to the property named by
		// the map entry.
		public void SetItemDescription (Entity entity, DTOXmlMapAttribute mapEntry, string value)
		{

			if (value != null && value.Length > 30)
			{
				value = value.Substring(0, 30);
			}

			entity.SetPropertyValue(mapEntry.PropertyName, value);
		}
	
		#region Helper Methods

		// Does nothing if ProductId is already set. Otherwise it tries, in order, the product's
		// GarlavexId (only when present), then its global id, then the lookup code, and the first
		// match sets ProductId. If all three fail, it logs a warning and throws, which aborts
		// OnAfterDeserializeObject before Price is recomputed.
		private void UpdateProductId(OrderLine line)
		{
			if (!BusinessType.IsNull(line.ProductId))
			{
				return;
			}

			Product prod = null;

			// First try to load by the EVTID (if present)
			if (!BusinessType.IsNull(line.ProductGarlavexId))
			{
				prod = BusinessRegistry.Factory.LoadByGarlavexId<Product>(line.ProductGarlavexId);
				if (prod != null)
				{
					line.ProductId = prod.Id;
					return;
				}
			}

			// Next try to load by the Global ID
			prod = BusinessRegistry.Factory.LoadByGlobalId<Product>(line.ProductGlobalId);
			if (prod != null)
			{
				line.ProductId = prod.Id;
				return;
			}

			// Then fallback to the lookup code
			prod = BusinessRegistry.Factory.LoadByDomainId<Product>(line.LookupCode);
			if (prod != null)
			{
				line.ProductId = prod.Id;
				return;
			}

			string msg = string.Format("Unable to find Order Line item product.  Product Lookup {0} (GarlavexId={1}, GlobalId={2})",
				(string)line.LookupCode, (int)line.GarlavexId, (string)line.ProductGlobalId);
			Logger.LogWarning(LogCategory.Orders, "OrderLine.UpdateProductId", msg);
			throw new VSFApplicationException(msg);
		}
		#endregion

		#region Event Handling

		// The product must be resolved before Price is rebuilt, so a line with no matching product
		// throws before its price changes.
		protected override void OnAfterDeserializeObject(object obj)
		{
			OrderLine line = (OrderLine)obj;
			UpdateProductId (line);

			// Reverses the serialize split. For example, a Price element of 20 and a Discount
			// element of 5 give a local Price of 15.
			line.Price = line.FullPrice - line.DiscountAmount;
		}
		#endregion

	}
}
