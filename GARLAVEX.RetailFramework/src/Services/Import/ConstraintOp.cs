/*
 * Import constraint operators; Null is zero, the unset default.
 */
namespace GARLAVEX.RetailFramework.Services.Import {
	public enum ConstraintOp {
		Null,
		Equals,
		NotEquals,
		StartsWith,
		StartsWithout
	}
}
