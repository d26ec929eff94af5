/*
 * Declares, through attributes only, how a broker profile and its entries map to and from
 * configuration XML for the Config purpose. BrokerProfile values and the ProfileEntry fields each
 * get a map entry. DTOXmlElement entries describe the nesting: a BrokerProfile root holding
 * Entities, CentralProcesses, TransferProcesses and OnSiteProcesses lists, each an ArrayList of
 * ProfileEntry items. The class body only forwards the purpose to the DTO base.
 */
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.StoreConnector
{
    // Where the fourth argument is null, only the last name is given for that member; otherwise
    // the fourth and last names differ or repeat, as with EncryptFiles.
    [DTOXmlMap(typeof(ProfileEntry), DTOPurpose.Config, null, "EntryName", "Name")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, null, "Name")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, null, "RemoteId")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, "LogEnabled", "BrokerLogEnable")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, "LogImport", "BrokerLogImport")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, "LogStack", "BrokerLogStack")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, null, "SyncModeStart")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, null, "SyncModeStop")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, "OrderExportType", "ExportWebOrders")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, "EncryptFiles", "EncryptFiles")]
    [DTOXmlElement(DTOPurpose.Config, "BrokerProfile", "Entities", typeof(System.Collections.ArrayList), "Entities")]
    [DTOXmlMap(typeof(ProfileEntry), DTOPurpose.Config, null, "Direction", "Direction")]
    [DTOXmlMap(typeof(ProfileEntry), DTOPurpose.Config, null, "Active", "Active")]
    [DTOXmlMap(typeof(ProfileEntry), DTOPurpose.Config, null, "Locked", "Locked")]
    [DTOXmlMap(typeof(ProfileEntry), DTOPurpose.Config, null, "Owner", "SyncOwner")]
    [DTOXmlMap(typeof(ProfileEntry), DTOPurpose.Config, null, "SyncTimer", "SyncTimer")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, "SyncMode", "SyncMode")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, null, "SleepInterval")]
    [DTOXmlElement(DTOPurpose.Config, null, null, typeof(BrokerProfile), "BrokerProfile")]
    [DTOXmlElement(DTOPurpose.Config, "Entities", "[]", typeof(ProfileEntry), "Entity")]
    [DTOXmlElement(DTOPurpose.Config, "BrokerProfile", "CentralProcesses", typeof(System.Collections.ArrayList), "CentralProcesses")]
    [DTOXmlElement(DTOPurpose.Config, "CentralProcesses", "[]", typeof(ProfileEntry), "Process")]
    [DTOXmlElement(DTOPurpose.Config, "BrokerProfile", "TransferProcesses", typeof(System.Collections.ArrayList), "TransferProcesses")]
    [DTOXmlElement(DTOPurpose.Config, "TransferProcesses", "[]", typeof(ProfileEntry), "Process")]
    [DTOXmlElement(DTOPurpose.Config, "BrokerProfile", "OnSiteProcesses", typeof(System.Collections.ArrayList), "RemoteProcesses")]
    [DTOXmlElement(DTOPurpose.Config, "RemoteProcesses", "[]", typeof(ProfileEntry), "Process")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, "BrokerId", "Id")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, "IsMaster", "IsMaster")]
    [DTOXmlMap(typeof(BrokerProfile), DTOPurpose.Config, null, "IsPrimary", "IsPrimary")]
    public class BrokerProfileDTO : DTO
    {
        // Every mapping above is tagged DTOPurpose.Config, so the purpose passed here is what the
        // base class receives.
        public BrokerProfileDTO(DTOPurpose purpose) : base(purpose) { }
    }
}
