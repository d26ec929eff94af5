/*
 * Describes one refund on an order: the return and payment it relates to, the amount, whether it
 * is confirmed, and the tender used. The tender can be given by id, by code or as an object.
 * TenderId and TenderCode return their stored value when set and otherwise read it from Tender,
 * which loads lazily through BusinessRegistry.Factory and caches the result.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Order Refund Entity
    /// </summary>
    public class OrderRefund
        : Entity
    {
        #region Init/Dispose

        /// <summary>
        /// Default constructor
        /// </summary>
        public OrderRefund()
        {
        }
        #endregion
        #region Properties and Fields

        #region ReturnId

        private BusinessId _returnId;
        /// <summary>
        /// Get/Set ReturnId
        /// </summary>
        public BusinessId ReturnId
        {
            get { return this._returnId; }
            set { this._returnId = value; }
        }

        #endregion
        #region RefundAmount

        private BusinessMoney _refundAmount;
        /// <summary>
        /// Get/Set RefundAmount
        /// </summary>
        public BusinessMoney RefundAmount
        {
            get { return this._refundAmount; }
            set { this._refundAmount = value; }
        }
        #endregion
        #region PaymentId

        private BusinessId _paymentId;
        /// <summary>
        /// Get/Set PaymentId
        /// </summary>
        public BusinessId PaymentId
        {
            get { return this._paymentId; }
            set { this._paymentId = value; }
        }

        #endregion
        #region Confirmed

        /// <summary>
        /// Confirmed defaults to false, so a new refund is unconfirmed until it is set.
        /// </summary>
        private bool _confirmed;
        /// <summary>
        /// Order Refund Confirmed or not
        /// </summary>
        public bool Confirmed
        {
            get { return this._confirmed; }
            set { this._confirmed = value; }
        }

        #endregion
        #region TenderId

        private BusinessId _tenderId;
        /// <summary>
        /// Get/Set TenderId
        /// </summary>
        public BusinessId TenderId
        {
            // When no id is stored, this read goes through Tender and may call the factory to load
            // the tender by code.
            get 
            {
                if (!BusinessType.IsNull(_tenderId))
                {
                    return _tenderId;
                }
                if (Tender != null)
                {
                    return Tender.Id;
                }
                return null;
            }
            // Clearing _tender makes the next Tender read reload. The stored code is kept, but
            // since Tender tries the id first, the new id decides which tender is loaded.
            set 
            { 
                _tenderId = value;
                _tender = null;
            }
        }

        #endregion

        #region TenderCode

        private BusinessString _tenderCode;
        /// <summary>
        /// Get/Set TenderCode
        /// </summary>
        public BusinessString TenderCode
        {
            get
            {
                if (!BusinessString.IsNullOrEmpty(_tenderCode))
                {
                    return _tenderCode;
                }
                if (Tender != null)
                {
                    return Tender.Code;
                }
                return null;
            }
            set
            {
                _tenderCode = value;
                _tender = null;
            }
        }

        #endregion

        #region Tender

        private Tender _tender;
        /// <summary>
        /// Gets/Sets Tender
        /// </summary>
        public Tender Tender
        {
            get
            {
                if (_tender == null)
                {
                    // Here the id is tried first, and the code only when no id is set, which is
                    // the reverse of the coupon and reason lookups in OrderDiscount. If an id is
                    // set but its load returns null, the code is not tried. A tender that is not
                    // found stays null and is looked up again on the next read.
                    if (!BusinessType.IsNull(_tenderId))
                        _tender = BusinessRegistry.Factory.Load<Tender>(_tenderId);
                    else if (!BusinessString.IsNullOrEmpty(_tenderCode))
                        _tender = BusinessRegistry.Factory.LoadByDomainId<Tender>(_tenderCode);
                }
                return _tender;
            }
            set { _tender = value; }
        }

        #endregion
        #endregion
    }
}
