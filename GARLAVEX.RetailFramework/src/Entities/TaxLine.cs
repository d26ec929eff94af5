/*
 * Records the tax applied to one transaction line: ids for the store, tax, transaction and line,
 * plus the tax amount and the taxable amount as BusinessMoney.
 */
namespace GARLAVEX.RetailFramework.Entities
{
    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.BusinessTypes;

    public class TaxLine : Entity
    {
        #region Constructor
        public TaxLine()
        {
        }
        #endregion
        #region Properties
        private BusinessId _storeId;
        private BusinessId _taxId;
        private BusinessId _transactionId;
        private BusinessMoney _tax;
        private BusinessMoney _taxableAmount;
        /// <summary>
        /// TransactionLineId narrows the record from the whole transaction to one of its lines;
        /// TransactionId is kept separately beside it.
        /// </summary>
        private BusinessId _transactionLineId;
        public BusinessId StoreId { get { return _storeId; } set { _storeId = value; } }
        public BusinessId TaxId { get { return _taxId; } set { _taxId = value; } }
        public BusinessId TransactionId { get { return _transactionId; } set { _transactionId = value; } }
        public BusinessId TransactionLineId { get { return _transactionLineId; } set { _transactionLineId = value; } }
        public BusinessMoney Tax { get { return _tax; } set { _tax = value; } }
        public BusinessMoney TaxableAmount { get { return _taxableAmount; } set { _taxableAmount = value; } }
        #endregion
    }
}
