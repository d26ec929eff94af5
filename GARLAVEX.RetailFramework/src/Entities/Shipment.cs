/*
 * Records one shipment. It holds the store, contact name and company, address, phone, fax and
 * email, and the transaction and order history it links to. It also holds the carrier and service,
 * the charge, tracking number, ship date and a delivered flag. Every property stores and returns
 * its field unchanged, so no value is checked or filled in from another.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class Shipment
        : Entity
    {
        #region Init/Dispose
        /// <summary>
        /// Default constructor
        /// </summary>
        public Shipment()
        {

        }
        #endregion
        #region properties and Fields

        #region StoreId

        /// <summary>
        /// StoreId, TransactionId, OrderHistoryId and ServiceId are separate identifiers. Nothing
        /// in this class checks that they refer to the same order or store.
        /// </summary>
        private BusinessId _storeId;
        /// <summary>
        /// Get/Set StoreId
        /// </summary>
        public BusinessId StoreId
        {
            get { return this._storeId; }
            set { this._storeId = value; }
        }

        #endregion

        #region Name

        /// <summary>
        /// Name and CompanyName are separate text fields, and either can be set without the other.
        /// </summary>
        private BusinessString _name;
        /// <summary>
        /// Get/Set Name
        /// </summary>
        public BusinessString Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        #endregion

        #region CompanyName

        private BusinessString _companyName;
        /// <summary>
        /// Get/Set CompanyName
        /// </summary>
        public BusinessString CompanyName
        {
            get { return this._companyName; }
            set { this._companyName = value; }
        }

        #endregion

        #region Address

        private Address _address;
        /// <summary>
        /// Get/Set Address
        /// </summary>
        public Address Address
        {
            get { return this._address; }
            set { this._address = value; }
        }

        #endregion

        #region Phone

        private Phone _phone;
        /// <summary>
        /// Get/Set Phone
        /// </summary>
        public Phone Phone
        {
            get { return this._phone; }
            set { this._phone = value; }
        }

        #endregion

        #region Fax

        /// <summary>
        /// Fax uses the same Phone type as the Phone property but is a separate field.
        /// </summary>
        private Phone _fax;
        /// <summary>
        /// Get/Set Fax
        /// </summary>
        public Phone Fax
        {
            get { return this._fax; }
            set { this._fax = value; }
        }

        #endregion

        #region EMail

        private EmailAddress _email;
        /// <summary>
        /// Get/Set EMail
        /// </summary>
        public EmailAddress EMail
        {
            get { return this._email; }
            set { this._email = value; }
        }

        #endregion

        #region TransactionId

        /// <summary>
        /// TransactionId and OrderHistoryId link to other records only by id, and no related
        /// objects are loaded here.
        /// </summary>
        private BusinessId _transactionId;
        /// <summary>
        /// Get/Set TransactionId
        /// </summary>
        public BusinessId TransactionId
        {
            get { return this._transactionId; }
            set { this._transactionId = value; }
        }

        #endregion

        #region OrderHistoryId

        private BusinessId _orderHistoryId;
        /// <summary>
        /// Get/Set OrderHistoryId
        /// </summary>
        public BusinessId OrderHistoryId
        {
            get { return this._orderHistoryId; }
            set { this._orderHistoryId = value; }
        }

        #endregion

        #region ServiceId

        /// <summary>
        /// ServiceId identifies a service, while Carrier and Service hold text. The two forms are
        /// set independently and neither is derived from the other, so they can disagree.
        /// </summary>
        private BusinessId _serviceId;
        /// <summary>
        /// Get/Set ServiceId
        /// </summary>
        public BusinessId ServiceId
        {
            get { return this._serviceId; }
            set { this._serviceId = value; }
        }

        #endregion

        #region Carrier

        private BusinessString _carrier;
        /// <summary>
        /// Get/Set Carrier
        /// </summary>
        public BusinessString Carrier
        {
            get { return this._carrier; }
            set { this._carrier = value; }
        }

        #endregion

        #region Service

        private BusinessString _service;
        /// <summary>
        /// Get/Set Service
        /// </summary>
        public BusinessString Service
        {
            get { return this._service; }
            set { this._service = value; }
        }

        #endregion

        #region Charge

        /// <summary>
        /// Charge is stored as given; it is not taken from a rate or a service here.
        /// </summary>
        private BusinessMoney _charge;
        /// <summary>
        /// Get/Set Charge
        /// </summary>
        public BusinessMoney Charge
        {
            get { return this._charge; }
            set { this._charge = value; }
        }

        #endregion

        #region TrackingNumber

        /// <summary>
        /// TrackingNumber is free text with no format check.
        /// </summary>
        private BusinessString _trackingNumber;
        /// <summary>
        /// Get/Set TrackingNumber
        /// </summary>
        public BusinessString TrackingNumber
        {
            get { return this._trackingNumber; }
            set { this._trackingNumber = value; }
        }

        #endregion

        #region ShipDate

        /// <summary>
        /// ShipDate and Delivered are independent. Delivered can be true with no ship date, and
        /// setting a ship date does not change Delivered.
        /// </summary>
        private BusinessDateTime _shipDate;
        /// <summary>
        /// Get/Set ShipDate
        /// </summary>
        public BusinessDateTime ShipDate
        {
            get { return this._shipDate; }
            set { this._shipDate = value; }
        }

        #endregion

        #region Delivered

        /// <summary>
        /// Delivered defaults to false, so a new shipment reads as not delivered until it is set.
        /// </summary>
        private bool _delivered;
        /// <summary>
        /// Is Delivered?
        /// </summary>
        public bool Delivered
        {
            get { return this._delivered; }
            set { this._delivered = value; }
        }

        #endregion
        #endregion
    }
}
