using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{ 
    [DTO(typeof(SalesOrderDTO), "SalesOrder", "SalesOrders")]
	public class SalesOrder : Order
	{
        #region Data
        protected static IOrderQuery query = null;

		/// <summary>Date Purchase Order Received</summary>
		protected	BusinessDateTime	datePOReceived;

		/// <summary>Reference Associated with the Purchase Order of the Customer</summary>
		protected	BusinessString		customerPOReference;

		/// <summary>Settings for how to process the order.</summary>
		/// <remarks>
		/// Such things as the delivery options to use, backorder quantities, etc.
		/// <see cref="OrderFlags"/>
		/// </remarks>
		protected		OrderFlags			orderFlags;
		protected		bool				markedPaid;
		protected		int					pickupSiteGarlavexId;

		/// <summary>Collection of Return entities associated with this order.</summary>
		/// <seealso cref="GARLAVEX.RetailFramework.Entities.EntityCollection"/>
		/// <remarks>
		/// Having this collection on the SalesOrder entity makes it easier to deal with the 
		/// overall Orders Returns.
		/// </remarks>
		protected		EntityCollection	_returns;

		/// <summary>Collection of PaymentTransaction associated with this order.</summary>
		/// <seealso cref="GARLAVEX.RetailFramework.Entities.EntityCollection"/>
		protected		EntityCollection	_paymentTransactions;

		protected		bool				_orderDeleted;

		protected		OrderInfo			_orderInfo;

		protected		bool				_exportOrder;

		protected		decimal				_taxRate;

		protected		bool				_isGift;
        #endregion
        #region Properties

        public IOrderQuery Query
        {
            get
            {
                if (query == null)
                {
                    query = EntityMapper as IOrderQuery;
                }
                if (query == null)
                {
                    string message = string.Format("Order query type is not supported by the installed Application Connector");
                    throw new System.Exception(message);
                }
                return query;
            }
        }

		#endregion

        #region Constructors
        public SalesOrder()
            : base(OrderType.SalesOrder)
		{
			_returns = new EntityCollection();
			_paymentTransactions = new EntityCollection();
			_orderInfo = new OrderInfo();
			_exportOrder = false;
        }

        #endregion 

		#region Methods
        #endregion

		#region Properties

		public int PickupSiteGarlavexId
		{
			get { return this.pickupSiteGarlavexId; }
			set { this.pickupSiteGarlavexId = value; }
		}

		public OrderFlags OrderFlags
		{
			get { return this.orderFlags; }
			set { this.orderFlags = value; }
		}

		public bool MarkedPaid
		{
			get { return this.markedPaid; }
			set { this.markedPaid = value; }
		}

		public BusinessDateTime DatePOReceived
		{
			get
			{
				return this.datePOReceived;
			}
			set
			{
				this.datePOReceived = value;
			}
		}

		public BusinessString CustomerPOReference
		{
			get
			{
				return this.customerPOReference;
			}
			set
			{
				this.customerPOReference = value;
			}
		}

		public DeliveryReceiver Recipient
		{
			get { return base.Receiver; }
			set { base.Receiver = value; }
		}

		/// <summary>
		/// When no Receiver is set, returns a new one built from the Purchaser.
		/// </summary>
		public override DeliveryReceiver Receiver
		{
			get 
			{
				if (base.Receiver == null && Purchaser != null)
				{
					DeliveryReceiver receiver = new DeliveryReceiver(Purchaser);
					return receiver;
				}
				return base.Receiver;
			}
			set { base.Receiver = value; }
		}

		/// <summary>
		/// Collection of Returns associated with this Order.
		/// </summary>
		/// <remarks>
		/// Having this collection on the SalesOrder entity makes it easier to deal with the 
		/// overall Orders Returns.
		/// <seealso cref="GARLAVEX.RetailFramework.Entities.Return"/>
		/// </remarks>
		public EntityCollection Returns
		{
			get { return _returns; }
			set { _returns = value; }
		}

		/// <summary>
		/// Collection of PaymentTransactions associated with this Order.
		/// </summary>
		/// <seealso cref="GARLAVEX.RetailFramework.Entities.PaymentTransaction"/>
		public EntityCollection PaymentTransactions
		{
			get { return _paymentTransactions; }
			set { _paymentTransactions = value; }
		}

		/// <summary>
		/// Determines if this SalesOrder entity has been deleted from the database.
		/// </summary>
		public bool OrderDeleted
		{
			get { return _orderDeleted; }
			set { _orderDeleted = value; }
		}

		public OrderInfo Info
		{
			get { return _orderInfo; }
			set { _orderInfo = value; }
		}

		public bool ExportOrder
		{
			get { return _exportOrder; }
			set { _exportOrder = value; }
		}

		public decimal TaxRate
		{
			get { return _taxRate; }
			set { _taxRate = value; }
		}

		public bool IsGift
		{
			get { return _isGift; }
			set { _isGift = value; }
		}

		#endregion
	}
}
