using System;

namespace GARLAVEX.RetailFramework.BusinessTypes
{
	/// <summary>
	/// Use BusinessType as a base class for value objects
	/// </summary>
	/// <remarks>BusinessTypes cannot have relationships.</remarks>
	[System.Diagnostics.DebuggerDisplay("{GetType().Name (Value={ObjectValue.ToString()})")]
	public abstract class BusinessType : BusinessObject
	{
		/// <summary>
		/// To be return to Db if the business type is null
		/// </summary>
		protected const string NullType = "{Null}";

		/// <summary>
		/// Identify the type of value held by the BusinessType
		/// </summary>
		public abstract Type BaseType {get;}

		/// <summary>
		/// IsValueNull, represent Null orthogonal to .NET
		/// </summary>
		protected abstract Boolean IsValueNull {get;}

		/// <summary>
		/// A typed property that provides access to the contents if the BusinessType 
		/// </summary>
		public abstract Object ObjectValue {get;}

		/// <summary>
		/// Determine if the Specified BusinessType is Nul
		/// </summary>
		/// <param name="value">Any instance of a BusinessType</param>
		/// <returns>value == null or value.IsValueNull</returns>
		public static Boolean IsNull(BusinessType value)
		{
			return (value == null || value.IsValueNull);
		}
	}
}
