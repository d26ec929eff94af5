/*
 * Holds the card details of a payment as two optional parts, credit card and gift card, each
 * stored and returned unchanged.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class PaymentInfo
        : Entity
    {
        #region Properties and Fields

        #region CreditCardInfo

        /// <summary>
        /// Both fields start as null, and nothing here requires exactly one of them to be set, so
        /// readers should check each for null.
        /// </summary>
        private CreditCardInfo _creditCardInfo;
        /// <summary>
        /// Gets/Sets CreditCardInfo
        /// </summary>
        public CreditCardInfo CreditCardInfo {
            get { return this._creditCardInfo; }
            set { this._creditCardInfo = value; }
        }

        #endregion

        #region GiftCardInfo

        private GiftCardInfo _giftCardInfo;
        /// <summary>
        /// Get/Set GiftCardInfo
        /// </summary>
        public GiftCardInfo GiftCardInfo {
            get { return this._giftCardInfo; }
            set { this._giftCardInfo = value; }
        }

        #endregion

        #endregion
    }
}
