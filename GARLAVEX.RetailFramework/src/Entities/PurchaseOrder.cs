using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class PurchaseOrder : Entity
    {
        public enum ProcessStatus
        {
            Undefined = 0, Processed = 1
        }

        public enum Status
        {
            Open = 0,
            Partial = 1,
            Closed = 2,
        }

        #region Private Variable

        private BusinessString poNumber;
        private BusinessString poTitle;
        private BusinessString poType;
        private BusinessId storeId;
        private BusinessId worksheetId;
        private BusinessId supplierId;
        private BusinessId otherStoreId;
        private BusinessId currencyId;
        private BusinessId otherPOId;
        private BusinessId inventoryLocation;
        private BusinessId batchNumber;
        private BusinessDateTime dateRequired;
        private BusinessDateTime datePlaced;
        private Status poStatus;
        private bool isPlaced;
        private BusinessString to;
        private BusinessString requisitioner;
        private BusinessString confirmingTo;
        private BusinessString fobPoint;
        private BusinessString terms;
        private BusinessString freight;
        private BusinessString remarks;
        private BusinessString shipTo;
        private BusinessString shipVia;
        private BusinessMoney shippingCost;
        private float taxRate;
        private double exchangeRate;
        private ProcessStatus processed;
        private BusinessDateTime processDate;
        private EntityCollection lines;
        static IPurchaseOrderQuery query = null;

        #endregion

        /// <summary>
        ///        Return an instance of IPurchaseOrderQuery
        /// </summary>
        public IPurchaseOrderQuery Query
        {
            get
            {
                if (query == null)
                {
                    query = this.EntityMapper as IPurchaseOrderQuery;
                }
                if (query == null)
                {
                    string message = string.Format("Purchase Order query type is not supported by the installed Application Connector");
                    throw new Exception(message);
                }
                return query;
            }
        }
        /// <summary>
        /// constructor
        /// </summary>
        public PurchaseOrder()
        {
            this.lines = new EntityCollection();
        }

        #region Public properties

        /// <summary>
        ///        Retrieves or sets the PurchOrdNo.              
        /// </summary>
        public BusinessString PONumber
        {
            get { return poNumber; }
            set { poNumber = value; }
        }

        /// <summary>
        ///        Retrieves or sets the Title.              
        /// </summary>
        public BusinessString POTitle
        {
            get { return poTitle; }
            set { poTitle = value; }
        }

        /// <summary>
        ///        Retrievess or sets the PurchOrdType.              
        /// </summary>
        public BusinessString POType
        {
            get { return poType; }
            set { poType = value; }
        }

        /// <summary>
        ///        Retrieves or sets the StoreId.              
        /// </summary>
        public BusinessId StoreId
        {
            get { return storeId; }
            set { storeId = value; }
        }

        /// <summary>
        ///        Retrieves or sets the WorksheetId.              
        /// </summary>
        public BusinessId WorksheetId
        {
            get { return worksheetId; }
            set { worksheetId = value; }
        }

        /// <summary>
        ///        Retrieves or sets the SupplierId.              
        /// </summary>
        public BusinessId SupplierId
        {
            get { return supplierId; }
            set { supplierId = value; }
        }

        /// <summary>
        ///        Retrieves or sets the OtherStoreId.              
        /// </summary>
        public BusinessId OtherStoreId
        {
            get { return otherStoreId; }
            set { otherStoreId = value; }
        }

        /// <summary>
        ///        Retrieves or sets the CurrencyId.              
        /// </summary>
        public BusinessId CurrencyId
        {
            get { return currencyId; }
            set { currencyId = value; }
        }

        /// <summary>
        ///        Retrieves or sets the OtherPOId.              
        /// </summary>
        public BusinessId OtherPOId
        {
            get { return otherPOId; }
            set { otherPOId = value; }
        }

        /// <summary>
        ///        Retrieves or sets the InventoryLocation.              
        /// </summary>
        public BusinessId InventoryLocation
        {
            get { return inventoryLocation; }
            set { inventoryLocation = value; }
        }

        /// <summary>
        ///        Retrieves or sets the BatchNumber.              
        /// </summary>
        public BusinessId BatchNumber
        {
            get { return batchNumber; }
            set { batchNumber = value; }
        }

        /// <summary>
        ///        Retrieves or sets the DateRequired.              
        /// </summary>
        public BusinessDateTime DateRequired
        {
            get { return dateRequired; }
            set { dateRequired = value; }
        }

        /// <summary>
        ///        Retrieves or sets the DatePlaced.              
        /// </summary>
        public BusinessDateTime DatePlaced
        {
            get { return datePlaced; }
            set { datePlaced = value; }
        }

        /// <summary>
        ///        Retrieves or sets the PurchOrdStatus.              
        /// </summary>
        public PurchaseOrder.Status POStatus
        {
            get { return poStatus; }
            set { poStatus = value; }
        }

        /// <summary>
        ///        Retrieves or sets the IsPlaced.              
        /// </summary>
        public bool IsPlaced
        {
            get { return isPlaced; }
            set { isPlaced = value; }
        }

        /// <summary>
        ///        Retrieves or sets the To.              
        /// </summary>
        public BusinessString To
        {
            get { return to; }
            set { to = value; }
        }

        /// <summary>
        ///        Retrieves or sets the Requisitioner.              
        /// </summary>
        public BusinessString Requisitioner
        {
            get { return requisitioner; }
            set { requisitioner = value; }
        }

        /// <summary>
        ///        Retrieves or sets the ConfirmingTo.              
        /// </summary>
        public BusinessString ConfirmingTo
        {
            get { return confirmingTo; }
            set { confirmingTo = value; }
        }

        /// <summary>
        ///        Retrieves or sets the FOBPoint.              
        /// </summary>
        public BusinessString FOBPoint
        {
            get { return fobPoint; }
            set { fobPoint = value; }
        }


        /// <summary>
        ///        Retrieves or sets the Terms.              
        /// </summary>
        public BusinessString Terms
        {
            get { return terms; }
            set { terms = value; }
        }

        /// <summary>
        ///        Retrieves or sets the Freight.              
        /// </summary>
        public BusinessString Freight
        {
            get { return freight; }
            set { freight = value; }
        }

        /// <summary>
        ///        Retrieves or sets the Remarks.              
        /// </summary>
        public BusinessString Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }

        /// <summary>
        ///        Retrieves or sets the ShipTo.              
        /// </summary>
        public BusinessString ShipTo
        {
            get { return shipTo; }
            set { shipTo = value; }
        }

        /// <summary>
        ///        Retrieves or sets the ShipVia.              
        /// </summary>
        public BusinessString ShipVia
        {
            get { return shipVia; }
            set { shipVia = value; }
        }

        /// <summary>
        ///        Retrieves or sets the ShippingCost.              
        /// </summary>
        public BusinessMoney ShippingCost
        {
            get { return shippingCost; }
            set { shippingCost = value; }
        }

        /// <summary>
        ///        Retrieves or sets the TaxRate.              
        /// </summary>
        public float TaxRate
        {
            get { return taxRate; }
            set { taxRate = value; }
        }

        /// <summary>
        ///        Retrieves or sets the ExchangeRate.              
        /// </summary>
        public double ExchangeRate
        {
            get { return exchangeRate; }
            set { exchangeRate = value; }
        }

        /// <summary>
        ///        Retrieves or sets the Processed.              
        /// </summary>
        public ProcessStatus Processed
        {
            get { return processed; }
            set { processed = value; }
        }

        /// <summary>
        ///        Retrieves or sets the ProcessDate.              
        /// </summary>
        public BusinessDateTime ProcessDate
        {
            get { return processDate; }
            set { processDate = value; }
        }

        public EntityCollection Lines
        {
            get { return lines; }
            set { lines = value; }
        }
        #endregion
    }
}
