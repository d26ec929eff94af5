namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Queries an application connector's mapper offers for LoyaltyDiscountAssoc.
	/// </summary>
	public interface ILoyaltyDiscountQuery
	{
	}
}
