/*
 * Holds a tax amount keyed by store, tax and batch ids, with a BusinessDateTime date and plain
 * unchecked properties.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.BusinessTypes;

    public class TaxTotals : Entity
    {
        #region Constructor
        public TaxTotals()
        {
        }
        #endregion

        #region Properties
        private BusinessId _storeId;
        private BusinessId _taxId;
        /// <summary>
        /// Unlike TaxLine, it carries no transaction ids, only the batch id and the date.
        /// </summary>
        private BusinessId _batchId;
        private BusinessMoney _tax;
        private BusinessDateTime _date;
        public BusinessId StoreId { get { return _storeId; } set { _storeId = value; } }
        public BusinessId TaxId { get { return _taxId; } set { _taxId = value; } }
        public BusinessId BatchId { get { return _batchId; } set { _batchId = value; } }
        public BusinessMoney Tax { get { return _tax; } set { _tax = value; } }
        public BusinessDateTime Date { get { return _date; } set { _date = value; } }
        #endregion
    }
}
