/*
 * Maps each ReasonCode to a ReasonCode element under ReasonCodes. The payload carries type, code,
 * title (from Description) and a time frame with start and end dates. Only the two date entries
 * are marked TimeSync = false. After each code is read, OnAfterDeserializeObject clears both dates
 * when the time frame is Forever.
 */
using System;

using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Data Transfer Object for Reason Codes
	/// </summary>
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Payload, null, "ReasonType", "Type")]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Payload, null, "Code", "Code")]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Payload, null, "TimeFrame", "TimeFrameType")]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Payload, null, "StartDate", "TimeFrameStart", TimeSync = false)]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Payload, null, "EndDate", "TimeFrameEnd", TimeSync = false)]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Payload, null, "Description", "Title")]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Payload, null, "Created", "Created")]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Results, null, "SyncResult", "Status")]
	[DTOXmlMap(typeof(ReasonCode), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "ReasonCodes")]
	[DTOXmlElement(DTOPurpose.Both, "ReasonCodes", null, typeof(ReasonCode), "ReasonCode")]
	public class ReasonCodeDTO : DTO
	{
		/// <summary>
		/// Passes the purpose to the DTO base, against which the Payload, Results and Both entries
		/// are tagged.
		/// </summary>
		public ReasonCodeDTO(DTOPurpose purpose) : base (purpose) {}

		/// <summary>
		/// When time frame is set to FOREVER, make sure start and end dates are null.
		/// </summary>
		protected override void OnAfterDeserializeObject(object obj)
		{
			// The base hook runs first, so any dates it or the element mapping set are overwritten
			// below.
			base.OnAfterDeserializeObject (obj);

			ReasonCode code = (ReasonCode)obj;

			// Only the Forever frame is changed; other frames keep the StartDate and EndDate read
			// from the document.
			if (code.TimeFrame == TimeFrameType.Forever)
			{
				code.StartDate = BusinessDateTime.NullDate;
				code.EndDate = BusinessDateTime.NullDate;
			}

		}

	}
}
