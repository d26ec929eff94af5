/*
 * Property value sources 0 to 5; Null is the unset default.
 */
namespace GARLAVEX.RetailFramework.Services.Import {
	public enum PropSource {
		Null,
		Import,
		Entity,
		Constant,
		Expression,
		Function
	}
}
