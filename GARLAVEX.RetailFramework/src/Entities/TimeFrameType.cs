/*
 * Two time frame kinds; DateRange is zero and the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum TimeFrameType
	{
		DateRange,
		Forever
	}
}
