/*
 * Maps Tender entities into a TenderCodes root with one TenderCode element each, for
 * synchronization payloads and results. Most properties keep their names, but Name goes out as
 * Title and DisplayOrder as Priority. Construction just passes the purpose to the DTO base.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Synchronization
{
	// The child element is declared before its TenderCodes root; the parent name, not attribute
	// order, ties the two together.
	[DTOXmlElement(DTOPurpose.Both, "TenderCodes", null, typeof(GARLAVEX.RetailFramework.Entities.Tender), "TenderCode")]
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "TenderCodes")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Payload, null, "Name", "Title")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Payload, null, "Code", "Code")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Payload, null, "Type", "Type")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Payload, null, "DisplayOrder", "Priority")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Payload, null, "Created", "Created")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Payload, null, "ProcessLocally", "ProcessLocally")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Results, null, "SyncResult", "Status")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Tender), DTOPurpose.Results, null, "SyncReason", "Reason")]
	public class TenderDTO : DTO
	{
		#region Constructors
		public TenderDTO( DTOPurpose purpose ) : base( purpose ) { }
		#endregion

	}
}
