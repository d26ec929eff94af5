/*
 * Two ways to combine search terms; And is the zero default.
 */
namespace GARLAVEX.RetailFramework.DB
{
	public enum SearchLogical
	{
		And,
		Or
	}
}
