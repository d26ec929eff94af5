/*
 * Maps each ProductClass to a ProductClass element inside a ProductClasses element. Id and
 * RemoteId are tagged Both, so they appear in payload and result documents alike. The payload also
 * carries the name, description, lookup code, dimension count, the three dimension names and
 * timestamps, with Updated written as RemoteSync. Result documents add Status and Reason, taken
 * from SyncResult and SyncReason.
 */
using System;

using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;


namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Data Transfer Object for <see cref="ProductClass"/>
	/// </summary>
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Payload, null, "Name", "Name")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Payload, null, "Description", "Description")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Payload, null, "LookupCode", "LookupCode")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Payload, null, "NumDimensions", "DimensionCount")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Payload, null, "Dimension1", "Dimension1")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Payload, null, "Dimension2", "Dimension2")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Payload, null, "Dimension3", "Dimension3")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Results, null, "SyncResult", "Status")]
	[DTOXmlMap(typeof(ProductClass), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "ProductClasses")]
	[DTOXmlElement(DTOPurpose.Both, "ProductClasses", null, typeof(ProductClass), "ProductClass")]
	public class ProductClassDTO : DTO
	{
		/// <summary>
		/// Passes the purpose to the DTO base; the attribute entries are tagged Payload, Results or
		/// Both.
		/// </summary>
		public ProductClassDTO(DTOPurpose purpose) : base (purpose)	{}
	}
}
