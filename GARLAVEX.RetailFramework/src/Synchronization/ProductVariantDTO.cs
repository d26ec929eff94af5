/*
 * Maps each ProductVariant to a ProductVariant element inside ProductVariants. Id and RemoteId are
 * tagged Both. The payload links the variant to its product and product class through their
 * Garlavex ids. It also carries up to three dimension values with the dimension count, plus
 * timestamps, with Updated written as RemoteSync. Result documents return SyncResult and
 * SyncReason as Status and Reason.
 */
using System;

using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;


namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Data Transfer Object for <see cref="ProductVariant"/>
	/// </summary>
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Payload, null, "ProductGarlavexId", "ProductId")]
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Payload, null, "ProductClassGarlavexId", "ProductClassId")]
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Payload, null, "Value1", "Value1")]
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Payload, null, "Value2", "Value2")]
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Payload, null, "Value3", "Value3")]
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Payload, null, "NumDimensions", "DimensionCount")]
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Results, null, "SyncResult", "Status")]
	[DTOXmlMap(typeof(ProductVariant), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "ProductVariants")]
	[DTOXmlElement(DTOPurpose.Both, "ProductVariants", null, typeof(ProductVariant), "ProductVariant")]
	public class ProductVariantDTO : DTO
	{
		/// <summary>
		/// Adds no logic of its own; the purpose is passed to the DTO base.
		/// </summary>
		public ProductVariantDTO(DTOPurpose purpose) : base (purpose) {}
	}
}
