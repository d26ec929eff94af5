/*
 * Site is an Entity for a store site, with a name, address, phone, fax, devices, a brand id and
 * two feature flags. The DTO attribute ties it to SiteDTO under the names "Site" and "Sites". Its
 * setters store references as given and do not set Modified.
 */
using GARLAVEX.RetailFramework.Data;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Site code
    /// </summary>
     
    [DTO(typeof(SiteDTO), "Site", "Sites")]
    
    public class Site : Entity
    {
        private BusinessString name;
        private Address address;
        private Phone phone;
        private Phone fax;
        private SiteDevice[] devices;
        private BusinessId brandGarlavexId;
        private bool complianceEnabled;
        private bool posLoyaltyEnabled;


        public Site() {}

        public bool ComplianceEnabled
        {
            get { return complianceEnabled; }
            set { complianceEnabled = value; }
        }

        public bool POSLoyaltyEnabled
        {
            get { return posLoyaltyEnabled; }
            set { posLoyaltyEnabled = value; }
        }
                
        public BusinessId BrandGarlavexId
        {
            get { return brandGarlavexId; }
            set { brandGarlavexId = value; }
        }

        public BusinessString Name
        {
            get { return name; }
            set { name = value; }
        }

        public Address Address
        {
            get { return address; }
            set { address = value; }
        }

        public Phone Phone
        {
            get { return phone; }
            set { phone = value; }
        }

        public Phone Fax
        {
            get { return fax; }
            set { fax = value; }
        }

        public SiteDevice[] Devices
        {
            get { return devices; }
            set { devices = value; }
        }

        /// <summary>
        /// The base copy runs first. If the target is a Site, only the compliance and POS loyalty
        /// flags are copied on top, and a non-Site target gets just the base copy.
        /// </summary>
        public override void DataSyncCopyTo(Entity entityTo)
        {
            base.DataSyncCopyTo(entityTo);

            Site siteTo = entityTo as Site;
            if (siteTo != null)
            {           
                siteTo.ComplianceEnabled = this.complianceEnabled;
                siteTo.POSLoyaltyEnabled = this.posLoyaltyEnabled;  
            }
        }
    }
}
