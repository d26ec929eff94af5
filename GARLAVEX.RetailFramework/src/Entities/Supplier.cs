/*
 * Holds a supplier's contact and reference data: name, contact, postal address, phone, fax,
 * e-mail, tax number, code and two vendor identifiers. The constructor gives every BusinessString
 * field an empty instance and sbaVendorId a new BusinessId, so a new supplier has no null string
 * properties until a caller assigns one. ToString shows the name, falls back to the code, and then
 * to a fixed placeholder.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Summary description for Supplier.
    /// </summary>
    public class Supplier : Entity
    {
        private BusinessString name;
        private BusinessString contactName;
        private BusinessString address1;
        private BusinessString address2;
        private BusinessString city;
        private BusinessString state;
        private BusinessString zip;
        private BusinessString country;
        private BusinessString phoneNumber;
        private BusinessString faxNumber;
        private BusinessString emailAddress;
        private BusinessString taxNumber;
        private BusinessString code;
        /// <summary>
        /// Numeric vendor identifier kept as a double; the constructor does not set it, so it
        /// starts at 0.
        /// </summary>
        private double vendorId;
        /// <summary>
        /// Identifier in BusinessId form, separate from VendorId; the constructor sets it to a new
        /// BusinessId.
        /// </summary>
        private BusinessId sbaVendorId;

        /// <summary>
        /// Each property is a plain get/set over its field with no validation, so null or empty
        /// values are stored as given.
        /// </summary>
        public BusinessString Name
        {
            get {
                return name;
            }
            set {
                name = value;
            }
        }
        public BusinessString ContactName
        {
            get {
                return contactName;
            }
            set {
                contactName = value;
            }
        }
        public BusinessString Address1
        {
            get {
                return address1;
            }
            set {
                address1 = value;
            }
        }
        public BusinessString Address2
        {
            get {
                return address2;
            }
            set {
                address2 = value;
            }
        }
        public BusinessString City
        {
            get {
                return city;
            }
            set {
                city = value;
            }
        }
        public BusinessString State
        {
            get {
                return state;
            }
            set {
                state = value;
            }
        }
        public BusinessString Zip
        {
            get {
                return zip;
            }
            set {
                zip = value;
            }
        }
        public BusinessString Country
        {
            get {
                return country;
            }
            set {
                country = value;
            }
        }
        public BusinessString PhoneNumber
        {
            get {
                return phoneNumber;
            }
            set {
                phoneNumber = value;
            }
        }
        public BusinessString FaxNumber
        {
            get {
                return faxNumber;
            }
            set {
                faxNumber = value;
            }
        }
        public BusinessString EmailAddress
        {
            get {
                return emailAddress;
            }
            set {
                emailAddress = value;
            }
        }
        public BusinessString TaxNumber
        {
            get {
                return taxNumber;
            }
            set {
                taxNumber = value;
            }
        }
        public BusinessString Code
        {
            get {
                return code;
            }
            set {
                code = value;
            }
        }
        public double VendorId
        {
            get {
                return vendorId;
            }
            set {
                vendorId = value;
            }
        }
        public BusinessId SbaVendorId
        {
            get
            {
                return sbaVendorId;
            }
            set
            {
                sbaVendorId = value;
            }
        }

        /// <summary>
        /// Picks the first non-empty value of name and then code, tested with
        /// BusinessString.IsNullOrEmpty so both null and empty values are skipped. Example: an
        /// empty name and a code of "S01" give "S01"; if both are empty the result is "&lt;Unknown
        /// Supplier&gt;".
        /// </summary>
        public override string ToString()
        {
            if(!BusinessString.IsNullOrEmpty(name))
            {
                return (string) name;
            }
            if(!BusinessString.IsNullOrEmpty(code))
            {
                return (string) code;
            }
            return "<Unknown Supplier>";
        }

        /// <summary>
        /// Empty instances rather than null let callers use any string property of a new supplier
        /// straight away. The setters still accept null, and ToString's IsNullOrEmpty checks cover
        /// that case.
        /// </summary>
        public Supplier()
        {
            this.name = new BusinessString();
            this.contactName = new BusinessString();
            this.address1 = new BusinessString();
            this.address2 = new BusinessString();
            this.city = new BusinessString();
            this.state = new BusinessString();
            this.zip = new BusinessString();
            this.country = new BusinessString();
            this.phoneNumber = new BusinessString();
            this.faxNumber = new BusinessString();
            this.emailAddress = new BusinessString();
            this.taxNumber = new BusinessString();
            this.code = new BusinessString();
            this.sbaVendorId = new BusinessId();
        }
    }
}
