/*
 * Club intervals with explicit values 0 to 2; Monthly is the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum ClubInterval {
		Monthly					= 0,
		Quarterly				= 1,
		OnEvent					= 2
	}
}
