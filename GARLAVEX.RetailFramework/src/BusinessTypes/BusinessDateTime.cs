/*
 * Wraps a DateTime as a BusinessType, using the value built by NullDate as a sentinel for "no
 * date". The field starts at that sentinel, and the Value setter maps DateTime.MinValue onto it.
 * IsValueNull, ToString and the explicit cast to DateTime all test for or produce the sentinel.
 * Equality and ordering compare the wrapped DateTime, and a null reference sorts before every
 * instance.
 */
using System;
using System.Diagnostics;

namespace GARLAVEX.RetailFramework.BusinessTypes
{
	[DebuggerDisplay("{value} [BusinessDateTime]")]
	public class BusinessDateTime : BusinessType
	{
        /// <summary>
        /// Matches the NullDate sentinel, so the parameterless constructor and a copy of null both
        /// start out null-valued.
        /// </summary>
        private DateTime value = new DateTime(1900, 1, 1);

        [DebuggerStepThrough]
        public BusinessDateTime()
        {
        }

        public override object ObjectValue
        {
            get
            {
                return this.value;
            }
        }

        /// <summary>
        /// Assigns the field directly, so a DateTime.MinValue passed here is stored as is. It is
        /// not mapped to the sentinel as the Value setter does.
        /// </summary>
        [DebuggerStepThrough]
        public BusinessDateTime(DateTime value)
        {
            this.value = value;
        }

        [DebuggerStepThrough]
        public BusinessDateTime(int year, int month, int day)
        {
            this.value = new DateTime(year, month, day);
        }

        /// <summary>
        /// Returns a BusinessDateTime with a Null date.
        /// </summary>
        public static BusinessDateTime NullDate
        {
            // Builds a fresh instance on each call, so callers compare its value, never its
            // reference.
            get
            {
                return new BusinessDateTime(1900, 1, 1);
            }
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="dateTime"></param>
        [DebuggerStepThrough]
        public BusinessDateTime(BusinessDateTime dateTime)
        {
            if( dateTime != null )
            {
                this.Value = dateTime.Value;
            }
        }

        #region Properties

        /// <summary>
        /// BusinessObject.SetPropertyValue converts incoming values to this type before assigning
        /// them through Value.
        /// </summary>
        public override Type BaseType
        {
            get { return typeof(System.DateTime); }
        }

        public DateTime Value
        {
            get { return this.value; }
			set 
			{ 
				// Assigning DateTime.MinValue stores the sentinel, after which IsValueNull is true
				// and ToString returns NullType. The cast here goes through the explicit operator
				// below.
				if (value == DateTime.MinValue)
				{
					this.value = (DateTime)NullDate;
				}
				else
				{
					this.value = value;
				}
			}
        }

        protected override bool IsValueNull
        {
            get
            {
                // True in the default state, after a MinValue assignment or after the sentinel
                // itself is assigned; these cases can't be told apart.
                return (this.value == BusinessDateTime.NullDate.value);
            }
        }

        public static BusinessDateTime Now
        {
            get
            {
                return new BusinessDateTime(System.DateTime.Now);
            }
        }
        #endregion

        #region Methods

        public override string ToString()
        {
            // Non-sentinel values use DateTime.ToString, so the output follows the current
            // culture.
            if ( this.value == BusinessDateTime.NullDate.value )
            {
                return NullType;
            }
            else
            {
                return this.value.ToString();
            }
        }

        public static string ToString(BusinessDateTime value)
        {
            // A null reference and the sentinel both give NullType. Otherwise this calls the
            // instance override above.
            if( value == null || value.Value == BusinessDateTime.NullDate.value )
            {
                return NullType;
            }
            else
            {
                return value.ToString();
            }
        }

        public static explicit operator System.DateTime(BusinessDateTime value)
        {
            // A null reference converts to the sentinel date, not to DateTime.MinValue.
            if( value == null )
            {
                return BusinessDateTime.NullDate.value;
            }
            else
            {
                return value.Value;
            }
        }

        public static explicit operator BusinessDateTime(System.DateTime value)
        {
            return new BusinessDateTime(value);
        }

        /// <summary>
        /// Compares this <see cref="BusinessDateTime"/> object to the
        /// passed in BusinessDateTime or DateTime and see if
        /// they are the same.
        /// </summary>
        /// <param name="obj">The compare to object</param>
        /// <returns>True if the values are the same.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // A boxed DateTime is also compared against the wrapped value, while any other type is
            // unequal. DateTime equality compares ticks only, so Kind is ignored.
            if (obj is BusinessDateTime)
            {
                if (this.Value == ((BusinessDateTime)obj).Value)
                {
                    return true;
                }
            }
            else
            {
                if (obj is System.DateTime)
                {
                    if (this.Value == ((System.DateTime)obj))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool Equals(BusinessDateTime a)
        {
            // This comparison uses the BusinessDateTime pair operator, which is true only for a
            // null reference.
            if (a == null)
            {
                return false;
            }

            return (a.Value == this.Value);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        #region Operators

        /// <summary>
        /// Compares two <see cref="BusinessDateTime">BusinessDateTimes</see> for equality.
        /// </summary>
        /// <param name="a">Number on the left of the = sign</param>
        /// <param name="b">Number on the right of the = sign</param>
        /// <returns>True if the two <see cref="BusinessDateTime">BusinessDateTimes</see> have the same value AND the same type.</returns>
        public static bool operator ==(BusinessDateTime a, BusinessDateTime b)
        {
            // Covers two null references as well as the same instance; if exactly one side is null
            // the result is false.
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }

            if ((object)a == null || (object)b == null)
            {
                return false;
            }

            return (a.Value == b.Value);
        }

        /// <summary>
        /// Determines If the <see cref="BusinessDateTime">BusinessDateTimes</see> are not considered equivalent.
        /// </summary>
        /// <param name="a">Number on the left of the != sign</param>
        /// <param name="b">Number on the right of the != sign</param>
        /// <returns>True if the <see cref="BusinessDateTime">BusinessDateTimes</see> are not the same</returns>
        public static bool operator !=(BusinessDateTime a, BusinessDateTime b)
        {
            return !(a == b);
        }

        public static bool operator ==(BusinessDateTime a, DateTime b)
        {
            // null can't convert to DateTime, so this resolves to the BusinessDateTime pair
            // operator. A null a is therefore never equal to any DateTime, and != returns true for
            // it.
            if (a == null)
            {
                return false;
            }

            return (a.Value == b);
        }

        public static bool operator !=(BusinessDateTime a, DateTime b)
        {
            return !(a == b);
        }

        public static bool operator <( BusinessDateTime a, BusinessDateTime b )
        {
            // Null sorts before every instance: null < x is true and x < null is false. Two nulls
            // are not less than each other, but <= and >= return true for them by the same
            // pattern.
            if( object.ReferenceEquals(a, b) )
                return false;
            if( b == null )
                return false;
            if( a == null )
                return true;

            return( a.Value < b.Value );
        }

        public static bool operator >( BusinessDateTime a, BusinessDateTime b )
        {
            if( object.ReferenceEquals(a, b) )
                return false;
            if( a == null )
                return false;
            if( b == null )
                return true;

            return( a.Value > b.Value );
        }

        public static bool operator <=( BusinessDateTime a, BusinessDateTime b )
        {
            if( object.ReferenceEquals(a, b) )
                return true;
            if( b == null )
                return false;
            if( a == null )
                return true;

            return( a.Value <= b.Value );
        }

        public static bool operator >=( BusinessDateTime a, BusinessDateTime b )
        {
            if( object.ReferenceEquals(a, b) )
                return true;
            if( a == null )
                return false;
            if( b == null )
                return true;

            return( a.Value >= b.Value );
        }
        #endregion
    }
}
