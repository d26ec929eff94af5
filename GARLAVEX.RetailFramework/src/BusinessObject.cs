/*
 * A base for records that carry a sync outcome and reason, and that can be read and written by
 * member name through reflection. GetPropertyValue and SetPropertyValue accept any public instance
 * property or field. Setting first resolves the member's type with GetPropertyType and converts
 * the incoming value through MiscUtils. For BusinessType members it writes into the wrapper's own
 * Value rather than replacing the wrapper. Equality, through both Equals and the == operator,
 * looks only at the sync result and reason.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework
{
	public abstract class BusinessObject
	{
        private DataSyncResult _syncResult;
        private string _syncReason;

        [DebuggerStepThrough]
        public BusinessObject()
        {
        }

        #region Fields

        public DataSyncResult SyncResult
		{
            get { return _syncResult; }
            set { _syncResult = value; }
		}
		public string SyncReason
		{
			get { return _syncReason; }
			set { _syncReason = value; }
		}
		#endregion

		#region Methods
        public void SetSyncResult(DataSyncResult syncResult, string reason)
		{
			this.SyncResult = syncResult;
			this.SyncReason = reason;
		}
		/// <summary>
		/// Stores an empty string, not null, as the reason. A fresh object's reason is null, so
		/// after this call Equals treats it as different from an untouched object with the same
		/// result.
		/// </summary>
		public void SetSyncResult(DataSyncResult syncResult)
		{
			this.SyncResult = syncResult;
			this.SyncReason = "";
		}

        /// <summary>
        /// For the current object, looks up the value of the named property.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        /// <exception cref="InvalidPropertyException">If the property doesn't exist, or invalid arguments passed.</exception>
        public virtual object GetPropertyValue( string propertyName )
        {
            return GetCoreValue( propertyName );
        }

        /// <summary>
        /// Lookup is case-sensitive and covers public instance properties and fields. An empty name
        /// throws ArgumentNullException rather than ArgumentException.
        /// </summary>
        private object GetCoreValue(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            // Every reflection failure, including an unknown name, is rethrown as
            // InvalidPropertyException, with the original exception passed to it.
            try
            {
                return this.GetType().InvokeMember(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetField | BindingFlags.GetProperty, null, this, null);
            }
            catch (Exception ex)
            {
                throw new InvalidPropertyException("BusinessObject.GetPropValue", null, this, propertyName, ex);
            }
        }



        /// <summary>
        /// For the current object, assigns the named property the value given.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        public virtual void SetPropertyValue(string propertyName, Object value)
        {
            // check 1: parameter check
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            // Whitespace-only names are rejected here with ArgumentException, while null gets
            // ArgumentNullException above.
            if (propertyName.Trim().Length == 0)
            {
                throw new ArgumentException("propertyName parameter is empty or blank");
            }

            // check 2: does this object have this property?
            Type propertyType = this.GetPropertyType(propertyName);
            if (propertyType == null)
            {
                throw new InvalidPropertyException("BusinessObject.SetPropValue", null, this, propertyName, (Exception)null);
            }

            // check 2.5: is this a custom BusinessType?
            if (propertyType.IsSubclassOf(typeof(BusinessType)))
            {
                // NOTE: BusinessTypes never have null values
                object parameterObject = GetCoreValue(propertyName);

                // Only strict subclasses of BusinessType reach this branch; a member declared as
                // BusinessType itself is set directly below. A null wrapper is replaced by a new
                // instance from its public parameterless constructor and stored back on this
                // object, so the value always goes into a wrapper this object holds.
                if (parameterObject == null)
                {
                    Type[] typeArray = new Type[0];
                    ConstructorInfo constructor = propertyType.GetConstructor(typeArray);
                    object[] valueArray = new Object[0];
                    parameterObject = constructor.Invoke(valueArray);

                    // use reflection to set the member
                    this.GetType().InvokeMember(propertyName, System.Reflection.BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetField | BindingFlags.SetProperty, null, this, new Object[] { parameterObject });
                }

                // BaseType is the CLR type the wrapper holds; for BusinessDateTime it is
                // System.DateTime. Incoming values are converted to it.
                Type baseType = ((BusinessType)parameterObject).BaseType;

                // check arguments
                if (value != null && baseType != value.GetType())
                {
                    // Conversion is skipped for null and for values whose runtime type is exactly
                    // baseType. A string given for a BusinessDateTime member, for instance, goes
                    // through MiscUtils.ConvertType first.
                    value = MiscUtils.ConvertType(value, baseType);
                }

                ((BusinessType)parameterObject).SetPropertyValue("Value", value);
            }
            else
            {
                // check arguments
                if (value != null && propertyType != value.GetType())
                {
                    // The type test above is exact, so a value of a derived type is still sent
                    // through conversion. Enum members, whose base type is System.Enum, use
                    // ConvertEnum; all other types use ConvertType.
                    if (propertyType.BaseType == typeof(System.Enum))
                    {
                        value = MiscUtils.ConvertEnum(value, propertyType);
                    }
                    else
                    {
                        value = MiscUtils.ConvertType(value, propertyType);
                    }
                }

                // use reflection to set the member
                this.GetType().InvokeMember(propertyName, System.Reflection.BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetField | BindingFlags.SetProperty, null, this, new Object[] { value });
            }
        }

        /// <summary>
        /// Returns the underlying type of a BusinessObject property.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns>The type, or null if the property doesn't exist.</returns>
        /// <exception cref="ArgumentNullException">If the property name is null or empty.</exception>
        public virtual Type GetPropertyType( string propertyName )
        {
            // Unlike the get and set paths, this returns null rather than throwing when nothing
            // matches. A public property wins over a field of the same name. GetProperty and
            // GetField without binding flags search public members, both instance and static.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            Type type = null;

            Type thisType = this.GetType();

            // property or field
            PropertyInfo propInfo = thisType.GetProperty(propertyName);
            if (propInfo != null)
            {
                type = propInfo.PropertyType;
            }
            else
            {
                FieldInfo fieldInfo = thisType.GetField(propertyName);
                if (fieldInfo != null)
                {
                    type = fieldInfo.FieldType;
                }
            }

            return type;
        }

        /// <summary>
        /// For the current object, does the named property exist or not?
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public virtual bool PropertyExists(string property)
        {
            // Only properties are checked, so a public field that GetPropertyValue and
            // SetPropertyValue accept still returns false here. A null name makes GetProperty
            // throw.
            if (GetType().GetProperty(property) == null)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Determines if the <see cref="BusinessObject">BusinessObjects</see> are the same.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // check to see if the object are the same type
            if (obj == null)
            {
                return false;
            }

            // make sure that the other object is valid
            if (!(obj is BusinessObject))
            {
                return false;
            }

            // See if it is me
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            // Any two BusinessObjects, even of different subclasses, are equal here when their
            // sync reason and result match. Subclass data takes part only if a subclass overrides
            // Equals.
            BusinessObject b = (BusinessObject)obj;
            // Strings compare by value, but null and empty differ. A fresh object and one given
            // SetSyncResult without a reason are therefore unequal.
            if (_syncReason != b._syncReason)
            {
                return false;
            }

            if (_syncResult != b._syncResult)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines if the <see cref="BusinessObject">BusinessObjects</see> are the same.
        /// <p>The BusinessObjects are compared using the <b>Equals</b> method.</p>
        /// </summary>
        /// <param name="a">Object on the left of the = symbol</param>
        /// <param name="b">Object on the right of the = symbol</param>
        /// <returns></returns>
        public static bool operator ==(BusinessObject a, BusinessObject b)
        {
            // Casting to object keeps these null checks from calling this operator again.
            if (((object)a == null) && ((object)b == null))
            {
                return true;
            }
            else if ((object)a == null || (object)b == null)
            {
                return false;
            }

            //Check to see if this is the same object
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // Equals is virtual, so a subclass override decides the result. The operator itself is
            // chosen by compile-time types, and BusinessDateTime declares its own.
            return a.Equals(b);
        }

        /// <summary>
        /// Determines If the <see cref="BusinessObject">BusinessObjects</see> are not the same
        /// <P>The BusinessObjects are compared using the <b>Equals</b> method.</p>
        /// </summary>
        /// <param name="a">Object on the left of the != symbol</param>
        /// <param name="b">Object on the right of the != symbol</param>
        /// <returns></returns>
        public static bool operator !=(BusinessObject a, BusinessObject b)
        {
            return !(a == b);
        }

        #endregion



    }
}
