/*
 * Groups a list of Tax entries under a name and code, with a tax-on-margin flag. The DTO attribute
 * links it to TaxGroupDTO under the names TaxGroup and TaxGroups. RateRollup derives the group's
 * total rate from the list on each read, so it reflects the current Taxes without being stored.
 * The data-sync copy adds the margin flag to the base copy, and ToString falls back from name to
 * code to an id-based label.
 */
using System.Collections.Generic;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Summary description for TaxGroup.
    /// </summary>
    [DTO(typeof(TaxGroupDTO), "TaxGroup", "TaxGroups")]
    public class TaxGroup : Entity
    {
        /// <summary>
        /// Each member has a fixed integer value, so adding or reordering members does not change
        /// the numbers of the existing ones.
        /// </summary>
        public enum TaxMatchTypes
        {
            Always      = 0,        
            State       = 1,
            Zip         = 2,
            Country     = 3,
            Location    = 4,        
        }       

        private BusinessString name = null;
        private BusinessString code = null;
        private bool taxOnMargin = false;

        private List<Tax> _taxes = null;

        public TaxGroup()
        {
            _taxes = new List<Tax>();
        }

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

        public bool TaxOnMargin
        {
            get
            {
                return this.taxOnMargin;
            }
            set
            {
                this.taxOnMargin = value;
            }
        }

        /// <summary>
        /// Rate rollup is the totaled tax rate as a percentage
        /// </summary>
        public BusinessPercent RateRollup
        {
            get
            {
                // Adds up the TaxRate values of all non-null taxes that have a rate; for example,
                // rates of 6 and 1.5 give 7.5. A null or empty list gives 0.
                decimal rateSum = new decimal(0);
                if(Taxes != null)
                {
                    foreach(Tax tax in Taxes)
                    {
                        if(tax != null && (BusinessObject)tax.TaxRate != null)
                        {
                            rateSum += tax.TaxRate.Value;
                        }

                    }
                }
                return new BusinessPercent(rateSum);
            }
        }
        public List<Tax> Taxes
        {
           get { return _taxes; }
           set { _taxes = value; }
        }

        public override void DataSyncCopyTo(Entity entityTo)
        {
            base.DataSyncCopyTo(entityTo);
            // A target that is not a TaxGroup gets only the base copy and raises no exception.
            TaxGroup taxGroupTo = entityTo as TaxGroup;
            if(taxGroupTo != null)
            {
                taxGroupTo.TaxOnMargin = this.TaxOnMargin;
            }

        }

        public override string ToString()
        {
            if(!BusinessString.IsNullOrEmpty(this.name))
            {
                return this.name.ToString();
            }
            if(!BusinessString.IsNullOrEmpty(this.code))
            {
                return this.code.ToString();
            }
            return string.Format("<Unknown TaxGroup - Local ID {0}, GARLAVEX ID {1}>", this.Id, this.GarlavexId);
        }
    }
}
