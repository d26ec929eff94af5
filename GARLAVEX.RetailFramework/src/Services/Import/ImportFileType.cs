/*
 * Import file kinds; Null is zero and SingleRecord is three.
 */
namespace GARLAVEX.RetailFramework.Services.Import {
	public enum ImportFileType {
		Null,
		Text,
		Xml,
		SingleRecord
	}
}
