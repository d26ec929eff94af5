/*
 * Holds one store's local settings: its id, name, address, phone and fax numbers and the TaxBasis
 * it uses. All of them are plain get/set properties with no checks.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.BusinessTypes;

    public class LocalConfiguration : Entity
    {
        #region Constructor
        public LocalConfiguration()
        {
        }
        #endregion
        #region Properties
        private BusinessId storeId;
        private BusinessString name;
        /// <summary>
        /// Unlike ClientProfile, nothing here is created lazily. Address, phone and fax stay at
        /// their field default until assigned, so readers must handle an unset value.
        /// </summary>
        private Address address;
        private Phone phone;
        private Phone fax;
        private TaxBasis taxBasis;
        public TaxBasis TaxBasis
        {
            get { return this.taxBasis; }
            set { this.taxBasis = value; }
        }
        public BusinessId StoreId
        {
            get { return this.storeId; }
            set { this.storeId = value; }
        }

        public BusinessString Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public Address Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        public Phone Phone
        {
            get { return this.phone; }
            set { this.phone = value; }
        }

        public Phone Fax
        {
            get { return this.fax; }
            set { this.fax = value; }
        }
        #endregion
    }
}
