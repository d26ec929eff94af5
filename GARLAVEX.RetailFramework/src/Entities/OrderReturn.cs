/*
 * Records one return against an order: refund and tax totals, discount, reference number and date,
 * plus collections of returned products, refunds and package returns. The reason can be given as
 * an id, a code or a loaded ReasonCode. The id and code getters fall back to the loaded object,
 * and Reason loads it lazily through BusinessRegistry.Factory from whichever key is set, then
 * caches it.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public class OrderReturn : Entity
	{
		private BusinessId		_orderId;
		private BusinessMoney	_refundTotal;
		private BusinessMoney _refundTax;
		private BusinessDateTime _returnDate;
		private BusinessString	_referenceNumber;
		private EntityCollection _returnedProducts;
		private EntityCollection _refunds;
        private EntityCollection _packageReturns;
        private BusinessMoney _discountAmount;
        private ReasonCode _reason;
        private BusinessId _reasonId;
        private BusinessString _reasonCode;

		/// <summary>
		/// The three collections start empty rather than null, so callers can add to them at once;
		/// their setters still accept null.
		/// </summary>
		public OrderReturn()
		{
			this._returnedProducts = new EntityCollection();
			this._refunds = new EntityCollection();
            this._packageReturns = new EntityCollection();
		}

		public BusinessId OrderId
		{
			get { return _orderId; }
			set { _orderId = value; }
		}

		public BusinessMoney RefundTotal
		{
			get { return _refundTotal; }
			set { _refundTotal = value; }
		}

		public BusinessMoney RefundTax
		{
			get { return this._refundTax; }
			set { this._refundTax = value; }
		}

		public BusinessString ReferenceNumber
		{
			get { return _referenceNumber; }
			set { _referenceNumber = value; }
		}

		public BusinessDateTime ReturnDate
		{
			get { return _returnDate; }
			set	{ _returnDate = value; }
		}

		public EntityCollection ReturnedProducts
		{
			get { return _returnedProducts; }
			set	{ _returnedProducts = value; }
		}

		public EntityCollection Refunds
		{
			get { return _refunds; }
			set { _refunds = value;	}
		}

        public EntityCollection PackageReturns
        {
            get { return _packageReturns; }
            set { _packageReturns = value; }
        }

        public BusinessMoney DiscountAmount
        {
            get { return this._discountAmount; }
            set { this._discountAmount = value; }
        }

        public BusinessId ReasonId
        {
            get
            {
                if (!BusinessType.IsNull(this._reasonId))
                    return this._reasonId;
                else if (this.Reason != null)
                    return this.Reason.Id;
                return null;
            }
            // Assigning an id drops the cached ReasonCode, so the next Reason read reloads from
            // the current keys, where a stored id takes priority over a stored code.
            set { this._reasonId = value; _reason = null; }
        }

        public BusinessString ReasonCode
        {
            get
            {
                if (!BusinessString.IsNullOrEmpty(this._reasonCode))
                    return this._reasonCode;
                else if (this.Reason != null)
                    return this.Reason.Code;
                return null;
            }
            set { this._reasonCode = value; _reason = null; }
        }

        /// <summary>
        /// Loads only when nothing is cached. The id is tried first and the code only if no id is
        /// stored, so with both set the code is ignored. A null load result is not cached, so each
        /// read retries. The setter stores the object but keeps any stored id and code, and
        /// ReasonId and ReasonCode keep returning those stored values over the new object's.
        /// </summary>
        public ReasonCode Reason
        {
            get
            {
                if (this._reason == null)
                {
                    if (!BusinessType.IsNull(this._reasonId))
                        this._reason = BusinessRegistry.Factory.Load<ReasonCode>(this._reasonId);
                    else if (!BusinessString.IsNullOrEmpty(this._reasonCode))
                        this._reason = BusinessRegistry.Factory.LoadByDomainId<ReasonCode>(this._reasonCode);
                }
                return _reason;
            }
            set { _reason = value; }
        }
    }
}
