/*
 * Describes one database column (name, type descriptor, required flag, length, precision, scale,
 * default and null values) and holds a current value for it. Fields are built either from explicit
 * arguments through CreateField, or from a schema row through CreateDatabaseField, which maps the
 * row to a type descriptor and then reuses CreateField. The descriptor exposed by DBFieldType
 * drives the conversion of default, null and stored values to its .NET type. Compare checks two
 * definitions in a fixed order and traces the first difference it finds.
 */
using System;
using System.Data;

namespace GARLAVEX.RetailFramework.DB
{
    public class DBField
    {
        string name;
        /// <summary>
        /// Current value of the field, converted to the descriptor's .NET type where the
        /// FieldStorage setter applies a conversion.
        /// </summary>
        object fieldStorage;
        DBFieldType fieldType;
        /// <summary>
        /// Set by CreateField only for String, FixedString and AnsiString fields; other fields keep
        /// 0 unless the property is assigned.
        /// </summary>
        int length;
        /// <summary>
        /// Stored flag only; the Required getter reports true for Key and Time fields whatever this
        /// holds.
        /// </summary>
        bool required;
        object defaultValue;
        object nullValue;
        /// <summary>
        /// Precision and scale are set by CreateField only for Decimal fields.
        /// </summary>
        int precision;
        int scale;

        internal DBField(string name, DBFieldType fieldType, bool required,
            string defaultValue, string nullValue)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (fieldType == null)
            {
                throw new ArgumentNullException("fieldType");
            }


            this.name = name;
            // fieldType must be assigned before the conversions below, because they read it back
            // through the DBFieldType property; moving this later would make DotNetType
            // dereference null.
            this.fieldType = fieldType;
            this.required = required;
            // A null or empty string leaves the value null instead of converting it; "" gives
            // null, while a non-empty string goes through MiscUtils.ConvertType to the
            // descriptor's .NET type.
            if (!String.IsNullOrEmpty(defaultValue))
            {
                this.defaultValue = MiscUtils.ConvertType(defaultValue, DBFieldType.DotNetType);
            }
            if (!String.IsNullOrEmpty(nullValue))
            {
                this.nullValue = MiscUtils.ConvertType(nullValue, DBFieldType.DotNetType);
            }
        }

        public bool Required
        {
            get
            {
                // Key and Time fields count as required even when the stored flag is false, which
                // also affects DefaultNullValue and Compare.
                if ((fieldType.FieldType == FieldType.Key) ||
                    (fieldType.FieldType == FieldType.Time))
                {
                    return true;
                }
                return required;
            }
            set
            {
                this.required = value;
            }
        }

        public object DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
            }
        }

        public object NullValue
        {
            get
            {
                return nullValue;
            }
            set
            {
                nullValue = value;
            }
        }

        public int Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public int Precision
        {
            get
            {
                return precision;
            }
            set
            {
                precision = value;
            }
        }

        public int Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }

        public virtual object FieldStorage
        {
            get
            {
                return fieldStorage;
            }
            set
            {
                // Null values, values already of the .NET type, and descriptors with no .NET type
                // are stored unchanged; anything else is converted, so assigning the string "12"
                // to a field whose .NET type is Int32 stores the converted result.
                if ((DBFieldType.DotNetType != null) && (value != null) && (value.GetType() != DBFieldType.DotNetType))
                {
                    fieldStorage = MiscUtils.ConvertType(value, DBFieldType.DotNetType);
                }
                else
                {
                    fieldStorage = value;
                }
            }
        }

        public DBFieldType DBFieldType
        {
            get
            {
                return fieldType;
            }
        }

        public static DBField CreateField(FieldType fieldType, string fieldName,
            bool required, string defaultValue, string nullValue, int maxChars)
        {
            return CreateField(fieldType, fieldName, required, defaultValue, nullValue, maxChars, 0, 0);
        }

        public static DBField CreateField(FieldType fieldType, string fieldName,
            bool required, string defaultValue, string nullValue, int maxChars, int numericPrecision, int numericScale)
        {
            // An empty name is rejected with the same ArgumentNullException as a null one.
            if (String.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }
            // If GetFieldType yields null, the constructor throws ArgumentNullException for
            // fieldType.
            DBField field = new DBField(fieldName, DBFieldType.GetFieldType(fieldType), required, defaultValue, nullValue);
            // maxChars is kept only for the three character kinds; it is ignored for every other
            // type.
            if ((field.DBFieldType.FieldType == FieldType.String) ||
                (field.DBFieldType.FieldType == FieldType.FixedString) ||
                (field.DBFieldType.FieldType == FieldType.AnsiString))
            {
                field.Length = maxChars;
            }
            if (field.DBFieldType.FieldType == FieldType.Decimal)
            {
                field.Precision = numericPrecision;
                field.Scale = numericScale;
            }
            return field;
        }

        /// <summary>
        /// Builds a field from a schema-table row, using the column names read below; the result
        /// has no default or null value.
        /// </summary>
        public static DBField CreateDatabaseField(DataRow dataRow)
        {
            if (dataRow == null)
            {
                throw new ArgumentNullException("dataRow");
            }

            string fieldName = dataRow["ColumnName"] as string;
            Type type = dataRow["DataType"] as Type;
            // These unboxing casts need exact types: IsIdentity and AllowDBNull bool, ColumnSize
            // int, the numeric columns short, and ProviderType a value unboxable to SqlDbType; a
            // DBNull or differently typed value throws InvalidCastException.
            SqlDbType sqlType = ((SqlDbType)dataRow["ProviderType"]);
            bool isIdentity = ((bool)dataRow["IsIdentity"]);

            int maxChars = (int)dataRow["ColumnSize"];

            // A column that allows DBNull becomes a non-required field, and the reverse.
            bool required = !((bool)dataRow["AllowDBNull"]);

			int precision = (short)dataRow["NumericPrecision"];
			int scale = (short)dataRow["NumericScale"];

            // The descriptor is chosen from the .NET type, provider type and identity flag
            // together; when none matches, the thrown exception carries all three plus the column
            // name.
            DBFieldType fieldType = DBFieldType.Find(type, sqlType, isIdentity);
            if (fieldType == null)
            {
                throw DBExceptionBuilder.FieldTypeNotFound(fieldName, type, sqlType.ToString(), isIdentity);
            }

            return CreateField(fieldType.FieldType, fieldName, required, null, null, maxChars, precision, scale);
        }

        public object DefaultNullValue
        {
            get
            {
                object defaultNullValue = null;
                // Non-required fields always get null; required fields get a placeholder by kind,
                // and kinds not listed, including Key and Time, still get null.
                if (Required)
                {
                    switch (DBFieldType.FieldType)
                    {
                        case FieldType.Boolean:
                        case FieldType.Int:
                        case FieldType.Byte:
                        case FieldType.Short:
                        case FieldType.Long:
                        case FieldType.Float:
                        case FieldType.Double:
                        case FieldType.Money:
                        case FieldType.Decimal:
                            // This is a boxed Int32 0 for every listed kind, so a Double, Decimal
                            // or Boolean field also receives an int, not a value of its own .NET
                            // type.
                            defaultNullValue = 0;
                            break;
                        case FieldType.String:
                        case FieldType.Text:
                        case FieldType.FixedString:
                        case FieldType.AnsiString:
                            defaultNullValue = "";
                            break;
                        case FieldType.Date:
                            // Evaluated on each read, so two reads return different times.
                            defaultNullValue = DateTime.Now;
                            break;
                    }
                }
                return defaultNullValue;
            }

        }

        /// <summary>
        /// Checks run in order (name, runtime class, DbType, effective Required, then length or
        /// decimal precision and scale); the first mismatch is traced and returns false. Default,
        /// null and stored values are not compared.
        /// </summary>
        public bool Compare(DBField dbField)
        {
            if (dbField == null)
            {
                return false;
            }
            else if (String.Compare(dbField.Name, Name, StringComparison.OrdinalIgnoreCase) != 0)
            {
                Logging.Logger.LogTrace(
                    Logging.LogCategory.DB,
                    "DBField.Compare",
                    "Field name mismatch.  Src={0}, Dst={1}",
                    Name,
                    dbField.Name);
                return false;
            }
            else if (GetType() != dbField.GetType())
            {
                Logging.Logger.LogTrace(
                    Logging.LogCategory.DB,
                    "DBField.Compare",
                    "Field type mismatch.  Field=[{0}] : Src={1}, Dst={2}",
                    Name,
                    GetType(),
                    dbField.GetType());
                return false;
            }
            else if (dbField.DBFieldType.DbType != DBFieldType.DbType)
            {
                Logging.Logger.LogTrace(
                        Logging.LogCategory.DB,
                        "DBField.Compare",
                        "Field data types mismatch.  Field=[{0}] : Src={1}, Dst={2}",
                        Name,
                        DBFieldType.DbType,
                        dbField.DBFieldType.DbType);
                return false;
            }
            else if (dbField.Required != Required)
            {
                Logging.Logger.LogTrace(
                        Logging.LogCategory.DB,
                        "DBField.Compare",
                        "Field required mismatch.  Field=[{0}] : Src Required={1}, Dst Required={2}",
                        Name,
                        Required,
                        dbField.Required);
                return false;
            }
            else if ((dbField.DBFieldType.FieldType == FieldType.String) ||
                (dbField.DBFieldType.FieldType == FieldType.FixedString) ||
                (dbField.DBFieldType.FieldType == FieldType.AnsiString))
            {
                if (dbField.Length != Length)
                {
                    Logging.Logger.LogTrace(
                            Logging.LogCategory.DB,
                            "DBField.Compare",
                            "Field length mismatch.  Field=[{0}] : Src={1}, Dst={2}",
                            Name,
                            Length,
                            dbField.Length);
                    return false;
                }
            }
            else if ((dbField.DBFieldType.FieldType == FieldType.Decimal) &&
                (dbField.Precision != precision))
            {
                Logging.Logger.LogTrace(
                        Logging.LogCategory.DB,
                        "DBField.Compare",
                        "Field precision mismatch.  Field=[{0}] : Src={1}, Dst={2}",
                        Name,
                        Precision,
                        dbField.Precision);
                return false;
            }
            else if ((dbField.DBFieldType.FieldType == FieldType.Decimal) &&
                (dbField.Scale != scale))
            {
                Logging.Logger.LogTrace(
                        Logging.LogCategory.DB,
                        "DBField.Compare",
                        "Field scale mismatch.  Field=[{0}] : Src={1}, Dst={2}",
                        Name,
                        Scale,
                        dbField.Scale);
                return false;
            }
            // Reached when no check found a difference, including for kinds with no length,
            // precision or scale check.
            return true;
        }
    }
}
