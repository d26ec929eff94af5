/*
 * Pays with a customer's loyalty balance. It reads the customer id and amount from the event
 * context, checks that the customer exists and has enough balance, records a negative loyalty
 * transaction, then lowers and saves the balance. Every failure returns false and puts a cashier
 * alert into the context under UserAlert.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.RetailFramework.Services
{
    /// <summary>
    /// Process the loyalty balance payment
    /// </summary>
    public class LoyaltyPaymentService
    {
        public LoyaltyPaymentService()
        {
        }
        
        /// <summary>
        /// Execute the behavior
        /// </summary>
        /// <param name="context">
        ///     CustomerId
        ///     AmountTendered
        /// </param>
        public bool Execute(EventContext context)
        {
            bool returnValue = false;
            UserAlert alert = new UserAlert();
            alert.Alert = UserAlert.AlertType.Cashier;
            Customer customer = BusinessRegistry.Factory.CreateEntity<Customer>();
            try
            {
                // Both reads are unboxing casts, so a value stored as another type, such as an int
                // amount, throws and ends in the catch as an Error= alert.
                decimal amountTendered = (decimal)context.Dictionary["AmountTendered"];
                int customerId = (int)context.Dictionary["CustomerId"];

                if(customerId == 0 || customer.Load(new BusinessId(customerId)) == false)
                {
                    alert.Message = string.Format("The customer was not found.");
                    context.Dictionary["UserAlert"] = alert;
                    return false;
                }

                // An amount equal to the balance is allowed: a balance of 20 and an amount of 20
                // leave 0, while an amount of 25 is refused.
                if(amountTendered > customer.LoyaltyBalance)
                {
                    alert.Message = string.Format("The amount entered was more than the customer's loyalty balance: {0:C}", customer.LoyaltyBalance);
                    context.Dictionary["UserAlert"] = alert;
                    return false;
                }


                // Recorded with the amount negated and a null second id, before the customer's
                // balance is changed.
                DiscountRuleTransaction.CreateLoyaltyAmountUpdateTrans(
                    customer.Id,
                    BusinessId.Null,
                    -amountTendered);

                customer.LoyaltyBalance = customer.LoyaltyBalance - amountTendered;
                customer.EntityMapper.Save(customer);
                returnValue = true;
            }
            catch(Exception ex)
            {
                alert.Message = string.Format("Error={0}", ex.Message);
                context.Dictionary["UserAlert"] = alert;
            }
            return returnValue;
        }
    }
}
