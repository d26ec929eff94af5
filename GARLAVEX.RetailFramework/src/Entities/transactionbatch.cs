namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// An entity derived from Entity that holds data pertaining to a Batch.
	/// </summary>
	public class TransactionBatch : Entity
	{
		#region Declarations
		#region Identifiers
		private BusinessTypes.BusinessId _storeId;
		private BusinessTypes.BusinessId _registerId;
		#endregion
		#region Totals
		private int _status;
		private BusinessTypes.BusinessDateTime _openingTime;
		private BusinessTypes.BusinessDateTime _closingTime;
		private BusinessTypes.BusinessMoney _openingTotal;
		private BusinessTypes.BusinessMoney _closingTotal;
		private BusinessTypes.BusinessMoney _sales;
		private BusinessTypes.BusinessMoney _returns;
		private BusinessTypes.BusinessMoney _tax;
		private BusinessTypes.BusinessMoney _salesPlusTax;
		private BusinessTypes.BusinessMoney _commission;
		private BusinessTypes.BusinessMoney _paidOut;
		private BusinessTypes.BusinessMoney _dropped;
		private BusinessTypes.BusinessMoney _paidOnAccount;
		private BusinessTypes.BusinessMoney _paidToAccount;
		private int _customerCount;
		private int _noSalesCount;
		private int _abortTransactionCount;
		private BusinessTypes.BusinessMoney _totalTendered;
		private BusinessTypes.BusinessMoney _totalChange;
		private BusinessTypes.BusinessMoney _discounts;
		private BusinessTypes.BusinessMoney _costOfGoodsSold;
		private BusinessTypes.BusinessMoney _layawayPaid;
		private BusinessTypes.BusinessMoney _layawayClosed;
		private BusinessTypes.BusinessMoney _shippingCharges;
		private BusinessTypes.BusinessMoney _debitSurcharge;
		private BusinessTypes.BusinessMoney _cashBackSurcharge;
		#endregion
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		public TransactionBatch()
			: base() { }

		#region Properties
		#region Identifiers
		// Identifiers

		/// <summary>
		/// Identifies the store by primary identifier.
		/// </summary>
		public BusinessTypes.BusinessId StoreId
		{
			get { return _storeId; }
			set { _storeId = value; }
		}

		/// <summary>
		/// Identifies the register by primary identifier.
		/// </summary>
		public BusinessTypes.BusinessId RegisterId
		{
			get { return _registerId; }
			set { _registerId = value; }
		}
		#endregion

		#region Totals
		// Totals

		/// <summary>
		/// The status of the batch.
		/// </summary>
		public int Status
		{
			get { return _status; }
			set { _status = value; }
		}

		/// <summary>
		/// The date/time that the batch was opened.
		/// </summary>
		public BusinessTypes.BusinessDateTime OpeningTime
		{
			get { return _openingTime; }
			set { _openingTime = value; }
		}

		/// <summary>Date/time batch was closed.</summary>
		public BusinessTypes.BusinessDateTime ClosingTime
		{
			get { return _closingTime; }
			set { _closingTime = value; }
		}

		/// <summary>
		/// Opening batch balance.
		/// </summary>
		public BusinessTypes.BusinessMoney OpeningTotal
		{
			get { return _openingTotal; }
			set { _openingTotal = value; }
		}

		/// <summary>Closing batch balance.</summary>
		public BusinessTypes.BusinessMoney ClosingTotal
		{
			get { return _closingTotal; }
			set { _closingTotal = value; }
		}

		/// <summary>Total of all sales transactions.</summary>
		public BusinessTypes.BusinessMoney Sales
		{
			get { return _sales; }
			set { _sales = value; }
		}

		/// <summary>Total of the returns transactions.</summary>
		public BusinessTypes.BusinessMoney Returns
		{
			get { return _returns; }
			set { _returns = value; }
		}

		/// <summary>Total sales tax.</summary>
		public BusinessTypes.BusinessMoney Tax
		{
			get { return _tax; }
			set { _tax = value; }
		}

		/// <summary>Sales + Tax.</summary>
		public BusinessTypes.BusinessMoney SalesPlusTax
		{
			get { return _salesPlusTax; }
			set { _salesPlusTax = value; }
		}

		/// <summary>Commissions recorded against transactions.</summary>
		public BusinessTypes.BusinessMoney Commission
		{
			get { return _commission; }
			set { _commission = value; }
		}

		/// <summary>Total amount paid out.</summary>
		public BusinessTypes.BusinessMoney PaidOut
		{
			get { return _paidOut; }
			set { _paidOut = value; }
		}

		/// <summary>Total amount dropped during transactions.</summary>
		public BusinessTypes.BusinessMoney Dropped
		{
			get { return _dropped; }
			set { _dropped = value; }
		}

		/// <summary>Total paid on account.</summary>
		public BusinessTypes.BusinessMoney PaidOnAccount
		{
			get { return _paidOnAccount; }
			set { _paidOnAccount = value; }
		}

		/// <summary>Total paid to account.</summary>
		public BusinessTypes.BusinessMoney PaidToAccount
		{
			get { return _paidToAccount; }
			set { _paidToAccount = value; }
		}

		/// <summary>Count of unique customers.</summary>
		public int CustomerCount
		{
			get { return _customerCount; }
			set { _customerCount = value; }
		}

		/// <summary>Number of no-sale transactions.</summary>
		public int NoSalesCount
		{
			get { return _noSalesCount; }
			set { _noSalesCount = value; }
		}

		/// <summary>Number of aborted transactions.</summary>
		public int AbortTransactionCount
		{
			get { return _abortTransactionCount; }
			set { _abortTransactionCount = value; }
		}

		/// <summary>Total amount tendered.</summary>
		public BusinessTypes.BusinessMoney TotalTendered
		{
			get { return _totalTendered; }
			set { _totalTendered = value; }
		}

		/// <summary>Total amount of change given out.</summary>
		public BusinessTypes.BusinessMoney TotalChange
		{
			get { return _totalChange; }
			set { _totalChange = value; }
		}

		/// <summary>Total amount of discounts.</summary>
		public BusinessTypes.BusinessMoney Discounts
		{
			get { return _discounts; }
			set { _discounts = value; }
		}

		/// <summary>The total cost of goods sold.</summary>
		public BusinessTypes.BusinessMoney CostOfGoodsSold
		{
			get { return _costOfGoodsSold; }
			set { _costOfGoodsSold = value; }
		}

		/// <summary>The amount paid on layaways.</summary>
		public BusinessTypes.BusinessMoney LayawayPaid
		{
			get { return _layawayPaid; }
			set { _layawayPaid = value; }
		}

		/// <summary>The amount of closed layaways.</summary>
		public BusinessTypes.BusinessMoney LayawayClosed
		{
			get { return _layawayClosed; }
			set { _layawayClosed = value; }
		}

		/// <summary>The total amount received for shipping charges.</summary>
		public BusinessTypes.BusinessMoney ShippingCharges
		{
			get { return _shippingCharges; }
			set { _shippingCharges = value; }
		}

		/// <summary>The total surcharges for Debit Transactions.</summary>
		public BusinessTypes.BusinessMoney DebitSurcharge
		{
			get { return _debitSurcharge; }
			set { _debitSurcharge = value; }
		}

		/// <summary>The total surcharges for cash back.</summary>
		public BusinessTypes.BusinessMoney CashBackSurcharge
		{
			get { return _cashBackSurcharge; }
			set { _cashBackSurcharge = value; }
		}
		#endregion
		#endregion
	}
}
