/*
 * Maps LoyaltyDiscountAssoc links between a loyalty program and a discount rule to XML through
 * attributes, one LoyaltyRule element per link under a LoyaltyRules root. Ids go both ways.
 * Payloads add the dates and the two ends of the link, while results return sync status and
 * reason.
 */
using System.Data;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Synchronization;

// Template Generated Code

namespace GARLAVEX.RetailFramework.Synchronization
{
/// <summary>
/// DiscountId and ProgramId are written into the GarlavexId of the nested Rule and Program objects,
/// not into id fields on the association itself.
/// </summary>
[DTOXmlMap(typeof(LoyaltyDiscountAssoc), DTOPurpose.Both, null, "GarlavexId", "Id")]
[DTOXmlElement(DTOPurpose.Both, null, null, null, "LoyaltyRules")]
[DTOXmlElement(DTOPurpose.Both, "LoyaltyRules", null, typeof(LoyaltyDiscountAssoc), "LoyaltyRule")]
[DTOXmlMap(typeof(LoyaltyDiscountAssoc), DTOPurpose.Results, null, "SyncResult", "Status")]
[DTOXmlMap(typeof(LoyaltyDiscountAssoc), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
[DTOXmlMap(typeof(LoyaltyDiscountAssoc), DTOPurpose.Results, null, "SyncReason", "Reason")]
[DTOXmlMap(typeof(LoyaltyDiscountAssoc), DTOPurpose.Payload, "Rule", "GarlavexId", "DiscountId")]
[DTOXmlMap(typeof(LoyaltyDiscountAssoc), DTOPurpose.Payload, null, "Created", "Created")]
[DTOXmlMap(typeof(LoyaltyDiscountAssoc), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
[DTOXmlMap(typeof(LoyaltyDiscountAssoc), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
[DTOXmlMap(typeof(LoyaltyDiscountAssoc), DTOPurpose.Payload, "Program", "GarlavexId", "ProgramId")]
public class LoyaltyRuleAssocDTO : DTO
{
	public LoyaltyRuleAssocDTO(DTOPurpose purpose) : base(purpose) {}

}
}
