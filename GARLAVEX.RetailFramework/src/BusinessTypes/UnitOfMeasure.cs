/*
 * Stores a unit of measure as one nullable string business type: the constructors or the Value
 * setter fill the field, ObjectValue, ToString and IsValueNull read it, and BaseType gives string.
 */
using System;
using System.Data.SqlClient;

namespace GARLAVEX.RetailFramework.BusinessTypes
{
	/// <summary>
	/// Summary description for UnitOfMeasure.
	/// </summary>
	public class UnitOfMeasure : BusinessType
	{
		#region private data member
		private string value;
		#endregion


		#region Constructors

		public UnitOfMeasure()
		{
		}

		public UnitOfMeasure(string value)
		{
			this.value = value;
		}

		public override object ObjectValue
		{
			get { return value; }
		}
		public UnitOfMeasure(UnitOfMeasure value)
		{
			// Copying from null leaves the value null rather than throwing.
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
			// May return null; the static ToString(UnitOfMeasure) gives NullType in that case.
			return value;
		}

		public static string ToString(UnitOfMeasure value)
		{
			if (value != null && value.Value != null)
				return value.Value.ToString();
			else
				return NullType;
		}

		#endregion

	}
}
