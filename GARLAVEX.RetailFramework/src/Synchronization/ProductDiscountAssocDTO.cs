/*
 * Maps ProductDiscountAssoc records to XML through attributes, one ProductDiscountAssociation
 * element per record under a ProductDiscountAssociations root.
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
/// Every mapping here, ids included, is payload-only, with no result status. ProductId and RuleId
/// map to plain properties rather than to the nested Rule and Product used by DiscountRuleDTO.
/// </summary>
[DTOXmlMap(typeof(ProductDiscountAssoc), DTOPurpose.Payload, null, "ProductId", "ProductId")]
[DTOXmlElement(DTOPurpose.Both, null, null, null, "ProductDiscountAssociations")]
[DTOXmlElement(DTOPurpose.Both, "ProductDiscountAssociations", null, typeof(ProductDiscountAssoc), "ProductDiscountAssociation")]
[DTOXmlMap(typeof(ProductDiscountAssoc), DTOPurpose.Payload, null, "GarlavexId", "Id")]
[DTOXmlMap(typeof(ProductDiscountAssoc), DTOPurpose.Payload, null, "GlobalId", "RemoteId")]
[DTOXmlMap(typeof(ProductDiscountAssoc), DTOPurpose.Payload, null, "RuleId", "RuleId")]
public class ProductDiscountAssocDTO : DTO
{
	public ProductDiscountAssocDTO(DTOPurpose purpose) : base(purpose) {}

}
}
