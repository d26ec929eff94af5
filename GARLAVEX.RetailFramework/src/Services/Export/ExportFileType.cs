/*
 * Export file kinds; Null is zero, so an unset value reads as Null.
 */
namespace GARLAVEX.RetailFramework.Services.Export {
	public enum ExportFileType {
		Null,
		Text,
		Xml
	}
}
