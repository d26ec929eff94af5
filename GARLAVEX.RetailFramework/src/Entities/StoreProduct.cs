/*
 * Carries per-store data for a product: the store and product Ids that link it, a tax Id, on-hand
 * and committed quantities, a price, and lower and upper money bounds.
 * ProductInventory.StoreProducts finds these rows by searching on ProductId, which ties each store
 * record back to one product.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public class StoreProduct : Entity
	{
		// fields
		private BusinessId _productId;
		private BusinessId _storeId;
		private BusinessId _taxId;
		/// <summary>
		/// Quantities here are double while ProductInventory keeps int counts, so a store row can
		/// hold fractional amounts.
		/// </summary>
		private double _quantity;
		private double _quantityCommitted;
		private BusinessMoney _lowerPriceBound;
		private BusinessMoney _upperPriceBound;
		/// <summary>
		/// Price is a separate entity type held by reference and not loaded lazily. It stays null
		/// until assigned.
		/// </summary>
		private Price _price;

		#region Properties
		/// <summary>
		///		ProductId
		/// </summary>
		public BusinessId ProductId
		{
			get { return _productId; }
			set { _productId = value; }
		}
		/// <summary>
		///		StoreId
		/// </summary>
		public BusinessId StoreId
		{
			get { return _storeId; }
			set { _storeId = value; }
		}
		/// <summary>
		///		TaxId
		/// </summary>
		public BusinessId TaxId
		{
			get{ return _taxId; }
			set{ _taxId = value; }
		}
		/// <summary>
		///		Quantity
		/// </summary>
		public double Quantity
		{
			get{ return _quantity; }
			set{ _quantity = value; }
		}
		/// <summary>
		///		QuantityCommitted
		/// </summary>
		public double QuantityCommitted
		{
			get{ return _quantityCommitted; }
			set{ _quantityCommitted = value; }
		}
		/// <summary>
		///		LowerPriceBound
		/// </summary>
		public BusinessMoney LowerPriceBound
		{
			get{ return _lowerPriceBound; }
			set{ _lowerPriceBound = value; }
		}
		/// <summary>
		///		UpperPriceBound
		/// </summary>
		public BusinessMoney UpperPriceBound
		{
			get{ return _upperPriceBound; }
			set{	_upperPriceBound = value; }
		}
		/// <summary>
		///		Price
		/// </summary>
		public Price Price
		{
			get{ return _price; }
			set{ _price = value; }
		}
		#endregion
	}
}
