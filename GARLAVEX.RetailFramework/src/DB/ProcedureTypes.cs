/*
 * Null is zero, so an unset ProcedureTypes field reads as Null.
 */
namespace GARLAVEX.RetailFramework.DB
{
	public enum ProcedureTypes
	{
		Null,
		IsSyncNeeded,
		SyncUpdate
	}
}
