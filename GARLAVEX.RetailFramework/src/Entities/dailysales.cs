namespace GARLAVEX.RetailFramework.Entities
{
	public class DailySales : Entity
	{
		#region Declarations
		private BusinessTypes.BusinessId _storeId;
		private BusinessTypes.BusinessId _type;
		private BusinessTypes.BusinessId _typeId;
		private BusinessTypes.BusinessMoney _total;
		private BusinessTypes.BusinessDateTime _date;
		#endregion

		public DailySales()
			: base() { }

		#region Properties
		/// <summary>
		/// Gets or Sets Store Id
		/// </summary>
		public BusinessTypes.BusinessId StoreId
		{
			get { return _storeId; }
			set { _storeId = value; }
		}

		/// <summary>
		/// Gets or Sets Date
		/// </summary>
		public BusinessTypes.BusinessDateTime Date
		{
			get { return _date; }
			set { _date = value; }
		}

		/// <summary>
		/// Gets or sets Type Id
		/// </summary>
		public BusinessTypes.BusinessId Type
		{
			get { return _type; }
			set { _type = value; }
		}

		/// <summary>
		/// Gets or sets Primary Id of the source record.
		/// </summary>
		public BusinessTypes.BusinessId TypeId
		{
			get { return _typeId; }
			set { _typeId = value; }
		}

		/// <summary>
		/// Gets or Sets Total 
		/// </summary>
		public BusinessTypes.BusinessMoney Total
		{
			get { return _total; }
			set { _total = value; }
		}
		#endregion
	}
}
