/*
 * Kinds of table a TableDefinition can carry in its Type attribute.
 */
namespace GARLAVEX.RetailFramework.DB
{
	public enum TableType
	{
		Configuration,
		Protocol,
		Log
	}
}
