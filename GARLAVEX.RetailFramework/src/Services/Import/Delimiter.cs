/*
 * Field delimiters for import; Comma is zero and the default.
 */
namespace GARLAVEX.RetailFramework.Services.Import {
	public enum Delimiter {
		Comma,
		Tab
	}
}
