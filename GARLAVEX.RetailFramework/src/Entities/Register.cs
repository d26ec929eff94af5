/*
 * Identifies a register by number with an optional description and gives it a display form.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    using System;
    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.BusinessTypes;

    public class Register : Entity
    {
        #region Constructor
        public Register()
        {
        }
        #endregion
        #region Properties
        private BusinessId _number;
        private BusinessString _description;
        #endregion
        #region Object Overrides
        /// <summary>
        /// Prefers the description when it has text; otherwise the text comes from the number's own
        /// ToString.
        /// </summary>
        public override string ToString()
        {
            if (!BusinessString.IsNullOrEmpty(this._description))
            {
                return this._description;
            }
            return this._number.ToString();
        }

        public BusinessString Description { get { return _description; } set { _description = value; } }
        public BusinessId Number { get { return _number; } set { _number = value; } }
        #endregion
    }
}
