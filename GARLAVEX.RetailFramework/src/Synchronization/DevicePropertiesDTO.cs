/*
 * Describes a Config payload of Item elements for DeviceProperty objects through its attributes,
 * pairing the Name and Value properties with Type and Value. The class itself only passes its
 * purpose to the base DTO.
 */
namespace GARLAVEX.RetailFramework.Synchronization
{
	using System;
	using GARLAVEX.RetailFramework;
	using GARLAVEX.RetailFramework.Entities;

	/// <summary>
	/// Description of DevicePropertiesDTO.
	/// </summary>
	[DTOXmlElement(DTOPurpose.Payload, "Config", "[]", typeof(DeviceProperty), "Item")]
	[DTOXmlMap(typeof(DeviceProperty), DTOPurpose.Payload, null, "Name", "Type")]
	[DTOXmlMap(typeof(DeviceProperty), DTOPurpose.Payload, null, "Value", "Value")]
	[DTOXmlElement(DTOPurpose.Payload, null, null, null, "Config")]
	public class DevicePropertiesDTO : DTO
	{
		public DevicePropertiesDTO(DTOPurpose purpose) : base(purpose)
		{
	
		}
	}
}
