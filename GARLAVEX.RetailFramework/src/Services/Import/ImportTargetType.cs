/*
 * Two import targets; Local is zero and so the default.
 */
namespace GARLAVEX.RetailFramework.Services.Import {
	public enum ImportTargetType {
		Local,
		Director
	}
}
