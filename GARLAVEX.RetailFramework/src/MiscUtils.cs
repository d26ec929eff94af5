/*
 * Converts loosely typed values, such as database column values, to a target type or enum. Null,
 * DBNull and a null target type all give null.
 */
using System;
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework
{
	public static class MiscUtils
	{
		public static object ConvertType(object obj, Type type) {
			if (obj == null || obj == DBNull.Value || type == null) {
				return null;
			}

			// A business type asked for its own base type gives back its "Value" property and is
			// not passed to Convert.
			if (obj is BusinessTypes.BusinessType && type == ((BusinessTypes.BusinessType) obj).BaseType)
			{
				return ((BusinessTypes.BusinessType) obj).GetPropertyValue("Value");
			}

			return Convert.ChangeType(obj, type);
		}

		public static object ConvertEnum(object obj, Type type) {
			if (obj == null || obj == DBNull.Value || type == null) {
				return null;
			}

			object retVal = null;
			if (obj.GetType() == typeof (string))
			{
				// Strings are parsed by enum member name; other values are treated as the
				// underlying number.
				retVal = Enum.Parse(type, (string) obj);
			}
			else
			{
				retVal = Enum.ToObject(type, obj);
			}

			return retVal;

		}

	}
}
