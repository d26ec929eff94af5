/*
 * Actions for several matched rows: Null zero, UseFirst one, Fail two.
 */
namespace GARLAVEX.RetailFramework.Services.Import {
	public enum MultipleRowAction {
		Null,
		UseFirst,
		Fail
	}
}
