/*
 * Maps SiteDevice records to a "Devices" root with "Device" children. Each device holds a "Config"
 * element whose "Item" children come from its Properties collection of DeviceProperty entries. A
 * property's Name is written as the Type element and its Value as Value. Several device fields are
 * renamed in the XML: Software becomes Version, Description becomes Name and Hardware becomes
 * Model. The GarlavexAddOn entry has no property name, so it is not bound to a SiteDevice property
 * here. Results carry Id, RemoteId, Status and Reason.
 */
using System;
using GARLAVEX.RetailFramework.Entities;
namespace GARLAVEX.RetailFramework.Synchronization
{
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Payload, null, "Software", "Version")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Payload, null, "Created", "Created")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Payload, null, null, "GarlavexAddOn")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Results, null, "SyncReason", "Reason")]
    [DTOXmlMap(typeof(DeviceProperty), DTOPurpose.Payload, null, "Name", "Type")]
    [DTOXmlMap(typeof(DeviceProperty), DTOPurpose.Payload, null, "Value", "Value")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Payload, null, "Description", "Name")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Payload, null, "Operator", "Operator")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Payload, null, "Hardware", "Model")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Payload, null, "OperatingSystem", "OperatingSystem")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Payload, null, "Status", "Status")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Payload, null, "LastCheckin", "LastCheckin")]
    [DTOXmlMap(typeof(SiteDevice), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "Devices")]
    [DTOXmlElement(DTOPurpose.Both, "Devices", null, typeof(SiteDevice), "Device")]
    [DTOXmlElement(DTOPurpose.Payload, "Device", "Properties", typeof(EntityCollection), "Config")]
    [DTOXmlElement(DTOPurpose.Payload, "Config", "[]", typeof(DeviceProperty), "Item")]
    public class DeviceDTO :DTO
    {
        public DeviceDTO( DTOPurpose purpose):base (purpose)
        {
        }
    }
}
