/*
 * Two modes; Apply is zero and the default, Exclude is one.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum DiscountMode
	{
		Apply,
		Exclude
	}
}
