/*
 * Carries a gift card's number for a payment through a single property that stores and returns it
 * with no formatting or checks.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class GiftCardInfo
        :Entity
    {
        #region Init/Dispose

        /// <summary>
		/// Default Constructor
		/// </summary>
        public GiftCardInfo()
        {
        }
        #endregion

        #region Properties and Fields

        #region CardNumber

        /// <summary>
        /// No masking is applied here, so the value read back is exactly the one that was set.
        /// </summary>
        private BusinessString _cardNumber;
        /// <summary>
        /// Get/Set CardNumber
        /// </summary>
        public BusinessString CardNumber
        {
            get { return this._cardNumber; }
            set { this._cardNumber = value; }
        }

        #endregion

        #endregion
    }
}
