using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using System.Collections;

namespace GARLAVEX.AppConnectors.HQ
{
    public class ProductMapper : DBEntityMapper
    {
        public ProductMapper():base(typeof(Product))
        {
        }


        public override void DeleteEntity(Entity entity, bool fMarkDeletedEntity)
        {
            //get variants for this product
            ArrayList variants = new ArrayList();
            ProductVariant temp = BusinessRegistry.Factory.CreateEntity<ProductVariant>();
            variants = temp.EntityMapper.Search("ProductRemoteId",(int)entity.Id);

            //delete the children
            foreach(ProductVariant pv in variants)
            {
                pv.EntityMapper.DeleteEntity(pv, fMarkDeletedEntity);
            }

            //now delete the product itself
            base.DeleteEntity(entity, fMarkDeletedEntity);
        }


        /// <summary>
        /// given the product object...determine if we wish to add Quantity and Tax doing this as we need to get a store_product record
        /// which is part of the Product entity object....doing this due to the relationship between store_product and item. Everytime an item is loaded....
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnPostLoadEntity(Entity entity)
        {
            StoreProduct taxStoreProd = null;
            StoreProduct priceStoreProd = null;

            Product prod = (Product )entity;
   
            ArrayList stores = BusinessRegistry.Factory.CreateEntity<Store>().EntityMapper.GetAll();
            foreach (Store store in stores)
            {
                StoreProduct temp = FindStoreProduct(prod, store.Id);
                if (temp != null)
                {
                    if (HQConnectorConfig.Current.TaxStoreId == (int)store.Id)
                        taxStoreProd = temp;

                    if (HQConnectorConfig.Current.PriceStoreId == (int)store.Id)
                        priceStoreProd = temp;
                }
            }

            if (taxStoreProd != null)
                prod.TaxId = taxStoreProd.TaxId;

            if (!HQConnectorConfig.Current.InventoryAllStores)
            {
                //this will only get inventory for the configured stores
                prod.Quantity = 0;
                prod.QuantityCommitted = 0;
                foreach (int id in HQConnectorConfig.Current.InventoryStoreList)
                {
                    StoreProduct storeProduct = FindStoreProduct(prod, new BusinessId(id));
                    if (storeProduct != null)
                    {
                        prod.Quantity += System.Convert.ToInt32(storeProduct.Quantity);
                        prod.QuantityCommitted += System.Convert.ToInt32(storeProduct.QuantityCommitted);
                    }
                }
            }


            if (priceStoreProd != null)
            {
                prod.Price.Base = priceStoreProd.Price.Base;
                prod.Price.Level1 = priceStoreProd.Price.Level1;
                prod.Price.Level2 = priceStoreProd.Price.Level2;
                prod.Price.Level3 = priceStoreProd.Price.Level3;
            }
        }


        protected override void OnPostSaveEntity(Entity entity, bool isEntitySync, EntitySaveType saveType)
        {
            Product prod = (Product)entity;

            if (BusinessType.IsNull(prod.Id))
                throw new System.ArgumentNullException("Product Id");    //this is an invalid object

            if (saveType != EntitySaveType.GARLAVEXOnly)
            {
                //verify that each of the stores have a store_product associated with this object
                //get all the stores
                ArrayList stores = BusinessRegistry.Factory.CreateEntity<Store>().EntityMapper.GetAll();
                foreach (Store store in stores)
                {
                    //find the store_product if we have one
                    StoreProduct temp = FindStoreProduct(prod, store.Id);
                    if (temp == null)
                    {
                        //create if not exist
                        temp = CreateStoreProduct(prod.Id, store.Id);
                        prod.StoreProducts.Add(temp);
                    }
                }
            }
        }


        #region Helper Methods

        /// <summary>
        /// create a new record in the store_product table...
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="storeId"></param>
        /// <returns></returns>
        static private StoreProduct CreateStoreProduct(BusinessId productId, BusinessId storeId)
        {
            StoreProduct temp = BusinessRegistry.Factory.CreateEntity<StoreProduct>();
            temp.ProductId = productId;
            temp.StoreId = storeId;
            temp.EntityMapper.Save(temp);

            return temp;
        }

        /// <summary>
        /// find a store product in an item record...if the store proudct not found return null
        /// </summary>
        /// <param name="product"></param>
        /// <param name="storeId"></param>
        /// <returns></returns>
        static private StoreProduct FindStoreProduct(Product product, BusinessId storeId)
        {
            if (product.StoreProducts == null || product.StoreProducts.Count == 0)
                return null;

            foreach (StoreProduct temp in product.StoreProducts)
            {
                if (temp.StoreId == storeId)
                    return temp;
            }

            return null;
        }
        #endregion
    }
}
