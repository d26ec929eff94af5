/*
 * Carries per-tender totals for one store and batch as settable properties over private fields,
 * derived from Entity. The amounts come as Open, Close and Shift alongside OpenForeign,
 * CloseForeign and ShiftForeign, and no property computes one value from another, so whatever
 * fills the object must keep them consistent.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// No constructor is declared, so the implicit parameterless one leaves every field at its
	/// default until set.
	/// </summary>
	public class TenderTotals : Entity
	{
		#region Declarations
		private BusinessTypes.BusinessId _storeId;
		private BusinessTypes.BusinessId _tenderId;
		private BusinessTypes.BusinessId _batchId;
		private BusinessTypes.BusinessMoney _open;
		private BusinessTypes.BusinessMoney _close;
		private BusinessTypes.BusinessMoney _shift;
		private BusinessTypes.BusinessMoney _openForeign; 
		private BusinessTypes.BusinessMoney _closeForeign;
		private BusinessTypes.BusinessMoney _shiftForeign;
		private BusinessTypes.BusinessMoney _roundingError;
		/// <summary>
		/// A plain int with no range check, so a negative or stale count is stored exactly as
		/// given.
		/// </summary>
		private int _transactionCount;
		#endregion
		
		#region Properties
		
		public BusinessTypes.BusinessId StoreId
		{
			get { return _storeId; }
			set { _storeId = value; }
		}
		
		public BusinessTypes.BusinessId TenderId
		{
			get { return _tenderId; }
			set { _tenderId = value; }
		}
		
		public BusinessTypes.BusinessId BatchId
		{
			get { return _batchId; }
			set { _batchId = value; }
		}
		
		public BusinessTypes.BusinessMoney Open
		{
			get { return _open; }
			set { _open = value; }
		}
		
		public BusinessTypes.BusinessMoney Close
		{
			get { return _close; }
			set { _close = value; }
		}
		
		public BusinessTypes.BusinessMoney Shift
		{
			get { return _shift; }
			set { _shift = value; }
		}
		
		public BusinessTypes.BusinessMoney OpenForeign
		{
			get { return _openForeign; }
			set { _openForeign = value; }
		}
		
		public BusinessTypes.BusinessMoney CloseForeign
		{
			get { return _closeForeign; }
			set { _closeForeign = value; }
		}
		
		public BusinessTypes.BusinessMoney ShiftForeign
		{
			get { return _shiftForeign; }
			set { _shiftForeign = value; }
		}
		
		/// <summary>
		/// Stored as given; nothing here derives it from the other amounts.
		/// </summary>
		public BusinessTypes.BusinessMoney RoundingError
		{
			get { return _roundingError; }
			set { _roundingError = value; }
		}
		
		public int TransactionCount
		{
			get { return _transactionCount; }
			set { _transactionCount = value; }
		}
		
		#endregion
	}
}
