/*
 * Holds the customer reference, customer name, card number and expiration date of a gift card as
 * plain get/set properties over private fields, with no validation or change tracking.
 */
using System;

using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class GiftCard: Entity
    {
        BusinessId customerId;
        String customerName;
        String cardNumber;
		DateTime expirationDate;

		/// <summary>
		/// Starts as true, so a newly constructed card counts as manually entered until a caller
		/// sets IsManuallyEntered to false.
		/// </summary>
		bool manuallyEntered = true;


        public BusinessId CustomerId
        {
            get { return this.customerId; }
            set { this.customerId = value; }
        }
		
		public bool IsManuallyEntered
		{
			get { return this.manuallyEntered; }
			set { this.manuallyEntered = value; }
		}


        public String CustomerName
        {
            get { return this.customerName; }
            set { this.customerName = value; }
        }

        public String CardNumber
        {
            get { return this.cardNumber; }
            set { this.cardNumber = value; }
        }

		public DateTime ExpirationDate
		{
			get { return this.expirationDate; }
			set	{ this.expirationDate = value; }
		}
	}
}
