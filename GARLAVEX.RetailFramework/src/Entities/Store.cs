/*
 * Holds a store's name, code, region, address lines, city, state, zip, phone and fax numbers as
 * BusinessString values, and derives a display name from them.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    using System;
    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.BusinessTypes;

    public class Store : Entity
    {
        #region Constructor
        public Store()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// All ten fields are independent and unchecked; nothing ties Zip or State to a format.
        /// </summary>
        private BusinessString _name;
        private BusinessString _code;
        private BusinessString _region;
        private BusinessString _address1;
        private BusinessString _address2;
        private BusinessString _city;
        private BusinessString _state;
        private BusinessString _zip;
        private BusinessString _phoneNumber;
        private BusinessString _faxNumber;
        public BusinessString Name { get { return _name; } set { _name = value; } }
        public BusinessString Code { get { return _code; } set { _code = value; } }
        public BusinessString Region { get { return _region; } set { _region = value; } }
        public BusinessString Address1 { get { return _address1; } set { _address1 = value; } }
        public BusinessString Address2 { get { return _address2; } set { _address2 = value; } }
        public BusinessString City { get { return _city; } set { _city = value; } }
        public BusinessString State { get { return _state; } set { _state = value; } }
        public BusinessString Zip { get { return _zip; } set { _zip = value; } }
        public BusinessString PhoneNumber { get { return _phoneNumber; } set { _phoneNumber = value; } }
        public BusinessString FaxNumber { get { return _faxNumber; } set { _faxNumber = value; } }
        #endregion
        #region Object Overrides
        /// <summary>
        /// Tries the name, then the code, and only when both are null or empty builds a label from
        /// the inherited Id. A store with neither and an Id of 12 shows as "&lt;Unknown Store&gt;
        /// (Id=12)", with the Id's text coming from its own formatting through String.Format.
        /// </summary>
        public override string ToString()
        {
            if (!BusinessString.IsNullOrEmpty(this._name))
            {
                return this._name;
            }
            else if (!BusinessString.IsNullOrEmpty(this._code))
            {
                return this._code;
            }
            return String.Format("<Unknown Store> (Id={0})", this.Id);
        }
        #endregion
    }
}
