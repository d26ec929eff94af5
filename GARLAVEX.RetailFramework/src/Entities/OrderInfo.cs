/*
 * Groups an order's balances, discounts, discount overrides, problems and coupons in untyped
 * ArrayList collections. Each getter creates an empty list on first read and returns that same
 * list afterwards. Callers can therefore add to it directly, and the additions stay on this
 * object.
 */
using System.Collections;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// The OrderInfo Entity
    /// </summary>
	public class OrderInfo : Entity
	{
        public OrderInfo()
        {
        }
        #region Properties

        #region Balances

        /// <summary>
        /// ArrayList does not restrict element types, so each collection can hold objects of any
        /// type, and readers have to cast the elements they take out.
        /// </summary>
        private ArrayList _balances;
        /// <summary>
        /// Order Balances
        /// </summary>
        public ArrayList Balances
        {
            get
            {
                if (_balances == null)
                {
                    _balances = new ArrayList();
                }
                return _balances;
            }
            // Setting null is allowed, and the next read replaces it with a new empty list, so the
            // getter never returns null. Assigning a list shares that same list with the caller
            // rather than copying it.
            set { _balances = value; }
        }

        #endregion

        #region Discounts
        
        /// <summary>
        /// Discounts and DiscountOverrides are separate lists, and nothing here keeps them in step.
        /// </summary>
        private ArrayList _discounts;
        /// <summary>
        /// Order Discounts
        /// </summary>
        public ArrayList Discounts
        {
            get
            {
                if (_discounts == null)
                {
                    _discounts = new ArrayList();
                }
                return _discounts;
            }
            set { _discounts = value; }
        }

        #endregion
        #region DiscountOverrides
        
        private ArrayList _discountOverrides;
        /// <summary>
        /// Order Discount Overrides
        /// </summary>
        public ArrayList DiscountOverrides
        {
            get
            {
                if (_discountOverrides == null)
                {
                    _discountOverrides = new ArrayList();
                }
                return _discountOverrides;
            }
            set { _discountOverrides = value; }
        }

        #endregion

        #region Problems

        private ArrayList _problems;
        /// <summary>
        /// Problems with the order
        /// </summary>
        public ArrayList Problems
        {
            get
            {
                if (_problems == null)
                {
                    _problems = new ArrayList();
                }
                return _problems;
            }
            set { _problems = value; }
        }

        #endregion

        #region Coupons

        private ArrayList _coupons;
        /// <summary>
        /// Coupons on the order
        /// </summary>
        public ArrayList Coupons
        {
            get
            {
                if (_coupons == null)
                {
                    _coupons = new ArrayList();
                }
                return _coupons;
            }
            set { _coupons = value; }
        }

        #endregion

        #endregion
	}
}
