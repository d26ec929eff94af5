/*
 * Maps LoyaltyProgram records to XML through attributes alone, one LoyaltyProgram element per
 * record under a LoyaltyPrograms root. GarlavexId and GlobalId travel both ways as Id and
 * RemoteId. Name, status, the all-customers flag and the sync dates go only in payloads, while
 * results return SyncResult and SyncReason.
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
/// The Status element holds the program's Status in payloads but its SyncResult in results.
/// </summary>
[DTOXmlElement(DTOPurpose.Both, null, null, null, "LoyaltyPrograms")]
[DTOXmlMap(typeof(LoyaltyProgram), DTOPurpose.Results, null, "SyncReason", "Reason")]
[DTOXmlElement(DTOPurpose.Both, "LoyaltyPrograms", null, typeof(LoyaltyProgram), "LoyaltyProgram")]
[DTOXmlMap(typeof(LoyaltyProgram), DTOPurpose.Both, null, "GarlavexId", "Id")]
[DTOXmlMap(typeof(LoyaltyProgram), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
[DTOXmlMap(typeof(LoyaltyProgram), DTOPurpose.Payload, null, "Status", "Status")]
[DTOXmlMap(typeof(LoyaltyProgram), DTOPurpose.Payload, null, "Name", "Title")]
[DTOXmlMap(typeof(LoyaltyProgram), DTOPurpose.Payload, null, "AllCustomers", "AllCustomers")]
[DTOXmlMap(typeof(LoyaltyProgram), DTOPurpose.Payload, null, "Created", "Created")]
[DTOXmlMap(typeof(LoyaltyProgram), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
[DTOXmlMap(typeof(LoyaltyProgram), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
[DTOXmlMap(typeof(LoyaltyProgram), DTOPurpose.Results, null, "SyncResult", "Status")]
public class LoyaltyProgramDTO : DTO
{
	public LoyaltyProgramDTO(DTOPurpose purpose) : base(purpose) {}

}
}
