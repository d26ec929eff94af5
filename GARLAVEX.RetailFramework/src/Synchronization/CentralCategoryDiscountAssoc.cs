/*
 * Declares the XML shape for category-to-discount links: a CategoryDiscountAssociations root holds
 * one CategoryDiscountAssociation element per CategoryDiscountAssoc entity, and four entity
 * properties are mapped to child elements. The class adds only a constructor, which passes its
 * purpose to the DTO base.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Every declaration here is tagged Payload. Unlike the other DTOs here, no Status or Reason
	/// mapping is declared for results.
	/// </summary>
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.CategoryDiscountAssoc), DTOPurpose.Payload, null, "CategoryId", "CategoryId")]
	[DTOXmlElement(DTOPurpose.Payload, null, null, null, "CategoryDiscountAssociations")]
	[DTOXmlElement(DTOPurpose.Payload, "CategoryDiscountAssociations", null, typeof(GARLAVEX.RetailFramework.Entities.CategoryDiscountAssoc), "CategoryDiscountAssociation")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.CategoryDiscountAssoc), DTOPurpose.Payload, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.CategoryDiscountAssoc), DTOPurpose.Payload, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.CategoryDiscountAssoc), DTOPurpose.Payload, null, "RuleId", "RuleId")]
	public class CentralCategoryDiscountAssoc : DTO
	{
		#region Constructors
		public CentralCategoryDiscountAssoc( DTOPurpose purpose ) : base( purpose ) { }
		#endregion

	}
}
