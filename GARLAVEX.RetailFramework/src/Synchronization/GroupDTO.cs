/*
 * Maps SubscriberGroup records to a "Groups" root with "Group" children, with results limited to
 * Id, RemoteId, Status and Reason. The SignupAllowed property travels as the Signup element.
 * DeserializeFlags and SerializeFlags, which the attribute names by string, convert it between
 * GroupSignup flags and text.
 */
using System;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Synchronization
{
    // Results
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Results, null, "SyncReason", "Reason")]
    // Payload
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Payload, null, "Created", "Created")]
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Payload, null, "Name", "Name")]
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Payload, null, "Description", "Description")]
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Payload, null, "SignupAllowed", "Signup", DeserializeMethod = "DeserializeFlags", SerializeMethod = "SerializeFlags")]
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
    // Common
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(SubscriberGroup), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "Groups")]
    [DTOXmlElement(DTOPurpose.Both, "Groups", null, typeof(SubscriberGroup), "Group")]

    public class GroupDTO : DTO
    {
        public GroupDTO(DTOPurpose purpose)
            : base(purpose)
        {         }

        /// <summary>
        /// Keyed on the property name "SignupAllowed" from the attribute. ParseEnumFlagString turns
        /// the element text into GroupSignup flags, and any other property name is left untouched.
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
        /// Keyed on the element name "Signup" instead. BuildEnumFlagString writes the flags back as
        /// text, and any other element yields an empty string.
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
