/*
 * Holds the money amounts of a package return: the returned amount, its tax and its discount, each
 * a plain stored field.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class PackageReturn
        : Entity
    {
        #region Init/Dispose

        /// <summary>
        /// Default constructor
        /// </summary>
        public PackageReturn()
        {

        }
        #endregion
        #region Properties and Fields

        #region Amount

        /// <summary>
        /// Amount, Tax and Discount are kept separately, and no net figure is computed here. A
        /// caller combining them decides whether tax and discount are already included in Amount.
        /// </summary>
        private BusinessMoney _amount;
        /// <summary>
        /// Get/Set Amount
        /// </summary>
        public BusinessMoney Amount
        {
            get { return this._amount; }
            set { this._amount = value; }
        }

        #endregion

        #region Tax

        private BusinessMoney _tax;
        /// <summary>
        /// Get/Set Tax
        /// </summary>
        public BusinessMoney Tax
        {
            get { return this._tax; }
            set { this._tax = value; }
        }

        #endregion

        #region Discount

        private BusinessMoney _discount;
        /// <summary>
        /// Get/Set Discount
        /// </summary>
        public BusinessMoney Discount
        {
            get { return this._discount; }
            set { this._discount = value; }
        }

        #endregion
        #endregion
    }
}
