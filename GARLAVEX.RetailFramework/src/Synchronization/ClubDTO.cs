/*
 * Describes, through attributes, how Club records map to and from a "Clubs" root with "Club"
 * children for synchronization. Each DTOXmlMap pairs a property name (fourth argument) with an XML
 * element name (fifth) and is tagged for payload, results or both. As declared here, results carry
 * only Id, RemoteId, Status and Reason. The Signup field goes through DeserializeFlags and
 * SerializeFlags, which the attribute names by string, so those methods must keep their names and
 * signatures.
 */
using System;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Synchronization
{
    // Results
    [DTOXmlMap(typeof(Club), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(Club), DTOPurpose.Results, null, "SyncReason", "Reason")]
    // Payload
    [DTOXmlMap(typeof(Club), DTOPurpose.Payload, null, "Name", "Name")]
    [DTOXmlMap(typeof(Club), DTOPurpose.Payload, null, "Description", "Description")]
    [DTOXmlMap(typeof(Club), DTOPurpose.Payload, null, "Signup", "Signup", DeserializeMethod = "DeserializeFlags", SerializeMethod="SerializeFlags")]
    [DTOXmlMap(typeof(Club), DTOPurpose.Payload, null, "Created", "Created")]
    [DTOXmlMap(typeof(Club), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(Club), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
    // Common
    [DTOXmlMap(typeof(Club), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(Club), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "Clubs")]
    [DTOXmlElement(DTOPurpose.Both, "Clubs", null, typeof(Club), "Club")]

    public class ClubDTO : DTO
    {
        public ClubDTO(DTOPurpose purpose)
            : base(purpose)
        {        }

        /// <summary>
        /// Called for the Signup mapping with the raw element text. It switches on the property
        /// name, so only "Signup" is handled and any other entry is ignored. The text is parsed by
        /// ParseEnumFlagString into GroupSignup flags and stored on the object, read as a Group.
        /// </summary>
        public void DeserializeFlags(object obj, DTOXmlMapAttribute mapEntry, string value)
        {
            Group grp = (Group)obj;
            switch (mapEntry.PropertyName)
            {
                case "Signup":
                    GroupSignup signUp = (GroupSignup)(ParseEnumFlagString(value, typeof(GroupSignup)));
                    grp.SignupAllowed = signUp;
                    break;
            }
        }

        /// <summary>
        /// Switches on the element name rather than the property name. Any element other than
        /// "Signup" yields an empty string.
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
