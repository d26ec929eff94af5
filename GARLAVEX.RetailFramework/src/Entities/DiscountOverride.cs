/*
 * Represents one discount override that ties an item and a discount to a package number, with an
 * override amount and a quantity. Every property only stores and returns its field, so any rule
 * for combining Override and Quantity lies with the callers.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class DiscountOverride
        : Entity
    {
        #region Init/Dispose
        public DiscountOverride()
        {

        }
        #endregion
        #region Properties and Fields

        #region ItemId

		private BusinessId _itemId;
		/// <summary>
		/// Get/Set ItemId
		/// </summary>
		public BusinessId ItemId {
			get { return this._itemId; }
			set { this._itemId = value; }
		}

		#endregion
        
        #region DiscountId

        private BusinessId _discountId;
        /// <summary>
        /// Get/Set DiscountId
        /// </summary>
        public BusinessId DiscountId
        {
            get { return this._discountId; }
            set { this._discountId = value; }
        }

        #endregion

        #region PackageNumber

        /// <summary>
        /// PackageNumber is typed as a BusinessId rather than a plain number, so it is stored and
        /// passed around like the other identifiers.
        /// </summary>
        private BusinessId _packageNumber;
        /// <summary>
        /// Get/Set PackageNumber
        /// </summary>
        public BusinessId PackageNumber
        {
            get { return this._packageNumber; }
            set { this._packageNumber = value; }
        }

        #endregion

        #region Override

        /// <summary>
        /// Override is a money amount kept apart from Quantity, and no arithmetic between them
        /// happens in this class.
        /// </summary>
        private BusinessMoney _override;
        /// <summary>
        /// Get/Set Override
        /// </summary>
        public BusinessMoney Override
        {
            get { return this._override; }
            set { this._override = value; }
        }

        #endregion

        #region Quantity

        private BusinessQuantity _quantity;
        /// <summary>
        /// Get/Set Quantity
        /// </summary>
        public BusinessQuantity Quantity
        {
            get { return this._quantity; }
            set { this._quantity = value; }
        }

        #endregion

		#endregion
    }
}
