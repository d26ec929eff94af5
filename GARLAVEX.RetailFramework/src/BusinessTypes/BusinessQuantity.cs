/*
 * Wraps a float quantity of goods as a BusinessType whose value is never null. Only a null
 * reference counts as missing, and both the conversion to float and addition read a null reference
 * as zero.
 */
using System;
using System.Diagnostics;

namespace GARLAVEX.RetailFramework.BusinessTypes
{
	/// <summary>
	/// Quantity of goods.
	/// </summary>
	[DebuggerDisplay("{value} [BusinessQuantity]")]
	public class BusinessQuantity : BusinessType
	{
		private float value;

		[DebuggerStepThrough]
		public BusinessQuantity()
		{
		}

		[DebuggerStepThrough]
		public BusinessQuantity(float value)
		{
			this.value = value;
		}

		[DebuggerStepThrough]
		public BusinessQuantity(BusinessQuantity value)
		{
			if (value != null)
			{
				this.value = value.Value;
			}
		}

		public override Type BaseType
		{
			get { return typeof(float); }
		}

		public override object ObjectValue
		{
			get { return this.value; }
		}

		public float Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		protected override bool IsValueNull
		{
			// Every quantity, zero included, is a real value, so only a null reference counts as
			// null here.
			get { return false; }
		}

		public override string ToString()
		{
			return this.value.ToString();
		}

		public static string ToString(BusinessQuantity value)
		{
			if (value == null)
			{
				return NullType;
			}
			return value.Value.ToString();
		}

		public static implicit operator float(BusinessQuantity value)
		{
			return value == null ? 0.0f : value.Value;
		}

		public static explicit operator BusinessQuantity(float value)
		{
			return new BusinessQuantity(value);
		}

		public static BusinessQuantity operator +(BusinessQuantity a, BusinessQuantity b)
		{
			// Both operands are converted implicitly to float, so a null operand counts as 0: 2.5
			// plus null gives a new 2.5. The result is always a new instance.
			return new BusinessQuantity((float)a + (float)b);
		}
	}
}
