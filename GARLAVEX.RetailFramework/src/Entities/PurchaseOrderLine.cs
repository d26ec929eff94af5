using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class PurchaseOrderLine : Entity
    {
        # region Private Variable

        private BusinessString orderNumber;
        private BusinessId purchaseOrderId;
        private BusinessId storeId;
        private BusinessId inventoryOfflineId;
        private double ordered;
        private double received;
        private double receivedToDate;
        private BusinessId itemId;
        private BusinessString itemDescription;
        private BusinessMoney price;
        private double taxRate;
        private Product poProduct;
        static IPurchaseOrderLineQuery query = null;

        #endregion

        /// <summary>
        ///        Return an instance of IPurchaseOrderLineQuery
        /// </summary>
        public IPurchaseOrderLineQuery Query
        {
            get
            {
                if (query == null)
                {
                    query = this.EntityMapper as IPurchaseOrderLineQuery;
                }
                if (query == null)
                {
                    string message = string.Format("Purchase Order Line query type is not supported by the installed Application Connector");
                    throw new Exception(message);
                }
                return query;
            }
        }

        #region Public properties

        /// <summary>
        ///        Retrieves or sets the OrderNumber.              
        /// </summary>
        public BusinessString OrderNumber
        {
            get { return orderNumber; }
            set { orderNumber = value; }
        }

        /// <summary>
        ///        Retrieves or sets the PurchOrder.              
        /// </summary>
        public BusinessId PurchaseOrderId
        {
            get { return purchaseOrderId; }
            set { purchaseOrderId = value; }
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
        ///        Retrieves or sets the InventoryOffline.              
        /// </summary>
        public BusinessId InventoryOfflineId
        {
            get { return inventoryOfflineId; }
            set { inventoryOfflineId = value; }
        }

        /// <summary>
        ///        Retrieves or sets the Ordered.              
        /// </summary>
        public double Ordered
        {
            get { return ordered; }
            set { ordered = value; }
        }

        /// <summary>
        ///        Retrieves or sets the Received.              
        /// </summary>
        public double Received
        {
            get { return received; }
            set { received = value; }
        }

        /// <summary>
        ///        Retrieves or sets the RecvToDate.              
        /// </summary>
        public double ReceivedToDate
        {
            get { return receivedToDate; }
            set { receivedToDate = value; }
        }

        /// <summary>
        ///        Retrieves or sets the ItemId.              
        /// </summary>
        public BusinessId ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }

        /// <summary>
        ///        Retrieves or sets the ItemDesc.              
        /// </summary>
        public BusinessString ItemDescription
        {
            get { return itemDescription; }
            set { itemDescription = value; }
        }

        /// <summary>
        ///        Retrieves or sets the Price.              
        /// </summary>
        public BusinessMoney Price
        {
            get { return price; }
            set { price = value; }
        }

        /// <summary>
        ///        Retrieves or sets the TaxRate.              
        /// </summary>
        public double TaxRate
        {
            get { return taxRate; }
            set { taxRate = value; }
        }

        /// <summary>
        /// Lazy load to get product
        /// </summary>
        public Product POProduct
        {
            get
            {
                if (this.poProduct == null)
                {
                    this.poProduct = BusinessRegistry.Factory.Load<Product>(this.itemId);
                }
                return this.poProduct;
            }
            set
            {
                this.poProduct = value;
            }
        }

        #endregion
    }
}
