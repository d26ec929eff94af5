/*
 * Records one balance entry of an order: an item, a lookup code, a decimal value, an action and a
 * status, each kept as a plain field. When an instance is inspected, the DebuggerDisplay attribute
 * shows the action's Value and the amount.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;
using System.Diagnostics;

namespace GARLAVEX.RetailFramework.Entities
{
    [DebuggerDisplay("Action={_action.Value}: {_value}")]
    public class OrderBalance
        : Entity
    {
        #region Init/Dispose

        /// <summary>
        /// Default constructor
        /// </summary>
        public OrderBalance()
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
        /// Value is a decimal, so it defaults to 0 and cannot be null. An unset value reads the
        /// same as zero.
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

		private BusinessString _action;
		/// <summary>
		/// Get/Set Action
		/// </summary>
		public BusinessString Action{
			get{ return this._action;} 
			set{ this._action= value;}
		}

		#endregion

        #region Status

        /// <summary>
        /// Status is stored separately from Action, and nothing here restricts which combinations
        /// of the two are allowed.
        /// </summary>
        private BusinessString _status;
        /// <summary>
        /// Get/Set Status
        /// </summary>
        public BusinessString Status
        {
            get { return this._status; }
            set { this._status = value; }
        }

        #endregion

        #endregion
    }
}
