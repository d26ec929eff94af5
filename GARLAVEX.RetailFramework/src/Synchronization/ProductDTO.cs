/*
 * Maps each Product to a Product element under Products. Nested Price sub-properties are flattened
 * into PriceBase, PriceLevel1 to PriceLevel3 and PriceMSRP. Category is written as its GarlavexId
 * under CategoryId, and aliases go into an Aliases list of BusinessString items. The GetPropValue
 * and SetPropValue overrides intercept particular property names before falling back to the base
 * handling. SetDescription is named as the deserialize method for Description2 to Description4,
 * but not for Description.
 */
using System;

using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Data Transfer Object for <see cref="Product"/>
	/// </summary>
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "Name", "Name")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "LookupCode", "LookupCode")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "Description", "Description")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "Description2", "Description2", DeserializeMethod = "SetDescription")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "Description3", "Description3", DeserializeMethod = "SetDescription")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "Description4", "Description4", DeserializeMethod = "SetDescription")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "Cost", "PriceCost")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "LowerPriceBound", "PriceMin")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "NotDiscountable", "NoDiscount")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "ItemType", "ItemType")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "Weight", "Weight")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "IsTaxable", "TaxExempt")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "WebItem", "WebEnabled")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "Status", "Status")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, "Price", "Base", "PriceBase")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, "Price", "Level1", "PriceLevel1")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, "Price", "Level2", "PriceLevel2")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, "Price", "Level3", "PriceLevel3")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, "Price", "MSRP", "PriceMSRP")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, "Category", "GarlavexId", "CategoryId")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "Products")]
	[DTOXmlElement(DTOPurpose.Both, "Products", null, typeof(Product), "Product")]
	[DTOXmlElement(DTOPurpose.Payload, "Product", "Aliases", typeof(ObjectCollection), "Aliases")]
	[DTOXmlElement(DTOPurpose.Payload, "Aliases", "[]", typeof(GARLAVEX.RetailFramework.BusinessTypes.BusinessString), "Alias")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Results, null, "SyncResult", "Status")]
	[DTOXmlMap(typeof(Product), DTOPurpose.Results, null, "SyncReason", "Reason")]
	public class ProductDTO : DTO
	{
		public ProductDTO(DTOPurpose purpose) : base (purpose) {}

		/// <summary>
		/// Sets the description of the item, insuring to cut it down to 30 characters first as this is
		/// imperitive to the POS unit.
		/// </summary>
		public void SetDescription(object obj, DTOXmlMapAttribute mapEntry, string value)
		{

			// A value longer than 30 characters keeps only its first 30; null or shorter text is
			// stored as is.
			if (value != null && value.Length > 30)
			{
				value = value.Substring(0, 30);
			}

			// The value is written to whichever of Description2 to Description4 the map entry
			// names, so one method serves all three.
			Product product = obj as Product;

			product.SetPropertyValue(mapEntry.PropertyName, value);
		}

		// Chooses the outgoing value by property name and sends every other name to the base.
		// QuantityAvailable is computed as Quantity minus QuantityCommitted; for example, 10 on
		// hand with 3 committed gives 7.
		protected override object GetPropValue(DTOXmlMapAttribute mapEntry, BusinessObject obj)
		{
			object propValue = null;
			Product entry = obj as Product;

			switch (mapEntry.PropertyName)
			{
				case "QuantityAvailable":
				{
					propValue = entry.Quantity - entry.QuantityCommitted;
					break;
				}
				// IsTaxable maps to the TaxExempt element. Under a per-item tax basis, the value
				// is BusinessId.NullId applied to the product's TaxId; otherwise it is the inverse
				// of IsTaxable.
				case "IsTaxable":
				{
					if (BusinessRegistry.LocalConfiguration.TaxBasis == TaxBasis.PerItem)
					{
						propValue = BusinessId.NullId(entry.TaxId);
					}
					else
					{
						propValue = !entry.IsTaxable;
					}
					break;
				}
				default:
				{
					propValue = base.GetPropValue (mapEntry, obj);
					break;
				}
			}

			return propValue;
		}

		// Category arrives as nested property Category with property GarlavexId, from the
		// CategoryId element. QuantityAvailable is dropped, and every other property goes to the
		// base.
		protected override void SetPropValue(BusinessObject target, string propName, string nestedProp, string elementName, Object propValue, bool timeSync)
		{
			if (propName == "GarlavexId" && nestedProp == "Category")
			{
				Product product = (Product)target;

				// The element text must be an integer string; Int32.Parse throws on anything else.
				BusinessId category = new BusinessId(Int32.Parse((string)propValue));
				Category cat = BusinessRegistry.Factory.CreateEntity<Category>();
				if (!cat.LoadByGarlavexId(category))
				{
					// A missing category does not stop the load: the product is marked as a sync
					// failure with the id in the reason text.
					product.SetSyncResult(DataSyncResult.Failure,
						String.Format("Category ({0}) Not Found", category));
				}

				// The category entity is assigned whether or not its load succeeded.
				product.Category = cat;
			}
			else if (propName == "QuantityAvailable")
			{
				// Don't allow this value to be changed locally.
				return;
			}
			else
			{
				base.SetPropValue(target, propName, nestedProp, elementName, propValue, timeSync);
			}

		}
	}
}
