/*
 * Maps Event records to an "Events" root with "Event" children, with results limited to Id,
 * RemoteId, Status and Reason. Name goes out as Title. StartTime and EndTime are flagged TimeSync
 * = false, unlike Created and the sync stamps. Signup flags go through DeserializeFlags and
 * SerializeFlags, which the attribute names by string.
 */
using System;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Synchronization
{
    // Results
    [DTOXmlMap(typeof(Event), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(Event), DTOPurpose.Results, null, "SyncReason", "Reason")]
    // Payload
    [DTOXmlMap(typeof(Event), DTOPurpose.Payload, null, "Name", "Title")]
    [DTOXmlMap(typeof(Event), DTOPurpose.Payload, null, "Folder", "Folder")]
    [DTOXmlMap(typeof(Event), DTOPurpose.Payload, null, "Description", "Description")]
    [DTOXmlMap(typeof(Event), DTOPurpose.Payload, null, "SignupAllowed", "Signup", DeserializeMethod = "DeserializeFlags", SerializeMethod = "SerializeFlags")]
    [DTOXmlMap(typeof(Event), DTOPurpose.Payload, null, "StartTime", "StartTime", TimeSync = false)]
    [DTOXmlMap(typeof(Event), DTOPurpose.Payload, null, "EndTime", "EndTime", TimeSync = false)]
    [DTOXmlMap(typeof(Event), DTOPurpose.Payload, null, "Created", "Created")]
    [DTOXmlMap(typeof(Event), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(Event), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
    // Common
    [DTOXmlMap(typeof(Event), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(Event), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "Events")]
    [DTOXmlElement(DTOPurpose.Both, "Events", null, typeof(Event), "Event")]

    public class EventDTO : DTO
    {
        public EventDTO(DTOPurpose purpose)
            : base(purpose)
        {           
        }
         /// <summary>
         /// Switches on the property name "SignupAllowed", while SerializeFlags switches on the
         /// element name "Signup". Renaming either side of the attribute means updating the
         /// matching case. The event is cast to Group to set SignupAllowed.
         /// </summary>
         public void DeserializeFlags(object obj, DTOXmlMapAttribute mapEntry, string value)
        {
            Group grp = (Group)obj;
            switch (mapEntry.PropertyName)
            {
                case "SignupAllowed":
                    GroupSignup signUp = (GroupSignup)(ParseEnumFlagString(value, typeof(GroupSignup)));
                    grp.SignupAllowed = signUp;
                    break;
            }
        }

        /// <summary>
        /// Any element other than "Signup" gives an empty string.
        /// </summary>
        public object SerializeFlags(object obj, string elementName)
        {
            switch (elementName)
            {
                case "Signup":
                    return BuildEnumFlagString(((Group)obj).SignupAllowed);
            }
            return String.Empty;
        }

    }

}
