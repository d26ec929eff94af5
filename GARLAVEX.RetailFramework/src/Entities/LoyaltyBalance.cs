/*
 * Records one loyalty balance entry tied to a transaction and a product, with a lookup code, a
 * decimal value and an action string. All properties pass their fields through unchanged.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;
using System.Diagnostics;
namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Loyalty Balance entity
    /// </summary>
    [DebuggerDisplay("Action={_action.Value}: {_value}")]
    public class LoyaltyBalance
        : Entity
    {
        #region Init/Dispose
        /// <summary>
        /// Default constructor
        /// </summary>
        public LoyaltyBalance()
        {

        }
        #endregion
        #region Properties and Fields

        #region TransactionNumber

		private BusinessId _transactionNumber;
		/// <summary>
		/// Get/Set TransactionNumber
		/// </summary>
		public BusinessId TransactionNumber {
			get { return this._transactionNumber; }
			set { this._transactionNumber = value; }
		}

		#endregion

        #region ProductGarlavexId

		private BusinessId _productGarlavexId;
		/// <summary>
		/// Get/Set ProductGarlavexId
		/// </summary>
		public BusinessId ProductGarlavexId {
			get { return this._productGarlavexId; }
			set { this._productGarlavexId = value; }
		}

		#endregion

        #region LookupCode

		private BusinessString _lookupCode;
		/// <summary>
		/// Get/Set LookupCode
		/// </summary>
		public BusinessString LookupCode {
			get { return this._lookupCode; }
			set { this._lookupCode= value; }
		}

		#endregion

        #region Value

        /// <summary>
        /// Value is a plain decimal rather than a BusinessMoney. It starts at 0 and can never be
        /// null, so an unset value reads the same as a real zero.
        /// </summary>
        private decimal _value;
        /// <summary>
        /// Get/Set Value
        /// </summary>
        public decimal Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        #endregion

        #region Action

        /// <summary>
        /// The class's DebuggerDisplay attribute shows this field's Value next to _value. An entry
        /// therefore appears in the debugger as its action and its amount.
        /// </summary>
        private BusinessString _action;
        /// <summary>
        /// Get/Set Action
        /// </summary>
        public BusinessString Action
        {
            get { return this._action; }
            set { this._action = value; }
        }

        #endregion

        

        #endregion
    }
}
