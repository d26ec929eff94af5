/*
 * Holds a percentage as a decimal where the stored number is the percent itself, so 15 means
 * fifteen percent, and applies it to plain decimals or money amounts by dividing by 100. Null
 * inputs fall back to defaults instead of throwing: copying from null leaves zero, the static
 * ToString returns NullType, and the decimal cast yields zero.
 */
using System;
using System.Diagnostics;

namespace GARLAVEX.RetailFramework.BusinessTypes
{
	#region BusinessPercent

	/// <summary>
	/// Percentage value.
	/// </summary>
	[DebuggerDisplay("{value} [BusinessPercent]")]
	public class BusinessPercent : BusinessType
	{
		private decimal value;

		[DebuggerStepThrough]
		public BusinessPercent()
		{
		}

		public override object ObjectValue
		{
			get
			{
				return this.value;
			}
		}


		[DebuggerStepThrough]
		public BusinessPercent(decimal value )
		{
			this.value = value;
		}

		[DebuggerStepThrough]
		public BusinessPercent(BusinessPercent value)
		{
			// A null source leaves the field at its default of zero.
			if(value != null)
			{
				this.value = value.Value;
			}
		}


		#region IBusinessType Members

		public override Type BaseType
		{
			get
			{
				return typeof(decimal);
			}
		}

		public decimal Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		/// <summary>
		/// A decimal field always has a value, so this is fixed at false.
		/// </summary>
		protected override bool IsValueNull
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region override

		public override string ToString()
		{
			return this.value.ToString();
		}

		public static string ToString(BusinessPercent value)
		{
			if(value == null)
			{
				return NullType;
			}
			return value.Value.ToString();
		}

		#endregion

		#region Cast operators
		
		public static explicit operator decimal(BusinessPercent percent)
		{
			if( percent == null)
			{
				return 0.0m;
			}
			return percent.Value;
		}

		public decimal PercentOf(decimal percentOf)
		{
			// For example, a value of 15 applied to 200 gives 200 * 0.15 = 30.
			return percentOf * (this.value / 100.0m);
		}

		public BusinessMoney PercentOf(BusinessMoney percentOf)
		{
			decimal amount = (decimal)percentOf * ( this.value / 100.0m);

			return new BusinessMoney( amount);
		}
		#endregion
	}

	#endregion
}
