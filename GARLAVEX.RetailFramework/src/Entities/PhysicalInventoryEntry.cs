/*
 * Records one count in a physical inventory: the inventory, location, bin and product, the
 * quantity counted, price, cost and initials. The counted Product is loaded lazily from ProductId
 * and cached, and changing ProductId drops that cache so the next read loads the new product.
 * Query exposes the mapper as an IPhysicalInventoryEntryQuery.
 */
using System;

using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class PhysicalInventoryEntry : Entity
    {
        private BusinessId physicalInventoryId;
        private BusinessId locationId;
        private BusinessString binLocation;
        private BusinessId productId;
        private BusinessMoney price;
        private BusinessMoney cost;
        private int quantityCounted;

        private Product inventoryProduct = null;
        private BusinessString initials;

        /// <summary>
        /// Cached per entry. Query fills it on first use and throws when the mapper does not
        /// implement IPhysicalInventoryEntryQuery.
        /// </summary>
        private IPhysicalInventoryEntryQuery query = null;
        public IPhysicalInventoryEntryQuery Query
        {
            get
            {
                if (query == null)
                {
                    query = EntityMapper as IPhysicalInventoryEntryQuery;
                }
                if (query == null)
                {
                    string msg = string.Format("Physical Inventory Entry query type is not supported by the installed Application Connector");
                    throw (new Exception(msg));
                }
                return query;
            }
        }
        
        public BusinessId PhysicalInventoryId
        {
            get { return physicalInventoryId; }
            set { physicalInventoryId = value; }
        }
        public BusinessId LocationId
        {
            get { return locationId; }
            set { locationId = value; }
        }
        public BusinessString BinLocation
        {
            get { return binLocation; }
            set { binLocation = value; }
        }
        public int QuantityCounted
        {
            get { return quantityCounted; }
            set { quantityCounted = value; }
        }

        public BusinessId ProductId
        {
            get { return productId;	}
            set
            {
                // Clearing the cached product keeps InventoryProduct in step with the new id.
                productId = value;
                inventoryProduct = null;
            }
        }

        public BusinessMoney Price
        {
            get { return  price;	}
            set {  price = value;	}
        }

        public BusinessMoney Cost
        {
            get { return  cost;	}
            set {  cost = value;  }
        }

        public Product InventoryProduct
        {
            get 
            {
                // Loads only when nothing is cached and productId is not null. Assigning
                // InventoryProduct directly does not change ProductId, so the two can disagree.
                if ( (inventoryProduct == null) && (!BusinessType.IsNull(productId)) )
                {
                    inventoryProduct = BusinessRegistry.Factory.Load<Product>( productId );
                }
                return inventoryProduct;
            }
            set { inventoryProduct = value; }
        }

        public BusinessString Initials
        {
            get { return initials; }
            set { initials = value; }
        }
    }

}
