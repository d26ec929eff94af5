using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Represents a inventory message left over from offline transactions for the current store and terminal.
	/// </summary>
	public class OfflineInventory : Entity
	{

		#region Private Variables
		private BusinessId _storeId;
		private BusinessId _itemId;
		private BusinessId _reasonCodeId;
		private BusinessQuantity _quantity;
		private BusinessId _purchaseOrderId;
		private BusinessString _comment;
		#endregion

		#region Construtcors

		public OfflineInventory()
		{

		}
		#endregion

		#region Public Properties

		/// <summary>
		/// The store where the offline inventory adjustment was created.
		/// </summary>
		public BusinessId StoreId { get{return _storeId;} set{_storeId=value;} }
		/// <summary>
		/// The Id of the item that was enqueued for inventory adjustment.
		/// </summary>
		public BusinessId ItemId { get{return _itemId;} set{_itemId=value;} }
		/// <summary>
		/// The reason the inventory was adjusted.
		/// </summary>
		public BusinessId ReasonCodeId { get{return _reasonCodeId;} set{_reasonCodeId=value;} }
		/// <summary>
		/// The quantity of the item to adjust.
		/// </summary>
		public BusinessQuantity Quantity { get{return _quantity;} set{_quantity=value;} }
		/// <summary>
		/// An optional purchase order if required for the adjustment.
		/// </summary>
		public BusinessId PurchaseOrderId{ get{return _purchaseOrderId;} set{_purchaseOrderId=value;} }
		/// <summary>
		/// Comment for the adjustment.
		/// </summary>
		public BusinessString Comment { get{return _comment;} set{_comment=value;} }

		#endregion

	}
}
