/*
 * Builds its whole message from the function, context, object, property name and exception text,
 * with placeholders for nulls. For example, fct "Save", propName "Price" and everything else null
 * give "Save - Invalid Property - 'Price' for Object {NullObject} {NullException}!".
 */
using System;

namespace GARLAVEX.RetailFramework
{
	public class InvalidPropertyException : ApplicationException
	{

		public InvalidPropertyException(string fct, string context, object obj, string propName, Exception e) :
			base( (fct == null ? "{NullFunction}" : fct)
					+ (context == null ? ""  : " " + context)
					+ " - Invalid Property - '" 
					+ (propName == null ? "{NullProperty}" : propName)
					+ "' for Object " + (obj == null ? "{NullObject}" : obj.ToString()) + " "
					+ (e == null ? "{NullException}" : e.ToString()) + "!"
					)
		{
		}

		public InvalidPropertyException(string fct, string context, object obj, string propName) :
			this(fct, context, obj, propName, null)
		{
		}

	}
}
