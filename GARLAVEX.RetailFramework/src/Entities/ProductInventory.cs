/*
 * Holds a product's on-hand and committed counts and copies both onto another ProductInventory
 * during data synchronization. The matching StoreProduct rows are fetched lazily by searching the
 * StoreProduct mapper on ProductId equal to this entity's Id.
 */
using System;
using System.Collections;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
	[DTO(typeof(ProductInventoryDTO), "ProductInventory", "ProductInventory")]
	public class ProductInventory : Entity
	{
		public ProductInventory() : base() { }

        #region properties
		/// <summary>
		///        Quantity
		/// </summary>
		public int Quantity 
		{
			get { return this._quantity; }
			set { this._quantity = value; }
		}
    
		/// <summary>
		///        QuantityCommitted
		/// </summary>
		public int QuantityCommitted
		{
			get { return this._quantityCommitted; }
			set { this._quantityCommitted = value; }
		}

		/// <summary>
		///        StoreProducts
		/// </summary>
		public ArrayList StoreProducts	
		{
			get 
			{	
				// Lazy load assurance
				if (_storeProducts == null) _storeProducts = BusinessRegistry.Factory.CreateEntity<StoreProduct>().EntityMapper.Search("ProductId", this.Id);
				return _storeProducts;
			}
		}

        #endregion
        #region private fields
		private int _quantity;
		private int _quantityCommitted;
		private ArrayList _storeProducts;
        #endregion
        #region synchronization logic
		public override void DataSyncCopyTo(Entity entityTo)
		{
			ProductInventory pi = entityTo as ProductInventory;
			base.DataSyncCopyTo(entityTo);

			// Only the two counts are copied. StoreProducts is not copied, so the target loads its
			// own list on first read.
			pi.Quantity = this.Quantity;
			pi.QuantityCommitted = this.QuantityCommitted;
		}
        #endregion
	}
}
