/*
 * Holds one tax definition: its name and code, minimum and maximum taxable amounts, a percentage
 * rate, a fixed amount, and the IncludePreviousTax and ApplyOverMinimum flags. The class only
 * stores these values and does no calculation itself. TaxGroup reads TaxRate from each tax when it
 * sums the group's rate.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class Tax : Entity
    {
        private BusinessString name = null;
        private BusinessString code = null;
        /// <summary>
        /// The money and percent fields get no value from the constructor, unlike name and code,
        /// which start as explicit null. TaxGroup.RateRollup skips any tax whose TaxRate is null.
        /// </summary>
        private BusinessMoney minTaxable;
        private BusinessMoney maxTaxable;
        private BusinessPercent taxRate;
        private BusinessMoney fixedAmount;
        private bool includePreviousTax = false;
        private bool applyOverMinimum = false;

        public BusinessString Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public BusinessString Code
        {
            get
            {
                return this.code;
            }
            set
            {
                this.code = value;
            }
        }

        public BusinessMoney MinTaxable
        {
            get
            {
                return this.minTaxable;
            }
            set
            {
                this.minTaxable = value;
            }
        }
        public BusinessMoney MaxTaxable
        {
            get
            {
                return this.maxTaxable;
            }
            set
            {
                this.maxTaxable = value;
            }
        }
        public BusinessPercent TaxRate
        {
            get
            {
                return this.taxRate;
            }
            set
            {
                this.taxRate = value;
            }
        }
        public BusinessMoney FixedAmount
        {
            get
            {
                return this.fixedAmount;
            }
            set
            {
                this.fixedAmount = value;
            }
        }
        public bool IncludePreviousTax
        {
            get
            {
                return this.includePreviousTax;
            }
            set
            {
                this.includePreviousTax = value;
            }
        }
        public bool ApplyOverMinimum
        {
            get
            {
                return this.applyOverMinimum;
            }
            set
            {
                this.applyOverMinimum = value;
            }
        }

        /// <summary>
        /// The empty constructor leaves every field at the defaults shown above.
        /// </summary>
        public Tax()
        {
        }
    }
}
