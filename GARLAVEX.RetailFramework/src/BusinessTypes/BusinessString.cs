/*
 * Wraps a string as a BusinessType in which a null Value is the null string, while an empty string
 * is a real value. Equals, the hash code and == compare the wrapped text, and conversion to string
 * passes the null through.
 */
using System;
using System.Diagnostics;

namespace GARLAVEX.RetailFramework.BusinessTypes
{
	/// <summary>
	/// Text value. A null reference or a null Value is a null string.
	/// </summary>
	[DebuggerDisplay("{value} [BusinessString]")]
	public class BusinessString : BusinessType
	{
		private string value;

		[DebuggerStepThrough]
		public BusinessString()
		{
		}

		[DebuggerStepThrough]
		public BusinessString(string value)
		{
			this.value = value;
		}

		[DebuggerStepThrough]
		public BusinessString(BusinessString value)
		{
			if (value != null)
			{
				this.value = value.Value;
			}
		}

		public static BusinessString Empty
		{
			// A new instance is created on each call, so setting Value on the result does not
			// affect what later callers get.
			get { return new BusinessString(String.Empty); }
		}

		public override Type BaseType
		{
			get { return typeof(string); }
		}

		public override object ObjectValue
		{
			get { return this.value; }
		}

		public string Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		protected override bool IsValueNull
		{
			// Only null counts as null; an empty string is a value, which is why IsNullOrEmpty
			// exists as a separate check.
			get { return this.value == null; }
		}

		public static bool IsNullOrEmpty(BusinessString value)
		{
			return value == null || String.IsNullOrEmpty(value.Value);
		}

		public override string ToString()
		{
			// This can return null when the wrapped value is null, unlike the static ToString.
			return this.value;
		}

		public static string ToString(BusinessString value)
		{
			if (IsNull(value))
			{
				return NullType;
			}
			return value.Value;
		}

		public static implicit operator string(BusinessString value)
		{
			return value == null ? null : value.Value;
		}

		public static explicit operator BusinessString(string value)
		{
			return new BusinessString(value);
		}

		public override bool Equals(object obj)
		{
			if (obj is BusinessString)
			{
				// String == compares ordinally and is case-sensitive, so "a" and "A" differ; a
				// plain string argument is compared the same way.
				return this.value == ((BusinessString)obj).Value;
			}
			if (obj is string)
			{
				return this.value == (string)obj;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// A null value hashes to 0 and other values use the string's own hash, so values that
			// are equal also hash alike.
			return this.value == null ? 0 : this.value.GetHashCode();
		}

		public static bool operator ==(BusinessString a, BusinessString b)
		{
			if (object.ReferenceEquals(a, b))
			{
				return true;
			}
			// Two null references are equal, but a null reference and a BusinessString whose Value
			// is null are not.
			if ((object)a == null || (object)b == null)
			{
				return false;
			}
			return a.Value == b.Value;
		}

		public static bool operator !=(BusinessString a, BusinessString b)
		{
			return !(a == b);
		}
	}
}
