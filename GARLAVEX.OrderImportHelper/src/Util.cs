using System;
using System.Data;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.OrderImportHelper
{
    public class Util
    {
        /// <summary>
        /// Returns total line amount price * quantity.
        /// According to definition price doesn't include tax and discounts.
        /// </summary>
        /// <param name="price"></param>
        /// <param name="quantity"></param>
        public static decimal CalcLineAmount(decimal price, decimal quantity)
        {
            return price * quantity;
        }

        /// <summary>
        /// Calculates discount amount per line.
        /// If fullPrice is not greater than price discount amount is 0.
        /// </summary>
        /// <param name="price">Item price after system-provided discounts</param>
        /// <param name="quantity">Quantity</param>
        /// <param name="fullPrice">Price before any discounts</param>
        /// <returns>(fullPrice - price) * quantity</returns>
        public static decimal CalcLineDiscount(decimal price, decimal quantity, decimal fullPrice)
        {
            if (fullPrice > price)
            {
                return (fullPrice - price)*quantity;
            }
            else
            {
                return 0.0M;
            }
        }

        /// <summary>
        /// Calculates Cost of Goods Sold amount per line
        /// </summary>
        /// <param name="quantity">Item quantity</param>
        /// <param name="cost">Item standard cost</param>
        /// <returns>quantity * cost</returns>
        public static decimal CalcLineCogs(decimal quantity, decimal cost)
        {
            return quantity * cost;
        }
        
        /// <summary>
        /// Returns total line amount plus tax
        /// </summary>
        /// <param name="price"></param>
        /// <param name="quantity"></param>
        /// <param name="tax"></param>
        public static decimal CalcLineAmountPlusTax(decimal price, decimal quantity, decimal tax)
        {
            return price * quantity + tax;
        }


        /// <summary>
        /// Returns transaction reference string built from order number
        /// Transaction reference in POSLog is a user friendly id for sales header transactions.
        /// </summary>
        /// <param name="referenceNumber">Order number</param>
        public static string BuildTransactionReference(int referenceNumber)
        {
            return string.Format("Import Reference {0}", referenceNumber );
        }

        /// <summary>
        /// Returns true if the product is a Non Inventory product or is not found, otherwise false
        /// </summary>
        /// <param name="id">Business id</param>        
        public static bool IsNonInventoryProduct (BusinessId id)
        {
            // Get item type
            DataSet DSItem;
            using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
            {
                DSItem = da.ExecuteDataSet("SELECT ItemType FROM Item WHERE ID = @id",
                    DataAccess.CreateParameter("@id", SqlDbType.Int, id.Value));
                da.Complete();
            }
            if (DSItem == null || DSItem.Tables == null || DSItem.Tables[0].Rows == null || DSItem.Tables[0].Rows.Count == 0)
            {
                return true;
            }
            if (Convert.ToInt32(DSItem.Tables[0].Rows[0]["ItemType"]) == 7)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Locate a TaxTotals record id.
        /// </summary>
        /// <param name="storeId">Store Id</param>
        /// <param name="taxId">Tax id</param>
        /// <param name="batchId">Batch id</param>
        /// <param name="date">Date to locate, function rounds the date down to midnight</param>
        /// <returns>TaxTotals record id, or 0 if not found</returns>        
        public static int FindTaxTotalsId(int storeId, int taxId, int batchId, DateTime date)
        {
            int RecId = 0;
            date = date.Date; 
            using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
            {
                object obj = da.ExecuteScalar("SELECT ID FROM TaxTotals WHERE StoreID = @store AND TaxID = @tax AND BatchNumber = @batch AND Date = @date",
                    DataAccess.CreateParameter("@store", SqlDbType.Int, storeId),
                    DataAccess.CreateParameter("@tax", SqlDbType.Int, taxId),
                    DataAccess.CreateParameter("@batch", SqlDbType.Int, batchId),
                    DataAccess.CreateParameter("@date", SqlDbType.DateTime, date));
                da.Complete();
                if (obj != null)
                {
                    RecId = Convert.ToInt32(obj);
                }
            }
            return RecId;
        }

        /// <summary>
        /// Returns the customer name.
        /// This is the first and last name joined by a space, trimmed.
        /// </summary>
        /// <param name="first">First name</param>
        /// <param name="last">Last name</param>
        public static string GetCustomerName(string first, string last)
        {
            string name;

            name = first + " " + last;

            // Strip leading and trailing spaces.
            name = name.Trim();

            return name;

        }

        /// <summary>
        /// Determines if a line item is shipping
        /// </summary>
        /// <param name="lookupCode">LookupCode of a suspect</param>
        /// <param name="shippingLookupCode">LookupCode to compare</param>
        public static bool IsShippingLineItem(string lookupCode, string shippingLookupCode)
        {
            if (string.Compare(lookupCode, shippingLookupCode, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Normalizes datetime passed in to a date with no time component
        /// </summary>
        /// <param name="orderDate">DateTime including time component</param>
        /// <returns>DateTime with time component as midnight</returns>
        public static DateTime OrderDateFromDateTime(DateTime orderDate)
        {
            return orderDate.Date;
        }
    }// class
}
