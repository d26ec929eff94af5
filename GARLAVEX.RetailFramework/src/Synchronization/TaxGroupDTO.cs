/*
 * Maps TaxGroup entities into a TaxGroups root with one TaxGroup element each. Payloads carry the
 * name, the code and the TaxOnMargin and RateRollup settings; results carry Status and Reason. Id
 * and RemoteId are the only elements declared for both purposes. Construction just passes the
 * purpose to the DTO base.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Synchronization
{
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.TaxGroup), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "TaxGroups")]
	[DTOXmlElement(DTOPurpose.Both, "TaxGroups", null, typeof(GARLAVEX.RetailFramework.Entities.TaxGroup), "TaxGroup")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.TaxGroup), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.TaxGroup), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.TaxGroup), DTOPurpose.Payload, null, "Name", "Name")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.TaxGroup), DTOPurpose.Payload, null, "Code", "Code")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.TaxGroup), DTOPurpose.Payload, null, "TaxOnMargin", "TaxOnMargin")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.TaxGroup), DTOPurpose.Payload, null, "RateRollup", "RateRollup")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.TaxGroup), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.TaxGroup), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.TaxGroup), DTOPurpose.Results, null, "SyncResult", "Status")]
	public class TaxGroupDTO : DTO
	{
		#region Constructors
		public TaxGroupDTO( DTOPurpose purpose ) : base( purpose ) { }
		#endregion

	}
}
