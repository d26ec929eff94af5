using System;

namespace GARLAVEX.RetailFramework.Entities
{
	///<remarks>
	/// Do Not Make Nullable, this is not a Nullable type
	///</remarks>
	public enum ProductItemType {
		Standard				= 0,
		eProduct				= 1,
		Alcohol					= 2,
		GiftCardNew				= 3,
        GiftCardRenew			= 4
    }
}
