namespace GARLAVEX.RetailFramework.Entities
{
	#region Using directives..

	#endregion

	/// <summary>
	/// An entity derived from Entity that holds data pertaining to a Sales Transaction.
	/// </summary>
	public class SalesTransaction : Entity
	{
		#region Declaration Section
		#region Identifiers
		private BusinessTypes.BusinessId _batchId;
		private BusinessTypes.BusinessId _storeId;
		private BusinessTypes.BusinessId _customerId;
		private BusinessTypes.BusinessId _cashierId;
        private BusinessTypes.BusinessId _shipToId;
		#endregion

		private BusinessTypes.BusinessMoney _salesTotal;
		private BusinessTypes.BusinessMoney _salesTax;
		private BusinessTypes.BusinessString _comment;
		private BusinessTypes.BusinessString _reference;
		private int _status;
		private BusinessTypes.BusinessId _recallId;
		private BusinessTypes.BusinessId _recallType;
		private BusinessTypes.BusinessDateTime _time;
		private ISalesTransactionQuery _query = null;
		private BusinessTypes.BusinessId _garlavexOrderId;
        private BusinessTypes.BusinessString _productTaxGroupCode;
        private BusinessTypes.BusinessString _shippingTaxGroupCode;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		public SalesTransaction()
			: base() { }

		#region Property Section
		/// <summary>
		/// The Data Access query object for the entity.
		/// </summary>
		public ISalesTransactionQuery Query
		{
			get
			{
				if (_query == null)
				{
					_query = (this.EntityMapper as ISalesTransactionQuery);
				}
				if (_query == null)
				{
					string message = string.Format("SalesTransaction query type is not supported by the installed Application Connector");
					throw new VSFException(VSFLayer.Connector, message);
				}
				return _query;
			}
		}

		#region Identifiers
		// Identifier Properties

		/// <summary>
		/// Gets or sets the batch id.
		/// </summary>
		public BusinessTypes.BusinessId BatchId
		{
			get { return _batchId; }
			set { _batchId = value; }
		}

		/// <summary>
		/// Gets or sets the store id or location id.
		/// </summary>
		public BusinessTypes.BusinessId StoreId
		{
			get { return _storeId; }
			set { _storeId = value; }
		}

		/// <summary>
		/// Gets or sets the customer Id.
		/// </summary>
		public BusinessTypes.BusinessId CustomerId
		{
			get { return _customerId; }
			set { _customerId = value; }
		}

		/// <summary>
		/// Gets or sets the cashier Id.
		/// </summary>
		public BusinessTypes.BusinessId CashierId
		{
			get { return _cashierId; }
			set { _cashierId = value; }
		}
        
        /// <summary>
        /// Gets or sets the Ship To Id.
        /// </summary>
        public BusinessTypes.BusinessId ShipToId
        {
            get { return _shipToId; }
            set { _shipToId = value; }
        }
		#endregion

		/// <summary>
		/// Gets or sets the total amount for this transaction.
		/// </summary>
		public BusinessTypes.BusinessMoney SalesTotal
		{
			get { return _salesTotal; }
			set { _salesTotal = value; }
		}

		/// <summary>
		/// Gets or sets the sales tax total amount for this transaction.
		/// </summary>
		public BusinessTypes.BusinessMoney SalesTax
		{
			get { return _salesTax; }
			set { _salesTax = value; }
		}

		/// <summary>
		/// Gets or sets any comments associated with the transaction.
		/// </summary>
		public BusinessTypes.BusinessString Comment
		{
			get { return _comment; }
			set { _comment = value; }
		}

		/// <summary>
		/// Gets or sets the reference or receipt number associated with the transaction.
		/// </summary>
		public BusinessTypes.BusinessString Reference
		{
			get { return _reference; }
			set { _reference = value; }
		}

		/// <summary>
		/// Gets or sets the status of the transaction as defined by the Status property
		/// class.
		/// </summary>
		public int Status
		{
			get { return _status; }
			set { _status = value; }
		}

		/// <summary>
		/// Gets or sets the record id of the recalled transaction.
		/// </summary>
		public BusinessTypes.BusinessId RecallId
		{
			get { return _recallId; }
			set { _recallId = value; }
		}

		/// <summary>
		/// Gets or sets the value that identifies the type of transaction being
		/// recalled.
		/// </summary>
		public BusinessTypes.BusinessId RecallType
		{
			get { return _recallType; }
			set { _recallType = value; }
		}

		/// <summary>
		/// Gets or sets the date/time the transaction occurred.
		/// </summary>
		public BusinessTypes.BusinessDateTime Time
		{
			get { return _time; }
			set { _time = value; }
		}

		/// <summary>
		/// Gets or sets the GARLAVEX Order Id
		/// </summary>
		public BusinessTypes.BusinessId GarlavexOrderId
		{
			get { return _garlavexOrderId; }
			set { _garlavexOrderId = value; }
		}

        /// <summary>
        /// Gets or sets the Product Tax Group Id
        /// </summary>
        public BusinessTypes.BusinessString ProductTaxGroupCode
        {
            get { return _productTaxGroupCode; }
            set { _productTaxGroupCode = value; }
        }

        /// <summary>
        /// Gets or sets the Shipping Tax Group Id
        /// </summary>
        public BusinessTypes.BusinessString ShippingTaxGroupCode
        {
            get { return _shippingTaxGroupCode; }
            set { _shippingTaxGroupCode = value; }
        }
		#endregion
	}
}
