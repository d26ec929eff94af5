/*
 * Holds the header of an order brought in from outside. It carries store, customer and ship-to
 * identifiers, time and type, tax and total amounts, a reference number, and shipping details.
 * Every property only stores and returns its field, so no value is checked against another or
 * derived from it.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class ImportOrder
        : Entity
    {
        #region Properties and Fields

        #region StoreId

		/// <summary>
		/// StoreId, CustomerId and ShipToId are independent identifiers. Nothing in this class
		/// requires the ship-to to belong to the customer.
		/// </summary>
		private BusinessId _storeId;
		/// <summary>
		/// Get/Set StoreId
		/// </summary>
		public BusinessId StoreId {
			get { return this._storeId; }
			set { this._storeId = value; }
		}

		#endregion

        #region Closed

		/// <summary>
		/// Closed defaults to false, so a newly built import order counts as open until a caller
		/// sets it.
		/// </summary>
		private bool _closed;
		/// <summary>
		/// If the order has been closed
		/// </summary>
		public bool Closed{
			get { return this._closed;} 
			set { this._closed = value;}
		}
 

        #endregion

        #region OrderTime

        private BusinessDateTime _orderTime;
        /// <summary>
        /// Get/Set possibly special ordering time
        /// </summary>
        public BusinessDateTime OrderTime {
            get { return this._orderTime; }
            set { this._orderTime = value; }
        }

        #endregion

        #region OrderType

        private OrderType _orderType;
        /// <summary>
        /// Get/Set OrderType
        /// </summary>
        public OrderType OrderType {
            get { return this._orderType; }
            set { this._orderType = value; }
        }

        #endregion

        #region Comment

        private BusinessString _comment;
        /// <summary>
        /// Get/Set Comment
        /// </summary>
        public BusinessString Comment {
            get { return this._comment; }
            set { this._comment = value; }
        }

        #endregion

        #region CustomerId

        private BusinessId _customerId;
        /// <summary>
        /// Get/Set CustomerId
        /// </summary>
        public BusinessId CustomerId {
            get { return this._customerId; }
            set { this._customerId = value; }
        }
        #endregion

        #region ShipToId

        private BusinessId _shipToId;
        /// <summary>
        /// Get/Set ShipToId
        /// </summary>
        public BusinessId ShipToId {
            get { return this._shipToId; }
            set { this._shipToId = value; }
        }
        #endregion

		#region IsTaxable

		/// <summary>
		/// IsTaxable defaults to false. It is independent of Tax, which is neither zeroed nor
		/// recalculated when the flag changes.
		/// </summary>
		private bool _isTaxable;
		/// <summary>
		/// Get/Set IsTaxable
		/// </summary>
		public bool IsTaxable{
			get{ return this._isTaxable;} 
			set{ this._isTaxable = value;}
		}
 
		#endregion

        #region Tax

        private BusinessMoney _tax;
        /// <summary>
        /// Tax 
        /// </summary>
        public BusinessMoney Tax
        {
            get { return this._tax; }
            set { this._tax = value; }
        }

        #endregion

        #region Total

        /// <summary>
        /// Total is stored as given rather than summed from Tax, ShippingCharge or any lines, so it
        /// can disagree with them when they are set separately.
        /// </summary>
        private BusinessMoney _total;
        /// <summary>
        /// Total 
        /// </summary>
        public BusinessMoney Total
        {
            get { return this._total; }
            set { this._total = value; }
        }

        #endregion

        #region ReferenceNumber

        /// <summary>
        /// ReferenceNumber is free text, with no uniqueness or format check in this class.
        /// </summary>
        private BusinessString _referenceNumber;
        /// <summary>
        /// Get/Set ReferenceNumber
        /// </summary>
        public BusinessString ReferenceNumber {
            get { return this._referenceNumber; }
            set { this._referenceNumber = value; }
        }

        #endregion

        #region ShippingCharge

        /// <summary>
        /// ShippingCharge holds the amount, while ShippingOverride (false by default) is a separate
        /// flag. This class does not make either one depend on the other.
        /// </summary>
        private BusinessMoney _shippingCharge;
        /// <summary>
        /// Get/Set ShippingCharge
        /// </summary>
        public BusinessMoney ShippingCharge
        {
            get { return this._shippingCharge; }
            set { this._shippingCharge = value; }
        }

        #endregion

        #region ShippingOverride

        private bool _shippingOverride;
		/// <summary>
		/// Get/Set ShippingOverride
		/// </summary>
		public bool ShippingOverride{
			get{ return this._shippingOverride;} 
			set{ this._shippingOverride = value;}
		}

		#endregion

		#region ShippingServiceId

		/// <summary>
		/// ShippingServiceId holds an identifier, while TrackingNumber and ShippingNotes are free
		/// text kept alongside it. No link between them is enforced.
		/// </summary>
		private BusinessId _shippingServiceId;
		/// <summary>
		/// Get/Set ShippingServiceId
		/// </summary>
		public BusinessId ShippingServiceId{
			get{ return this._shippingServiceId;} 
			set{ this._shippingServiceId = value;}
		}

		#endregion

		#region TrackingNumber

		private BusinessString _trackingNumber;
		/// <summary>
		/// Get/Set TrackingNumber
		/// </summary>
		public BusinessString TrackingNumber{
			get{ return this._trackingNumber;} 
			set{ this._trackingNumber = value;}
		}

		#endregion

		#region ShippingNotes
        
        /// <summary>
        /// Like the other BusinessString and BusinessId fields, this starts as null. Readers should
        /// expect null for anything the importer did not set.
        /// </summary>
        private BusinessString _shippingNotes;
		/// <summary>
		/// Get/Set ShippingNotes
		/// </summary>
		public BusinessString ShippingNotes{
			get{ return this._shippingNotes; } 
			set{ this._shippingNotes = value;}
		}

		#endregion

        #endregion
    }
}
