/*
 * Two states; Active is zero and so the default, Inactive one.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum ProductStatus {
		Active					= 0,
		Inactive				= 1
	}
}
