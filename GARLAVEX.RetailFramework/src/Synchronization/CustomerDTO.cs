/*
 * Maps Customer records, and the notes nested in each, to a "Customers" XML tree for
 * synchronization. Customer fields sit under each "Customer" element. The NotesHistory collection
 * is written as a "Notes" element whose "Note" children map NoteHistory entries. Results carry
 * only the Id, RemoteId, Status and Reason mappings. Note creation time is the one field routed
 * through SetNoteCreated and GetNoteCreated, which its attribute names by string.
 */
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Synchronization
{
    // The left name is the Customer property and the right name is the XML element, and they often
    // differ: LastName becomes LName, Cell becomes Mobile and CreditLimit becomes AccountCredit.
    // The six address entries carry "Address" as an extra argument. BirthDate is flagged TimeSync
    // = false, unlike Created and the sync stamps. The two NoteHistory entries with a null
    // property name declare an element without binding it to a property here.
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "AccountNumber", "AccountNum")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "FirstName", "FName")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "LastName", "LName")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "Phone", "Phone")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "Fax", "Fax")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "Cell", "Mobile")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "EMail", "EMail")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "CreditLimit", "AccountCredit")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "CompanyName", "Company")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "PriceLevel", "PriceLevel")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "IsTaxExempt", "TaxExempt")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "LoyaltyCardNumber", "LoyaltyCardNumber")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "LoyaltyBalance", "LoyaltyAmount")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "LoyaltyPoints", "LoyaltyPoints")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "IsEmployee", "IsEmployee")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "CustomCode1", "CustomCode1")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "CustomCode2", "CustomCode2")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "CustomCode3", "CustomCode3")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "CustomCode4", "CustomCode4")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "SignupSource", "SignupSource")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, "Address",  "Address1", "Address1")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, "Address",  "Address2", "Address2")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, "Address", "City", "City")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, "Address", "State", "State")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, "Address", "Zip", "Zip")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, "Address", "Country", "Country")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "BirthDate", "Birthdate", TimeSync = false)]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "AccountBalance", "AccountBalance")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "Created", "Created")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Payload, null, "CentralSync", "CentralSync")]
    [DTOXmlMap(typeof(NoteHistory), DTOPurpose.Payload, null, "Created", "Created", DeserializeMethod = "SetNoteCreated", SerializeMethod = "GetNoteCreated")]
    [DTOXmlMap(typeof(NoteHistory), DTOPurpose.Payload, null, "Title", "Title")]
    [DTOXmlMap(typeof(NoteHistory), DTOPurpose.Payload, null, "Message", "Message")]
    [DTOXmlMap(typeof(NoteHistory), DTOPurpose.Payload, null, null, "CentralSync")]
    [DTOXmlMap(typeof(NoteHistory), DTOPurpose.Payload, null, null, "CentralId")]
    
    
    [DTOXmlMap(typeof(Customer), DTOPurpose.Results, null, "SyncResult", "Status")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Results, null, "SyncReason", "Reason")]

    [DTOXmlMap(typeof(Customer), DTOPurpose.Both, null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(Customer), DTOPurpose.Both, null, "GlobalId", "RemoteId")]

    [DTOXmlElement(DTOPurpose.Both, "Customers", null, typeof(Customer), "Customer")]
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "Customers")]
    [DTOXmlElement(DTOPurpose.Payload, "Customer", "NotesHistory", typeof(EntityCollection), "Notes")]
    [DTOXmlElement(DTOPurpose.Payload, "Notes", "[]", typeof(NoteHistory), "Note")]
    public class CustomerDTO : DTO
    {
        public CustomerDTO( DTOPurpose purpose):base (purpose)
        {
        }

        // Deserialize hook for the note's Created element. It hands the raw string to
        // SetPropertyValue under the mapped property name, leaving any conversion of the text to
        // the entity.
        public void SetNoteCreated(object  obj, DTOXmlMapAttribute mapEntry, string value )
        {
            NoteHistory note = obj as NoteHistory;
            note.SetPropertyValue(mapEntry.PropertyName, value);
            
        }

        // Serialize hook that returns the note's Created value unchanged, whatever the element
        // name.
        public object GetNoteCreated(object obj, string elementName)
        {
            return ((NoteHistory)obj).Created;
        }

    }
}
