/*
 * Records one tendering against a payment: approval, capture, cancellation and credit flags,
 * amount in and refund, store, batch, transaction, payment and order history ids, a description
 * and payment info. Amount is derived as amount in minus refund, and AmountForeign and
 * RoundingAmount follow fixed rules. The tender can be given as an id, a code or a loaded Tender;
 * TenderId and TenderCode fall back to Tender, which is loaded lazily through
 * BusinessRegistry.Factory.
 */
using System.ComponentModel;

using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class TenderEntry : Entity
	{

        /// <summary>
        /// The four status flags all start false and are independent; setting one does not change
        /// the others.
        /// </summary>
        bool _approved = false;
        bool _captured = false;
        bool _cancelled = false;
        bool _credited = false;

		public bool Approved
		{
			get { return this._approved; }
			set { this._approved = value; }
		}

		public bool Captured
		{
			get { return this._captured; }
			set { this._captured = value; }
		}

		public bool Cancelled
		{
			get { return this._cancelled; }
			set { this._cancelled = value; }
		}

		public bool Credited
		{
			get { return this._credited; }
			set { this._credited = value; }
		}

        private BusinessMoney _amountIn;
        public BusinessMoney AmountIn
        {
            get { return this._amountIn; }
            set { this._amountIn = value; }
        }

        private BusinessMoney _refund;
        public BusinessMoney Refund
        {
            get { return this._refund; }
            set { this._refund = value; }
        }
        
		/// <summary>
		/// The net amount tendered
		/// </summary>
		public BusinessMoney Amount
		{
			// Computed on each read from the current fields, so for AmountIn 50.00 and Refund
			// 20.00 it returns 30.00; no result is stored.
			get
			{
				return (this._amountIn - this._refund);
			}
		}

		/// <summary>
		/// The value of the tendering in foreign currency; currently the same as Amount.
		/// </summary>
		public BusinessMoney AmountForeign
		{
            get
            {
                // Returns Amount unchanged, so it follows any change to AmountIn or Refund.
                return this.Amount;
            }
        }

		/// <summary>
		/// The rounding amount of the tendering; currently always zero.
		/// </summary>
		public BusinessMoney RoundingAmount
		{
			// Builds a new zero BusinessMoney on every read, so each caller gets its own instance.
			get { return new BusinessMoney(0); }
		}

        BusinessId batchId;
        BusinessId storeId;
        BusinessId transactionId;
        BusinessId paymentId;
        BusinessString description;
        BusinessId orderHistoryId;
        PaymentInfo paymentInfo;
        BusinessMoney amountForeign;

        BusinessId _tenderId;
        BusinessString _tenderCode;
        Tender _tender;

        public BusinessId TenderId
        {
            get
            {
                if (!BusinessType.IsNull(this._tenderId))
                {
                    return _tenderId;
                }
                else if (this.Tender != null)
                {
                    return this.Tender.Id;
                }
                return null;
            }
            // Setting the id drops the cached Tender, so the next read reloads, with the id taking
            // priority over a stored code.
            set
            {
                this._tenderId = value;
                _tender = null;
            }
        }

        public BusinessString TenderCode
        {
            get
            {
                if (!BusinessString.IsNullOrEmpty(this._tenderCode))
                {
                    return _tenderCode;
                }
                else if (this.Tender != null)
                {
                    return this.Tender.Code;
                }
                return null;
            }
            set
            {
                this._tenderCode = value;
                _tender = null;
            }
        }

        /// <summary>
        /// Loads by id first and by code only when no id is stored; a null result is not cached, so
        /// reads retry. Unlike the PaymentTransaction setter, this setter keeps the stored id and
        /// code, so TenderId and TenderCode keep returning those over the assigned Tender's values.
        /// </summary>
        public Tender Tender
        {
            get
            {

                if (_tender == null)
                {

                    if (!BusinessType.IsNull(this._tenderId))
                    {
                        _tender = BusinessRegistry.Factory.Load<Tender>(this._tenderId);
                    }

                    else if (!BusinessString.IsNullOrEmpty(this._tenderCode))
                    {
                        _tender = BusinessRegistry.Factory.LoadByDomainId<Tender>(this._tenderCode);
                    }
                }
                return _tender;
            }
            set { _tender = value; }
        }



        public BusinessId StoreId
        {
            get { return this.storeId; }
            set { this.storeId = value; }
        }

        public BusinessId BatchId
        {
            get { return this.batchId; }
            set { this.batchId = value; }
        }

        public BusinessId TransactionId
        {
            get { return this.transactionId; }
            set { this.transactionId = value; }
        }

        public BusinessId PaymentId
        {
            get { return this.paymentId; }
            set { this.paymentId = value; }
        }

        public BusinessString Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        public BusinessId OrderHistoryId
        {
            get { return this.orderHistoryId; }
            set { this.orderHistoryId = value; }
        }

        public PaymentInfo PaymentInfo
        {
            get { return this.paymentInfo; }
            set { this.paymentInfo = value; }
        }


        /// <summary>
        /// Adds no setup; the status flags keep their false initial values.
        /// </summary>
        public TenderEntry()
		{
		}

        
    }
}
