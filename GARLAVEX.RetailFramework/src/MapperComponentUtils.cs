using System.Data.SqlTypes;
using System.Data.SqlClient;

namespace GARLAVEX.RetailFramework
{
	/// <summary>
	/// Copies a flag between a bool property and an int field, in the direction set by IsLoad.
	/// Loading maps any nonzero value to true, and saving writes 1 or 0.
	/// </summary>
	public class MapperComponentUtils {
		public MapperComponentUtils() {}
		public void BoolPropToIntField(ref bool boolProp, ref int intField) {
			if (IsLoad) {
				if (intField == 0) {
					boolProp = false;
					return;
				} else {
					boolProp = true;
					return;
				}
			} else {
				if (boolProp) {
					intField = 1;
				} else {
					intField = 0;
				}
			}
		}
		public bool Direction;
		public bool IsLoad;
	}
}
