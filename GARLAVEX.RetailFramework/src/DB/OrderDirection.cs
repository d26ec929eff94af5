/*
 * Two sort directions; Ascending is zero and so the default.
 */
namespace GARLAVEX.RetailFramework.DB
{
	public enum OrderDirection
	{
		Ascending,
		Descending
	}
}
