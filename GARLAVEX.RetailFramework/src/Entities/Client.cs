 
/*
 * Holds one customer-related record as plain settable fields on the Entity base: a customer id, a
 * total quantity, a store name, a register number and a cashier name. No property validates or
 * derives anything. Each getter returns what its setter last stored, and since the constructor is
 * empty every field starts at the language default of 0 or null.
 */
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
    /// Summary description for Client.
	/// </summary>
    public class Client : Entity
    {
        // Declare different customers table fields to be inserted.
        private int _customerId;
        /// <summary>
        /// An int, so a fractional total quantity cannot be held here.
        /// </summary>
        private int _totalQuantity;
        private string _storeName;
        private int _registerNumber;
        private string _cashierName;

        public int CustomerId
        {
            set { _customerId = value; }
            get { return _customerId; }
        }

        public int TotalQuantity
        {
            set { _totalQuantity = value; }
            get { return _totalQuantity; }
        }

        public string StoreName
        {
            set { _storeName = value; }
            get { return _storeName; }
        }

        public int RegisterNumber
        {
            set { _registerNumber = value; }
            get { return _registerNumber; }
        }

        public string CashierName
        {
            set { _cashierName = value; }
            get { return _cashierName; }
        }

        public Client()
		{
        }
	}
}
