using System;

namespace GARLAVEX.RetailFramework.Entities
{
	public enum RecallType {
		None				= 0,
		Return				= 1,	// customer requests a return
		Repost				= 2,	// repost as a sale (customer picks some more item(s) and wants everything in one bag)
		Void				= 3,	// Abort this sale order (customer puts stuff back and wants a receipt)
		Order				= 4,	// recall a remote order (Phone, web, etc)
		Hold				= 5,	// recall an order with a status of Hold
	}
}
