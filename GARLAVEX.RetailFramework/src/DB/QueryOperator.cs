/*
 * Eight query operators; EqualTo is zero and so the default.
 */
namespace GARLAVEX.RetailFramework.DB
{
	public enum QueryOperator
	{
		EqualTo,
		NotEqualTo,
		GreaterThan,
		GreaterThanOrEqual,
		LessThan,
		LessThanOrEqual,
		Null,
		NotNull
	}
}
