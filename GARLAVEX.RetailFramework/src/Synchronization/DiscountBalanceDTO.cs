/*
 * Describes, through attributes alone, how CustomerRuleAssoc records are written to and read from
 * XML: one DiscountBalance element per record under a DiscountBalances root. The DTO base class
 * does the work. Ids go both ways. Balances, quantity, dates, and the customer and item references
 * go only in payloads. Sync status and reason go only in results.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Synchronization;

// Template Generated Code

namespace GARLAVEX.RetailFramework.Synchronization
{
/// <summary>
/// CustomerId and ItemId are mapped through PropertyIdMap with Customer and Product as their entity
/// types, unlike the plain DTOXmlMap fields.
/// </summary>
[DTOXmlMap(typeof(CustomerRuleAssoc), DTOPurpose.Results, null, "SyncReason", "Reason")]
[DTOXmlElement(DTOPurpose.Both, null, null, null, "DiscountBalances")]
[DTOXmlElement(DTOPurpose.Both, "DiscountBalances", null, typeof(CustomerRuleAssoc), "DiscountBalance")]
[DTOXmlMap(typeof(CustomerRuleAssoc), DTOPurpose.Both, null, "GarlavexId", "Id")]
[DTOXmlMap(typeof(CustomerRuleAssoc), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
[DTOXmlMap(typeof(CustomerRuleAssoc), DTOPurpose.Payload, null, "RuleId", "DiscountId")]
[DTOXmlMap(typeof(CustomerRuleAssoc), DTOPurpose.Payload, null, "Created", "Created")]
[DTOXmlMap(typeof(CustomerRuleAssoc), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
[DTOXmlMap(typeof(CustomerRuleAssoc), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
[DTOXmlMap(typeof(CustomerRuleAssoc), DTOPurpose.Results, null, "SyncResult", "Status")]
[PropertyIdMap(typeof(CustomerRuleAssoc), DTOPurpose.Payload, "CustomerId", "CustomerId", typeof(Customer))]
[PropertyIdMap(typeof(CustomerRuleAssoc), DTOPurpose.Payload, "ProductId", "ItemId", typeof(Product))]
[DTOXmlMap(typeof(CustomerRuleAssoc), DTOPurpose.Payload, null, "QtyBalance", "Quantity")]
[DTOXmlMap(typeof(CustomerRuleAssoc), DTOPurpose.Payload, null, "Balance", "Amount")]
[DTOXmlMap(typeof(CustomerRuleAssoc), DTOPurpose.Payload, null, "LastPurchased", "LastPurchase")]
public class DiscountBalanceDTO : DTO
{
	public DiscountBalanceDTO(DTOPurpose purpose) : base(purpose) {}

}
}
