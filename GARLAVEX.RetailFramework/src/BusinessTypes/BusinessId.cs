/*
 * Wraps an int entity id as a BusinessType in which zero is the null id. It converts implicitly to
 * and from int, and its Equals, hash code and == operators compare the wrapped numbers. A null
 * reference converts to 0 but is handled separately from the zero id in the int comparison.
 */
using System;
using System.Diagnostics;

namespace GARLAVEX.RetailFramework.BusinessTypes
{
	/// <summary>
	/// Identifier of an entity. Zero, the value of a new entity, is the null id.
	/// </summary>
	[DebuggerDisplay("{value} [BusinessId]")]
	public class BusinessId : BusinessType
	{
		private int value;

		[DebuggerStepThrough]
		public BusinessId()
		{
		}

		[DebuggerStepThrough]
		public BusinessId(int value)
		{
			this.value = value;
		}

		[DebuggerStepThrough]
		public BusinessId(BusinessId value)
		{
			if (value != null)
			{
				this.value = value.Value;
			}
		}

		/// <summary>
		/// Returns a BusinessId with the null id.
		/// </summary>
		public static BusinessId Null
		{
			// A new instance is created on each call, so a caller that sets Value on the result
			// does not change the null id that other callers get.
			get { return new BusinessId(); }
		}

		public override Type BaseType
		{
			get { return typeof(int); }
		}

		public override object ObjectValue
		{
			get { return this.value; }
		}

		public int Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		protected override bool IsValueNull
		{
			// Zero is the only null value, so both new BusinessId() and BusinessId.Null count as
			// null here.
			get { return this.value == 0; }
		}

		public static bool NullId(BusinessId value)
		{
			return IsNull(value);
		}

		public override string ToString()
		{
			return this.value.ToString();
		}

		public static string ToString(BusinessId value)
		{
			if (IsNull(value))
			{
				return NullType;
			}
			return value.ToString();
		}

		public static implicit operator int(BusinessId value)
		{
			// A null reference converts to 0, the same number as the null id; for example, casting
			// (BusinessId)null to int gives 0.
			return value == null ? 0 : value.Value;
		}

		public static implicit operator BusinessId(int value)
		{
			return new BusinessId(value);
		}

		public override bool Equals(object obj)
		{
			if (obj is BusinessId)
			{
				// A boxed int is accepted as well, so an id of 7 equals (object)7; GetHashCode
				// returns the same number, so ids that are equal also hash alike.
				return this.value == ((BusinessId)obj).Value;
			}
			if (obj is int)
			{
				return this.value == (int)obj;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return this.value;
		}

		public static bool operator ==(BusinessId a, BusinessId b)
		{
			if (object.ReferenceEquals(a, b))
			{
				return true;
			}
			if ((object)a == null || (object)b == null)
			{
				return false;
			}
			return a.Value == b.Value;
		}

		public static bool operator !=(BusinessId a, BusinessId b)
		{
			return !(a == b);
		}

		public static bool operator ==(BusinessId a, int b)
		{
			// A null reference never equals an int here, not even 0, although converting that null
			// reference to int does give 0.
			return (object)a != null && a.Value == b;
		}

		public static bool operator !=(BusinessId a, int b)
		{
			return !(a == b);
		}
	}
}
