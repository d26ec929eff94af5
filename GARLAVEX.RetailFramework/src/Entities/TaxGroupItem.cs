/*
 * Pairs a Tax with a PrintOnReceipt flag that starts false; both are plain stored values with no
 * checks.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Summary description for TaxGroupItem.
    /// </summary>
    public class TaxGroupItem : Entity
    {
        /// <summary>
        /// Holds the Tax object itself rather than its id; null until assigned.
        /// </summary>
        private Tax tax;

        private bool printOnReceipt = false;

        public Tax Tax
        {
            get
            {
                return this.tax;
            }
            set
            {
                this.tax = value;
            }
        }

        public bool PrintOnReceipt
        {
            get
            {
                return this.printOnReceipt;
            }
            set
            {
                this.printOnReceipt = value;
            }
        }

        public TaxGroupItem()
        {
        }
    }
}
