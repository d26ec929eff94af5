/*
 * Holds one shipping rate row as an Entity: an UpToValue threshold with the Shipping and Handling
 * amounts tied to it.
 */
using GARLAVEX.RetailFramework.Data;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class ShippingRateEntry : Entity
    {
        private float upToValue;
        private decimal shipping;
        private decimal handling;

        public ShippingRateEntry()
        { }

        /// <summary>
        /// Unlike the Address setters, these plain setters never set Modified.
        /// </summary>
        public float UpToValue
        {
            get { return upToValue; }
            set { upToValue = value; }
        }

        public decimal Shipping
        {
            get { return shipping; }
            set { shipping = value; }
        }

        public decimal Handling
        {
            get { return handling; }
            set { handling = value; }
        }


    }
}
