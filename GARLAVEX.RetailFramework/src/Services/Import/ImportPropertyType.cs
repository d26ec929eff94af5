/*
 * Import property kinds; Null is zero and the unset default.
 */
namespace GARLAVEX.RetailFramework.Services.Import {
	public enum ImportPropertyType {
		Null, 
		Lookup,
		Convert,
		Constant
	}
}
