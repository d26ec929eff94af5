/*
 * Describes one discount applied to an order: amounts, a discount type, and links to a coupon and
 * a reason. Each link can be given by id, by code or as the loaded object. The Id and Code getters
 * return the stored value when set and otherwise read it from the object. The object getters load
 * lazily through BusinessRegistry.Factory, trying the code before the id, and cache the result.
 * Setting an id or code clears the cached object so the next read loads it again.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class OrderDiscount
		: Entity
	{
		#region Init/Dispose
        /// <summary>
        /// Default Constructor
        /// </summary>
        public OrderDiscount()
        {
        }

        #endregion
		#region Properties and Fields

        #region Discount

		private BusinessMoney _discount;
		/// <summary>
		/// Get/Set Discount
		/// </summary>
		public BusinessMoney Discount
		{
			get { return _discount; }
			set { _discount = value; }
		}
 
		#endregion

		#region Override

		private BusinessMoney _override;
		/// <summary>
		/// Get/Set Override
		/// </summary>
		public BusinessMoney Override
		{
			get { return _override; }
			set { _override = value; }
		}
 
		#endregion

		#region CouponId

		private BusinessId _couponId;
		/// <summary>
		/// Get/Set CouponId
		/// </summary>
		public BusinessId CouponId
		{
			// When no id is stored, this getter reads Coupon, which may call the factory. If
			// neither a code nor an id is set, it returns null without loading anything.
			get
			{
				if (!BusinessType.IsNull(_couponId))
				{
					return _couponId;
				}
				if (Coupon != null)
				{
					return Coupon.Id;
				}
				return null;
			}
			// Clearing _coupon makes Coupon reload on its next read. _couponCode is left as it is,
			// and Coupon tries the code first. So if a new id is set while an old code is still
			// stored, the coupon is loaded by that code.
			set
			{
				_couponId = value;
				_coupon = null;
			}
		}

		#endregion

        #region CouponCode

        private BusinessString _couponCode;
		/// <summary>
		/// Get/Set CouponCode
		/// </summary>
        public BusinessString CouponCode
		{
			get 
			{ 
				if (!BusinessString.IsNullOrEmpty(_couponCode))
				{
					return _couponCode;
				}
                if (Coupon != null)
                {
                    return Coupon.Code;
                }
                return null;
			}
			set 
			{ 
				_couponCode = value;
				_coupon = null ;
			}
		}

		#endregion

        #region Coupon

        private Coupon _coupon;
        /// <summary>
        /// Gets/Sets Coupon
        /// </summary>
        public Coupon Coupon
        {
            get
            {
                // Loading runs only while _coupon is null. For example, if a code is set and the
                // load by code returns null, the id is tried next in the same call. A coupon the
                // factory cannot find stays null and is looked up again on every read.
                if(_coupon == null)
                {
                    if( !BusinessString.IsNullOrEmpty(_couponCode) ) 
                        _coupon = BusinessRegistry.Factory.LoadByDomainId<Coupon>(_couponCode);
                    if(_coupon == null && !BusinessType.IsNull(_couponId))
                        _coupon = BusinessRegistry.Factory.Load<Coupon>(_couponId);
                }
                return _coupon;
            }
            // The setter stores the object as given and does not touch _couponId or _couponCode.
            // CouponId and CouponCode keep returning their stored values and fall back to this
            // object only when those are empty.
            set { _coupon = value; }
        }

        #endregion

        #region ReasonId

        private BusinessId _reasonId;
        /// <summary>
        /// Get/Set ReasonId
        /// </summary>
        public BusinessId ReasonId
        {
            get
            {
                if (!BusinessType.IsNull(_reasonId))
                {
                    return _reasonId;
                }
                if (Reason != null)
                {
                    return Reason.Id;
                }
                return null;
            }
            set
            {
                _reasonId = value;
                _reason = null;
            }
        }

        #endregion

        #region ReasonCode

        private BusinessString _reasonCode;
        /// <summary>
        /// Get/Set ReasonCode
        /// </summary>
        public BusinessString ReasonCode
        {
            get
            {
                if (!BusinessString.IsNullOrEmpty(_reasonCode))
                {
                    return _reasonCode;
                }
                if (Reason != null)
                {
                    return Reason.Code;
                }
                return null;
            }
            set
            {
                _reasonCode = value;
                _reason = null;
            }
        }

        #endregion

        #region Reason

        private ReasonCode _reason;
        /// <summary>
        /// Gets/Sets Reason
        /// </summary>
        public ReasonCode Reason
        {
            // Follows the same order as Coupon: first by code through LoadByDomainId, then by id
            // if that yields nothing, with the result cached.
            get
            {
                if (_reason == null)
                {
                    if (!BusinessString.IsNullOrEmpty(_reasonCode))
                        _reason = BusinessRegistry.Factory.LoadByDomainId<ReasonCode>(_reasonCode);
                    if (_reason == null && !BusinessType.IsNull(_reasonId))
                        _reason = BusinessRegistry.Factory.Load<ReasonCode>(_reasonId);
                }
                return _reason;
            }
            set { _reason = value; }
        }

        #endregion

        #region DiscountType

        private BusinessString _discountType;
		/// <summary>
		/// Get/Set DiscountType
		/// </summary>
		public BusinessString DiscountType{
			get{ return this._discountType;} 
			set{ this._discountType = value;}
		}

		#endregion

		#endregion
	}
}
