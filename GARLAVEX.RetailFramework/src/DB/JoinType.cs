/*
 * Names six join kinds, from None to FullOuterJoin, numbered 0 to 5.
 */
namespace GARLAVEX.RetailFramework.DB
{
	public enum JoinType
	{
		None,
		PrimaryTable,
		InnerJoin,
		LeftOuterJoin,
		RightOuterJoin,
		FullOuterJoin
	}
}
