using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Represents a coupon applied to an order
    /// </summary>
    public class OrderCoupon
        : Entity
    {
        #region Init/Dispose

        /// <summary>
        /// Default constructor
        /// </summary>
        public OrderCoupon()
        {
        }
        #endregion
        #region Properties and Fields

        #region Name

        private BusinessString _name;
        /// <summary>
        /// Gets/Sets Name
        /// </summary>
        public BusinessString Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        #endregion

        #region Code

		private BusinessString _code;
		/// <summary>
        /// Gets/Sets Code. This is the entered coupon code
		/// </summary>
		public BusinessString Code{
			get{ return this._code;} 
			set{ this._code = value;}
		}

		#endregion

		#region Active

		private bool _active;
		/// <summary>
		/// Get/Set Active
		/// </summary>
		public bool Active{
			get{ return this._active;} 
			set{ this._active = value;}
		}

		#endregion

        #region Note

        private BusinessString _note;
        /// <summary>
        /// Gets/Sets Note. This is a description of the coupon (if available)
        /// </summary>
        public BusinessString Note
        {
            get { return this._note; }
            set { this._note = value; }
        }

        #endregion
        #endregion

        public override string ToString()
        {
            if (!BusinessString.IsNullOrEmpty(_name))
            {
                return _name.ToString();
            }
            if(!BusinessString.IsNullOrEmpty(_code))
            {
                return _code.ToString();
            }
            return String.Format("Order Coupon ({0})", this.GarlavexId.ToString());
        }
    }
}
