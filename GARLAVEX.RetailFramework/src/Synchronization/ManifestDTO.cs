using System;

using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;


namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Data Transfer Object for a manifest listing of files
	/// </summary>
	/// <remarks>
	/// The manifest maintains a list of files, including the file name,
	/// the size, and update/create dates.
	/// </remarks>
	[DTOXmlMap(typeof(FileManifest), DTOPurpose.Payload, null, "Name", "Name")]
	[DTOXmlMap(typeof(FileManifest), DTOPurpose.Payload, null, "Size", "Size")]
	[DTOXmlMap(typeof(FileManifest), DTOPurpose.Payload, null, "Created", "Created")]
	[DTOXmlMap(typeof(FileManifest), DTOPurpose.Payload, null, "Updated", "Updated")]
	[DTOXmlElement(DTOPurpose.Payload, null, null, null, "Files")]
	[DTOXmlElement(DTOPurpose.Payload, "Files", null, typeof(FileManifest), "File")]
	public class ManifestDTO : DTO
	{
		public ManifestDTO(DTOPurpose purpose) : base (purpose)	{}
	}

}
