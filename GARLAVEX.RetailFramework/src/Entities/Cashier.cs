/*
 * Holds a cashier's number and name as BusinessString values and turns them into display text.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.BusinessTypes;

    public class Cashier : Entity
    {
        #region Constructor
        public Cashier()
        {
        }
        #endregion
        #region Properties
        private BusinessString _number;
        private BusinessString _name;
        public BusinessString Number { get { return _number; } set { _number = value; } }
        public BusinessString Name { get { return _name; } set { _name = value; } }
        #endregion
        
        /// <summary>
        /// Prefers the name, then the number, then Entity's own ToString. The BusinessString
        /// results convert implicitly to string, so a cashier with no name and a number set shows
        /// as that number's text.
        /// </summary>
        public override string ToString()
        {
            if (!BusinessString.IsNullOrEmpty(_name))
            {
                return _name;
            }
            else if (!BusinessString.IsNullOrEmpty(_number))
            {
                return _number;
            }
            return base.ToString();
        }
    }
}
