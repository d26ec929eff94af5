/*
 * Holds one journal record as a plain data carrier derived from Entity: each property reads and
 * writes its own private field directly, with no validation, defaulting or cross-field rules, so
 * any consistency between the store, cashier, customer, batch and reference identifiers must come
 * from the code that fills it.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public class Journal : Entity
	{
		private BusinessTypes.BusinessId _storeId;
		private BusinessTypes.BusinessDateTime _time;
		private BusinessTypes.BusinessId _transactionType;
		private BusinessTypes.BusinessId _referenceId;
		private BusinessTypes.BusinessId _cashierId;
		private BusinessTypes.BusinessId _customerId;
		private BusinessTypes.BusinessId _orderHistoryId;
		private BusinessTypes.BusinessId _batchId;

		/// <summary>
		/// Adds nothing to the base constructor, so every field starts at its type's default until
		/// a caller sets it.
		/// </summary>
		public Journal()
			: base() { }

		public BusinessTypes.BusinessId StoreId
		{
			get { return _storeId; }
			set { _storeId = value; }
		}

		public BusinessTypes.BusinessDateTime Time
		{
			get { return _time; }
			set { _time = value; }
		}

		public BusinessTypes.BusinessId TransactionType
		{
			get { return _transactionType; }
			set { _transactionType = value; }
		}

		public BusinessTypes.BusinessId ReferenceId
		{
			get { return _referenceId; }
			set { _referenceId = value; }
		}

		public BusinessTypes.BusinessId CashierId
		{
			get { return _cashierId; }
			set { _cashierId = value; }
		}

		public BusinessTypes.BusinessId CustomerId
		{
			get { return _customerId; }
			set { _customerId = value; }
		}

		public BusinessTypes.BusinessId OrderHistoryId
		{
			get { return _orderHistoryId; }
			set { _orderHistoryId = value; }
		}

		public BusinessTypes.BusinessId BatchId
		{
			get { return _batchId; }
			set { _batchId = value; }
		}
	}
}
