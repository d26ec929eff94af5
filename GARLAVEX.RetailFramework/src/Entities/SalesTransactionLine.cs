namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// The entity that holds data pertaining to a Sales Transaction Line.
	/// </summary>
	public class SalesTransactionLine : Entity
	{
		#region Declarations
		private BusinessTypes.BusinessId _transactionId;
		private BusinessTypes.BusinessId _storeId;
		private BusinessTypes.BusinessId _productId;
		private BusinessTypes.BusinessId _salesRepId;
		private BusinessTypes.BusinessString _comment;
		private BusinessTypes.BusinessMoney _price; 
		private BusinessTypes.BusinessMoney _fullPrice;
		private BusinessTypes.BusinessMoney _cost;
		private BusinessTypes.BusinessMoney _commission;
		private double _quantity;
		private BusinessTypes.BusinessMoney _salesTax;
		private bool _isTaxable;
		private PriceSource _priceSource;
		private BusinessTypes.BusinessId _discountReasonId;
		private BusinessTypes.BusinessId _returnReasonId;
		private BusinessTypes.BusinessId _taxChangeReasonId;
		private BusinessTypes.BusinessId _quantityDiscountId;
		private BusinessTypes.BusinessId _detailId;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		public SalesTransactionLine() { 
			PriceSource = PriceSource.Base;
		}

		#region Properties
		/// <summary>
		/// Transaction id that this line is a part of.
		/// </summary>
		public BusinessTypes.BusinessId TransactionId
		{
			get { return _transactionId; }
			set { _transactionId = value; }
		}

		/// <summary>
		/// Identifies the store by primary identifier.
		/// </summary>
		public BusinessTypes.BusinessId StoreId
		{
			get { return _storeId; }
			set { _storeId = value; }
		}

		/// <summary>
		/// Identifies the product within this transaction line.
		/// </summary>
		public BusinessTypes.BusinessId ProductId
		{
			get { return _productId; }
			set { _productId = value; }
		}

		/// <summary>
		/// Identifies the salesRep for this product.
		/// </summary>
		public BusinessTypes.BusinessId SalesRepId
		{
			get { return _salesRepId; }
			set { _salesRepId = value; }
		}

		/// <summary>
		/// Any comments that the user may have typed into the transaction line.
		/// </summary>
		public BusinessTypes.BusinessString Comment
		{
			get { return _comment; }
			set { _comment = value; }
		}

		/// <summary>
		/// The actual price at which to sell this item for.  This also takes into account any
		/// discounts that have been applied to it.
		/// </summary>
		public BusinessTypes.BusinessMoney Price
		{
			get { return _price; }
			set { _price = value; }
		}

		/// <summary>
		/// The full price of a line, before discounts.
		/// </summary>
		public BusinessTypes.BusinessMoney FullPrice
		{
			get { return _fullPrice; }
			set { _fullPrice = value; }
		}

		/// <summary>
		/// The item's cost.
		/// </summary>
		public BusinessTypes.BusinessMoney Cost
		{
			get { return _cost; }
			set { _cost = value; }
		}

		/// <summary>
		/// Commissions to incur by sales rep.
		/// </summary>
		public BusinessTypes.BusinessMoney Commission
		{
			get { return _commission; }
			set { _commission = value; }
		}

		/// <summary>
		/// Holds the number of items.
		/// </summary>
		public double Quantity
		{
			get { return _quantity; }
			set { _quantity = value; }
		}

		/// <summary>
		/// Tax associated with this transaction.
		/// </summary>
		public BusinessTypes.BusinessMoney SalesTax
		{
			get { return _salesTax; }
			set { _salesTax = value; }
		}

		/// <summary>
		/// Notification of Taxable Status of a Transaction Line
		/// </summary>
		public bool IsTaxable
		{
			get { return _isTaxable; }
			set { _isTaxable = value; }
		}

		/// <summary>
		/// Identifies source of price.
		/// </summary>
		public PriceSource PriceSource
		{
			get { return _priceSource; }
			set { _priceSource = value; }
		}
		
		/// <summary>
		/// Detail Id which will reflect as parent transaction line related to Advanced Bundle Product Id.
		/// </summary>
		public BusinessTypes.BusinessId DetailId
		{
			get { return _detailId; }
			set { _detailId = value; }
		}
		
		/// <summary>
		/// The discount reason that caused the discount.
		/// </summary>
		public BusinessTypes.BusinessId DiscountReasonId
		{
			get { return _discountReasonId; }
			set { _discountReasonId = value; }
		}

		/// <summary>
		/// The return reason that caused the return.
		/// </summary>
		public BusinessTypes.BusinessId ReturnReasonId
		{
			get { return _returnReasonId; }
			set { _returnReasonId = value; }
		}

		/// <summary>
		/// The tax change reason that caused the tax amount to change.
		/// </summary>
		public BusinessTypes.BusinessId TaxChangeReasonId
		{
			get { return _taxChangeReasonId; }
			set { _taxChangeReasonId = value; }
		}

		/// <summary>
		/// The quantity discount reason that caused the discount.
		/// </summary>
		public BusinessTypes.BusinessId QuantityDiscountId
		{
			get { return _quantityDiscountId; }
			set { _quantityDiscountId = value; }
		}
		#endregion
	}
}
