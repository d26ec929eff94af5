/*
 * Holds one order line: product identity, pricing, quantities, tax, discount and delivery data,
 * most of it as plain get/set fields. Product identity values (ProductId, ProductGarlavexId,
 * LookupCode, ProductGlobalId) and Weight fall back to a Product that OrderProduct loads on demand
 * through BusinessRegistry.Factory and caches in _product. Discount reason data works the same
 * way: an id or code is stored, and DiscountReason loads and caches the ReasonCode when first
 * read. Setting LookupCode or ProductId clears the cached product, and setting DiscountReasonId or
 * DiscountReasonCode clears the cached reason, so the next read reloads from the new key.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public class OrderLine : Entity 
	{
		BusinessId		    _orderId		= null;
        BusinessId          _productId      = null;
        BusinessId          _productGarlavexId   = null;
        BusinessString      _productGlobalId= null;
        BusinessString      _lookupCode		= null;
        BusinessString      _serialNumber	= null;
        BusinessString      _license		= null;
        BusinessMoney       _price			= null;
        private PriceSource _priceSource = PriceSource.Base;
        BusinessMoney       _cost			= null;
        BusinessMoney       _fullPrice		= null;
        BusinessMoney       _tax			= null;
        BusinessString      _description	= null;
        BusinessString      _comment		= null;
        BusinessQuantity    _quantityReceived = null;
        BusinessQuantity    _quantityOrdered = null;
        bool                _isTaxable		= false;
		BusinessId			_discountRuleId	= null;
		ReasonCode			_discountReason	= null;
        BusinessId _discountReasonId = null;
        BusinessString _discountReasonCode = null;
		DeliveryReceiver	_receiver		= null;
		int					_priceLevel		= 0;
		int					_packageNumber		= 0;
		Product				_product		= null;
		BusinessId			_couponGarlavexId    = null;
        BusinessQuantity    _weight			= null;

		Discount			_discountApplied = null;
		int					_countedTowardReasonId	= 0;
		BusinessMoney		_discountAmount = null;
		BusinessMoney		_orderDiscountAmount = null;

        BusinessMoney overrideAmount = null;

        string              _key            = null;
		DiscountSource		_discountSource = DiscountSource.None;
		public OrderLine() : base()
		{
		}

		#region properties

		/// <summary>
		/// Reads the _discountReason field rather than the DiscountReason property, so this check
		/// never triggers a factory load. A line with only DiscountAmount or OrderDiscountAmount
		/// set reads as not discounted; one of the reason fields or DiscountApplied must be set.
		/// </summary>
		public bool IsDiscounted
		{
			get 
			{
				return _discountReason != null || !BusinessId.IsNull(_discountReasonId) || !BusinessString.IsNullOrEmpty(_discountReasonCode) || DiscountApplied != null;
			}
		}

        public BusinessId OrderId
        {
            get { return _orderId; }
            set { _orderId = value; }
        }

        /// <summary>
        /// Read-only; there is no setter, so callers change the product only through LookupCode or
        /// ProductId. A null result is never cached, so each read with no match repeats both
        /// factory calls.
        /// </summary>
        public Product OrderProduct
        {
            get 
            {
                Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get OrderProduct", "");
                if (_product == null)
                {
                    Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Verbose, "OrderLine.Get OrderProduct", "_productId - LookupCode {0}, ProductId {1}", _lookupCode, _productId);
                    // The lookup code takes priority. When both a lookup code and a product id are
                    // stored, the product is loaded by lookup code, and the id is tried only if
                    // that load returns null.
                    if (!BusinessString.IsNullOrEmpty(_lookupCode))
                    {
                        _product = BusinessRegistry.Factory.LoadByDomainId<Product>(_lookupCode);
                        Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Verbose, "OrderLine.Get OrderProduct", "{0} by _lookupCode", _product == null ? "Failed" : "Loaded");
                    }
                    // _product is still null here either because no lookup code was stored or
                    // because loading by it found nothing.
                    if (_product == null && !BusinessId.IsNull(_productId))
                    {
                        _product = BusinessRegistry.Factory.Load<Product>(_productId);
                        Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Verbose, "OrderLine.Get OrderProduct", "{0} by _productId", _product == null ? "Failed" : "Loaded");
                    }
                }
                return _product;
            }
        }
        /// <summary>
        /// A stored id always wins, even if it differs from the loaded product's Id. Otherwise the
        /// id comes from OrderProduct, which may load the product. Returns null rather than
        /// BusinessId.Null when neither source has a value.
        /// </summary>
        public BusinessId ProductId
        {
            get 
            {
                Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get ProductId", "");
                if (!BusinessId.IsNull(_productId))
                {
                    Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get ProductId", "Returning {0} by _productId", _productId);
                    return _productId;
                }
                // With _productId null at this point, OrderProduct can load only by lookup code,
                // since its id fallback needs a non-null id.
                if (OrderProduct != null)
                {
                    Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get ProductId", "Returning {0} by OrderProduct.Id", OrderProduct.Id);
                    return OrderProduct.Id;
                }
                Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get ProductId", "Returning null", _productId);
                return null;
            }
            set 
            {
                Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Set ProductId", "_productId = {0}, _product = null", value);
                // Clearing _product makes the next OrderProduct read reload. If a lookup code is
                // also stored, that reload still tries the lookup code first, so a new id alone
                // does not switch the product.
                _productId = value; 
                _product = null; 
            }
        }
        
        /// <summary>
        /// A stored value wins; otherwise it comes from the loaded product's GarlavexId. The setter
        /// leaves _product cached because OrderProduct never loads by this id.
        /// </summary>
        public BusinessId ProductGarlavexId
        {
            get 
            {
                Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get ProductGarlavexId", "");
                if (!BusinessId.IsNull(_productGarlavexId))
                {
                    Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get ProductGarlavexId", "Returning {0} by _productGarlavexId", _productGarlavexId);
                    return _productGarlavexId;
                }
                if (OrderProduct != null)
                {
                    Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get ProductGarlavexId", "Returning {0} by OrderProduct.GarlavexId", OrderProduct.GarlavexId);
                    return OrderProduct.GarlavexId;
                }
                Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get ProductGarlavexId", "Returning null", _productId);
                return null;
            }
            set 
            {
                Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Set ProductGarlavexId", "_productGarlavexId = {0}", value);
                _productGarlavexId = value;
            }
        }
        
        /// <summary>
        /// A stored lookup code wins; otherwise it comes from the loaded product. In that case the
        /// product can have been loaded only by _productId, because an empty _lookupCode skips the
        /// lookup-code load.
        /// </summary>
        public BusinessString LookupCode
        {
            get
            {
                Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get LookupCode", "");
                if (!BusinessString.IsNullOrEmpty(_lookupCode))
                {
                    Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get LookupCode", "Returning {0} by _lookupCode", _lookupCode);
                    return _lookupCode;
                }
                if (OrderProduct != null)
                {
                    Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get LookupCode", "Returning {0} by OrderProduct.LookupCode", OrderProduct.LookupCode);
                    return OrderProduct.LookupCode;
                }
                Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Get LookupCode", "Returning null", _productId);
                return null;
            }
            set
            {
                Logging.Logger.LogTrace(Logging.LogCategory.Entity_OrderLine, Logging.LogTraceLevel.Debug, "OrderLine.Set LookupCode", "__lookupCode = {0}, _product = null", value);
                // Clearing _product forces the next OrderProduct read to load by the new code.
                _lookupCode = value; 
                _product = null; 
            }
        }
        
        /// <summary>
        /// Same fallback as ProductGarlavexId, without trace logging. The setter does not clear
        /// _product.
        /// </summary>
        public BusinessString ProductGlobalId
        {
            get
            {
                if (!BusinessString.IsNullOrEmpty(_productGlobalId))
                    return _productGlobalId;
                if (OrderProduct != null)
                    return OrderProduct.GlobalId;
                return null;
            }
            set { _productGlobalId = value; }
        }

        public BusinessString SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        public BusinessString License
        {
            get { return _license; }
            set { _license = value; }
        }

        /// <summary>
        /// Price, Cost, FullPrice, Tax, DiscountAmount, OrderDiscountAmount and OverrideAmount are
        /// stored independently. No property here derives one amount from another or keeps them
        /// consistent.
        /// </summary>
        public BusinessMoney Price
        {
            get { return _price; }
            set { _price = value; }
        }

        public PriceSource PriceSource
        {
            get { return _priceSource; }
            set { _priceSource = value; }
        }

        public BusinessMoney Cost
        {
            get { return _cost; }
            set { _cost = value; }
        }

        public BusinessMoney FullPrice
        {
            get { return _fullPrice; }
            set { _fullPrice = value; }
        }

        public BusinessString Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public BusinessString Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        /// <summary>
        /// No check ties QuantityReceived to QuantityOrdered; either can be null.
        /// </summary>
        public BusinessQuantity QuantityOrdered
        {
            get { return _quantityOrdered; }
            set { _quantityOrdered = value; }
        }
        public BusinessQuantity QuantityReceived
        {
            get { return _quantityReceived; }
            set { _quantityReceived = value; }
        }

        public bool IsTaxable
        {
            get { return _isTaxable; }
            set { _isTaxable = value; }
        }

		public BusinessId DiscountRuleId
		{
			get { return _discountRuleId; }
			set { _discountRuleId = value; }
		}

        /// <summary>
        /// A stored id wins; otherwise the id comes from the DiscountReason getter, which tries the
        /// stored code first. For example, if only a code is stored, reading this property loads
        /// the ReasonCode by that code and returns its Id.
        /// </summary>
        public BusinessId DiscountReasonId
        {
            get 
            {
                if (!BusinessId.IsNull(_discountReasonId))
                    return _discountReasonId;
                if (DiscountReason != null)
                    return DiscountReason.Id;
                return null;
            }
            set
            {
                // Clearing the cached reason makes DiscountReason reload by the stored code or
                // this new id on its next read.
                _discountReasonId = value;
                _discountReason = null;
            }
        }
        /// <summary>
        /// Same pattern as DiscountReasonId: a stored code wins, and otherwise the code comes from
        /// the lazily loaded ReasonCode.
        /// </summary>
        public BusinessString DiscountReasonCode
        {
            get
            {
                if (!BusinessString.IsNullOrEmpty(_discountReasonCode))
                    return _discountReasonCode;
                if (DiscountReason != null)
                    return DiscountReason.Code;
                return null;
            }
            set
            {
                _discountReasonCode = value;
                _discountReason = null;
            }
        }
        /// <summary>
        /// Mirrors OrderProduct. It loads by code first, then by id if that fails, and caches only
        /// a non-null result.
        /// </summary>
        public ReasonCode DiscountReason
        {
            get
            {
                if (_discountReason == null)
                {
                    if (!BusinessString.IsNullOrEmpty(_discountReasonCode))
                    {
                        _discountReason = BusinessRegistry.Factory.LoadByDomainId<ReasonCode>(_discountReasonCode);
                    }
                    if (_discountReason == null && !BusinessId.IsNull(_discountReasonId))
                    {
                        _discountReason = BusinessRegistry.Factory.Load<ReasonCode>(_discountReasonId);
                    }
                }
                return _discountReason;
            }
            // Assigning a reason does not update _discountReasonId or _discountReasonCode, and
            // stored values win in those getters. For example, with id 7 stored, assigning a
            // reason whose Id is 9 still leaves DiscountReasonId returning 7.
            set { _discountReason = value; }
        }

		public BusinessId CouponGarlavexId
		{
			get { return _couponGarlavexId; }
			set { _couponGarlavexId = value; }
		}
        public BusinessMoney Tax
        {
            get { return _tax; }
            set { _tax = value; }
        }

		public DeliveryReceiver Receiver
		{
			get { return _receiver; }
			set { _receiver = value; }
		}

		public BusinessMoney DiscountAmount
		{
			get { return _discountAmount; }
			set { _discountAmount = value; }
		}

		public BusinessMoney OrderDiscountAmount
		{
			get { return _orderDiscountAmount; }
			set { _orderDiscountAmount = value; }
		}

        public BusinessMoney OverrideAmount
        {
            get { return overrideAmount; }
            set { overrideAmount = value; }
        }

        /// <summary>
        /// The weight is built from the product's Weight on first read and then cached. A later
        /// ProductId or LookupCode change does not refresh it unless Weight is set to null. If no
        /// product loads, it stays null and each read tries the load again.
        /// </summary>
        public BusinessQuantity Weight
        {
            get
            {
                if (_weight == null && OrderProduct != null)
                    _weight = new BusinessQuantity(OrderProduct.Weight);
                return _weight; 
            }
            set { _weight = value; }
        }

        public int PriceLevel
        {
            get { return _priceLevel; }
            set { _priceLevel = value; }
        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

		/// <summary>
		/// A non-null value here is enough to make IsDiscounted true.
		/// </summary>
		public Discount DiscountApplied
		{
			get { return _discountApplied; }
			set { _discountApplied = value; }
		}

		public int CountedTowardReasonId
		{
			get { return _countedTowardReasonId; }
			set { _countedTowardReasonId = value; }
		}

		public int PackageNumber
		{
			get { return _packageNumber; }
			set { _packageNumber = value; }
		}

		public DiscountSource DiscountSource
		{
			get { return _discountSource; }
			set { _discountSource = value; }
		}
        #endregion

    }
}
