/*
 * Wraps a decimal amount as a BusinessType whose value is never null. Only a null reference counts
 * as missing, and both the conversion to decimal and subtraction read a null reference as zero.
 */
using System;
using System.Diagnostics;

namespace GARLAVEX.RetailFramework.BusinessTypes
{
	/// <summary>
	/// Amount of money.
	/// </summary>
	[DebuggerDisplay("{value} [BusinessMoney]")]
	public class BusinessMoney : BusinessType
	{
		private decimal value;

		[DebuggerStepThrough]
		public BusinessMoney()
		{
		}

		[DebuggerStepThrough]
		public BusinessMoney(decimal value)
		{
			this.value = value;
		}

		[DebuggerStepThrough]
		public BusinessMoney(BusinessMoney value)
		{
			if (value != null)
			{
				this.value = value.Value;
			}
		}

		public override Type BaseType
		{
			get { return typeof(decimal); }
		}

		public override object ObjectValue
		{
			get { return this.value; }
		}

		public decimal Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		protected override bool IsValueNull
		{
			// Every amount, zero included, is a real value, so only a null reference counts as
			// null for money.
			get { return false; }
		}

		public override string ToString()
		{
			return this.value.ToString();
		}

		public static string ToString(BusinessMoney value)
		{
			if (value == null)
			{
				return NullType;
			}
			return value.Value.ToString();
		}

		public static implicit operator decimal(BusinessMoney value)
		{
			return value == null ? 0.0m : value.Value;
		}

		public static explicit operator BusinessMoney(decimal value)
		{
			return new BusinessMoney(value);
		}

		public static BusinessMoney operator -(BusinessMoney a, BusinessMoney b)
		{
			// Both operands go through the implicit decimal conversion, so a null operand counts
			// as 0: 10.50 minus null gives a new 10.50, and neither operand is changed.
			return new BusinessMoney((decimal)a - (decimal)b);
		}
	}
}
