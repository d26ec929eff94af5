/*
 * Import conversion kinds; Null is zero, followed by three conversions.
 */
namespace GARLAVEX.RetailFramework.Services.Import {
	public enum DataConvertType {
		Null,
		Concatenate,
		BooleanToSalesTaxId,
		BooleanToBit
	}
}
