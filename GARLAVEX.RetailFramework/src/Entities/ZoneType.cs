/*
 * Three zone kinds numbered 0 to 2; DefaultZone is the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum ZoneType
	{
		DefaultZone,
		ZoneByZip,
		ZoneByState
	}
}
