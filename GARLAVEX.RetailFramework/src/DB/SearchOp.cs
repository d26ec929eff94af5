/*
 * Ten search operators numbered 0 to 9; Equal is the default.
 */
namespace GARLAVEX.RetailFramework.DB
{
	public enum SearchOp
	{
		Equal,
		NotEqual,
		GreaterThan,
		GreaterThanOrEqual,
		LessThan,
		LessThanOrEqual,
		Like,
		IsNull,
		IsNotNull,
		In
	}
}
