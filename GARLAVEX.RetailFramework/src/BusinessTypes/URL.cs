/*
 * Holds one nullable string as a business type; the constructors and the Value setter store it,
 * ObjectValue, ToString and IsValueNull all read that same field, and BaseType reports string.
 */
using System;

namespace GARLAVEX.RetailFramework.BusinessTypes
{
	/// <summary>
	/// Summary description for URL.
	/// </summary>
	public class URL : BusinessType
	{
		#region private data member
		private string value;
		#endregion		

		#region Constructors

		[System.Diagnostics.DebuggerStepThrough]
		public URL()
		{
		}

		public override object ObjectValue
		{
			get { return value; }
		}

		[System.Diagnostics.DebuggerStepThrough]
		public URL (string value)
		{
			this.value = value;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public URL(URL value)
		{
			// A null source leaves the field null, so IsValueNull is then true.
			if(value != null )
			{
				this.value = value.Value;
			}			
		}

		#endregion		
	
		#region base type

		public override System.Type BaseType
		{
			get
			{
				return typeof(string);
			}
		}

		#endregion

		#region Accessors

		//Property for Value
		public string Value
		{
			get{ return value; }
			set{ this.value = value ;}
		}
		
		protected override bool IsValueNull 
		{
			get{ return this.value == null; }
		}

		
		#endregion

		#region methods
		public override string ToString()
		{
			// Returns null when unset; the static overload returns NullType instead.
			return value;
		}

		public static string ToString(URL value)
		{
			// Both the wrapper and its Value must be non-null, else NullType is returned.
			if (value != null && value.Value != null)
				return value.Value.ToString();
			else
				return NullType;
		}

		#endregion
	}
}
