/*
 * Holds a product's price levels: base price, MSRP and three further levels, all as BusinessMoney
 * with no rule linking them. Product keeps one Price, and its DataSyncCopyTo hands the same Price
 * object to the target product.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities 
{
	/// <summary>
	/// Price (Price) class
	/// </summary>
	public class Price : Entity
	{
		#region Instance Fields
		private BusinessMoney basePrice;
		private BusinessMoney msrp;
		private BusinessMoney level1;
		private BusinessMoney level2;
        private BusinessMoney level3;
		#endregion

		#region ClassMembers
        public Price()
        {
        }

        #region AutoGenProperties
		public BusinessMoney Base
		{
			get { return basePrice;  }
			set { basePrice = value; }
		}

        public BusinessMoney MSRP
        {
            get { return msrp; }
            set { msrp = value; }
        }

		public BusinessMoney Level1
		{
			get { return level1;  }
			set { level1 = value; }
		}

		public BusinessMoney Level2
		{
			get { return level2;  }
			set { level2 = value; }
		}

		public BusinessMoney Level3
		{
			get { return level3;  }
			set { level3 = value; }
		}
		#endregion AutoGenProperties

		#endregion ClassMembers
	}
}
