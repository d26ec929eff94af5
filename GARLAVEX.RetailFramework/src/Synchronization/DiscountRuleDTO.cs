/*
 * Moves DiscountRule records between objects and XML for sync, together with nested Categories and
 * Items lists of category and product associations. Most fields are mapped by attributes and
 * applied by the DTO base class, but SetPropValue steps in for two things. It turns each
 * association's incoming Id element into a loaded local Category or Product. It also lets a rule
 * name starting with PRICEAWARD or RESETPOINTS switch the award type to PurchasePrice or
 * ResetPoints, whichever of Name and AwardType arrives first.
 */
using System;
using System.Data;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Synchronization;

// Template Generated Code

namespace GARLAVEX.RetailFramework.Synchronization
{
// Results carry only SyncResult and SyncReason back, as Status and Reason, while ids go both ways.
// StartDate and EndDate set TimeSync to false, and no other mapping here sets it. On the
// association types, DiscountId and Id go into the nested Rule and Category or Product properties.
// The Id ones are handled in SetPropValue.
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "TriggerPoints", "TriggerPoints")]
[DTOXmlElement(DTOPurpose.Both, null, null, null, "DiscountRules")]
[DTOXmlElement(DTOPurpose.Both, "DiscountRules", null, typeof(DiscountRule), "DiscountRule")]
[DTOXmlElement(DTOPurpose.Payload, "DiscountRule", "Categories", typeof(EntityCollection), "Categories")]
[DTOXmlElement(DTOPurpose.Payload, "Categories", "[]", typeof(CategoryDiscountAssoc), "Category")]
[DTOXmlElement(DTOPurpose.Payload, "DiscountRule", "Products", typeof(EntityCollection), "Items")]
[DTOXmlElement(DTOPurpose.Payload, "Items", "[]", typeof(ProductDiscountAssoc), "Item")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Both, null, "GarlavexId", "Id")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "Status", "Status")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "Name", "Title")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "DiscountRuleType", "RuleType")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "Exclusive", "Exclusive")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "Scope", "DiscountScope")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "PriceLevel", "PriceLevel")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "AllProducts", "AllProducts")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "ChannelFilterStr", "ChannelFilter")]
[PropertyIdMap(typeof(DiscountRule), DTOPurpose.Payload, "ReasonId", "ReasonId", typeof(ReasonCode))]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "TriggerTarget", "TriggerTarget")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "TriggerType", "TriggerType")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "TriggerAmount", "TriggerAmount")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "TriggerWeight", "TriggerWeight")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "TriggerQty", "TriggerQuantity")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "TriggerLimit", "OrderLimit")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "AwardTarget", "AwardTarget")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "AwardType", "AwardType")]
[PropertyIdMap(typeof(DiscountRule), DTOPurpose.Payload, "AwardProductId", "AwardItemId", typeof(Product))]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "AwardAmount", "AwardAmount")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "AwardPoints", "AwardPoints")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "AwardPercent", "AwardPercent")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "AwardQty", "AwardQuantity")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "Priority", "Priority")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "IncludeDiscountedLines", "ShareTrigger")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "WithinXNotifyMsg", "WithinXMsg")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "NotifyWithinX", "WithinXValue")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "TimeFrame", "TimeFrameType")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "StartDate", "TimeFrameStart", TimeSync = false)]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "EndDate", "TimeFrameEnd", TimeSync = false)]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
[DTOXmlMap(typeof(ProductDiscountAssoc), DTOPurpose.Payload, null, "DiscountMode", "DiscountMode")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Payload, null, "Created", "Created")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Results, null, "SyncResult", "Status")]
[DTOXmlMap(typeof(DiscountRule), DTOPurpose.Results, null, "SyncReason", "Reason")]
[DTOXmlMap(typeof(CategoryDiscountAssoc), DTOPurpose.Payload, "Rule", "GarlavexId", "DiscountId")]
[DTOXmlMap(typeof(CategoryDiscountAssoc), DTOPurpose.Payload, "Category", "GarlavexId", "Id")]
[DTOXmlMap(typeof(CategoryDiscountAssoc), DTOPurpose.Payload, null, "DiscountMode", "DiscountMode")]
[DTOXmlMap(typeof(ProductDiscountAssoc), DTOPurpose.Payload, "Rule", "GarlavexId", "DiscountId")]
[DTOXmlMap(typeof(ProductDiscountAssoc), DTOPurpose.Payload, "Product", "GarlavexId", "Id")]
public class DiscountRuleDTO : DTO
{
	public DiscountRuleDTO(DTOPurpose purpose) : base(purpose) {}

        // Called for each mapped value with the target object, the property and nested property
        // names, the XML element name and the incoming value. Only the cases below are handled
        // here; every other combination falls through to the base implementation.
        protected override void SetPropValue( BusinessObject obj, string propName, string nestedProp, string elementName, object propValue, bool timeSync )
        {
            // Dispatches on the runtime type name. The attributes map only DiscountRule,
            // CategoryDiscountAssoc and ProductDiscountAssoc, so the default branch handles
            // DiscountRule values.
            switch( obj.GetType().Name )
            {
                case "CategoryDiscountAssoc":
                    // Only the association's Id element is intercepted; DiscountId and
                    // DiscountMode still go to the base.
                    if( propName == "GarlavexId" && elementName == "Id" )
                    {
                        GARLAVEX.RetailFramework.Entities.CategoryDiscountAssoc discAssoc = ( GARLAVEX.RetailFramework.Entities.CategoryDiscountAssoc )obj;
                        // The value arrives as a string, and int.Parse throws for anything that is
                        // not a whole number.
                        BusinessId categoryId = new BusinessId(int.Parse((string)propValue));
                        Category category = BusinessRegistry.Factory.CreateEntity<Category>();
                        // A missing category marks the association as failed but does not stop the
                        // call. The Category object whose load failed is still assigned, so the
                        // failure is reported through the sync result instead of an exception.
                        if( !category.LoadByGarlavexId(categoryId) )
                        {
                            discAssoc.SetSyncResult(DataSyncResult.Failure, string.Format("Category ({0}) Not Found", categoryId));
                        }
                        discAssoc.Category = category;
                    }
                    else
                    {
                        base.SetPropValue(obj, propName, nestedProp, elementName, propValue, timeSync);
                    }
                    break;

                case "ProductDiscountAssoc":
                    if( propName == "GarlavexId" && elementName == "Id" )
                    {
                        GARLAVEX.RetailFramework.Entities.ProductDiscountAssoc discAssoc = ( GARLAVEX.RetailFramework.Entities.ProductDiscountAssoc )obj;
                        // Same steps as the category case, for the product behind an Item element.
                        BusinessId productId = new BusinessId(int.Parse((string)propValue));
                        GARLAVEX.RetailFramework.Entities.Product product = BusinessRegistry.Factory.CreateEntity<GARLAVEX.RetailFramework.Entities.Product>();
                        if( !product.LoadByGarlavexId(productId) )
                        {
                            // As with categories, a missing product only sets a failure result,
                            // and the product object is still assigned.
                            discAssoc.SetSyncResult(DataSyncResult.Failure, string.Format("Product ({0}) Not Found", productId));
                        }
                        discAssoc.Product = product;
                    }
                    else
                    {
                        base.SetPropValue( obj, propName, nestedProp, elementName, propValue, timeSync );
                    }
                    break;

                default:
                    // True means the base class sets the value. Each override below sets the
                    // property itself and clears this flag.
                    bool skipStandard = true;
                    //Override the award type based on the name prefix.
                    if (propName == "Name")
                    {
                        // A non-string name leaves skipStandard true, so the base class maps it.
                        string name = propValue as string;
                        if (name != null)
                        {
                            GARLAVEX.RetailFramework.Entities.DiscountRule dr = obj as DiscountRule;
                            dr.Name = new BusinessString(name);
                            skipStandard = false;
                            // The prefix test ignores case through ToUpper. For example, a name of
                            // "PriceAward Tuesday" sets PurchasePrice even if AwardType was mapped
                            // earlier as TotalPoints. Other names set only the name and leave the
                            // award type alone.
                            if (name.ToUpper().StartsWith("PRICEAWARD"))
                            {
                                dr.AwardType = DiscountAwardType.PurchasePrice;
                            }
                            else if (name.ToUpper().StartsWith("RESETPOINTS"))
                            {
                                dr.AwardType = DiscountAwardType.ResetPoints;
                            }
                        }
                    }
                    else if (propName == "AwardType")
                    {
                        try
                        {
                            // Trims the text before parsing. An unknown name or a null value fails
                            // here and is rethrown as VSFApplicationException.
                            DiscountAwardType awardType = (DiscountAwardType)Enum.Parse(typeof(DiscountAwardType), propValue.ToString().Trim());

                            // Covers AwardType arriving after Name: PurchaseAmount together with a
                            // PRICEAWARD name becomes PurchasePrice, so the result matches the
                            // Name branch in either order.
                            if (awardType == DiscountAwardType.PurchaseAmount)
                            {
                                DiscountRule dr = obj as DiscountRule;
                                if (!BusinessString.IsNullOrEmpty(dr.Name) &&
                                     dr.Name.Value.ToUpper().StartsWith("PRICEAWARD"))
                                {
                                    dr.AwardType = DiscountAwardType.PurchasePrice;
                                    skipStandard = false;
                                }
                            }
                            else if (awardType == DiscountAwardType.TotalPoints 
                                || awardType == DiscountAwardType.PointsPerDollar)
                            {
                                // TotalPoints or PointsPerDollar together with a RESETPOINTS name
                                // becomes ResetPoints. Any other award type, or a name without the
                                // prefix, is left to the base class.
                                DiscountRule dr = obj as DiscountRule;
                                if (!BusinessString.IsNullOrEmpty(dr.Name) &&
                                     dr.Name.Value.ToUpper().StartsWith("RESETPOINTS"))
                                {
                                    dr.AwardType = DiscountAwardType.ResetPoints;
                                    skipStandard = false;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new VSFApplicationException("Unable to set the Discount Award Type.", ex);
                        }
                    }
                    // Reached for every property not overridden above and for award types left as
                    // parsed, which the base class then sets from the original value.
                    if (skipStandard)
                    {
                        base.SetPropValue(obj, propName, nestedProp, elementName, propValue, timeSync);
                    }
                    break;
            }
        }

}
}
