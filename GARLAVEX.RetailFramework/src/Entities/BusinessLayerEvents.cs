/*
 * Six business-layer event kinds, numbered zero to five in order.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum BusinessLayerEvents
	{
		AddToTransaction,
		SetCustomer,
		PreTransaction,
		PostTransaction,
		OrderClose,
		CalculateDiscounts
	}
}
