/*
 * Gives each framework FieldType one shared description: its SQL Server type name, its .NET type,
 * its SqlDbType and a quoting flag. GetFieldType builds the whole table on its first call and then
 * returns entries from it. Find searches the same table in the other direction, from a .NET type
 * and SqlDbType back to an entry. The table holds one object per FieldType, so callers get the
 * same instance each time.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace GARLAVEX.RetailFramework.DB
{
	public class DBFieldType
	{
		private FieldType fieldType;
		private string dbType;
		private Type dotNetType;
		private SqlDbType sqlType;
		private bool isQuoted;

		/// <summary>
		/// Searches the table one entry at a time by .NET type, SqlDbType and identity flag.
		/// isIdentity must equal whether the entry is FieldType.Key, and that flag is the only
		/// thing that separates Int from Key. For example, Int32 with SqlDbType.Int returns the Key
		/// entry when isIdentity is true and the Int entry when it is false. Returns null when
		/// nothing matches.
		/// </summary>
		public static DBFieldType Find(Type dataType, SqlDbType sqlType, bool isIdentity)
		{
			if (fieldTypes == null)
			{
				GetFieldType(FieldType.Int);
			}
			foreach(DBFieldType dbType in fieldTypes.Values)
			{
				if (dbType.DotNetType == dataType && 
					dbType.SqlType == sqlType && 
					isIdentity == (dbType.FieldType == FieldType.Key))
				{
					return dbType;
				}
			}
			return null;
		}

		internal DBFieldType(FieldType fieldType, string dbType, Type dotNetType, SqlDbType sqlType, bool isQuoted)
		{
			this.fieldType = fieldType;
			this.dbType = dbType;
			this.dotNetType = dotNetType;
			this.sqlType = sqlType;
			this.isQuoted = isQuoted;
		}

		/// <summary>
		/// Shared map keyed by FieldType, filled on first use; both GetFieldType and Find read it.
		/// </summary>
		private static Dictionary<FieldType, DBFieldType> fieldTypes;

		/// <summary>
		/// Fills the map on first use and then indexes it; a FieldType that is not in the map makes
		/// the indexer throw KeyNotFoundException.
		/// </summary>
		public static DBFieldType GetFieldType(FieldType fieldType)
		{
			if (fieldTypes == null)
			{
				fieldTypes = new Dictionary<FieldType, DBFieldType>();
				fieldTypes[FieldType.Int] = new DBFieldType(FieldType.Int, "int", typeof(Int32), SqlDbType.Int, false);
				fieldTypes[FieldType.String] = new DBFieldType(FieldType.String, "nvarchar", typeof(string), SqlDbType.NVarChar, true);
				fieldTypes[FieldType.FixedString] = new DBFieldType(FieldType.FixedString, "nchar", typeof(string), SqlDbType.NChar, true);
				fieldTypes[FieldType.Boolean] = new DBFieldType(FieldType.Boolean, "bit", typeof(bool), SqlDbType.Bit, false);
				fieldTypes[FieldType.Key] = new DBFieldType(FieldType.Key, "int", typeof(Int32), SqlDbType.Int, false);
				fieldTypes[FieldType.Date] = new DBFieldType(FieldType.Date, "datetime", typeof(DateTime), SqlDbType.DateTime, true);
				fieldTypes[FieldType.Byte] = new DBFieldType(FieldType.Byte, "tinyint", typeof(byte), SqlDbType.TinyInt, true);
				fieldTypes[FieldType.Double] = new DBFieldType(FieldType.Double, "float", typeof(double), SqlDbType.Float, false);
				fieldTypes[FieldType.Float] = new DBFieldType(FieldType.Float, "real", typeof(float), SqlDbType.Real, false);
				fieldTypes[FieldType.Guid] = new DBFieldType(FieldType.Guid, "uniqueidentifier", typeof(Guid), SqlDbType.UniqueIdentifier, true);
				fieldTypes[FieldType.Image] = new DBFieldType(FieldType.Image, "image", typeof(Byte[]), SqlDbType.Image, false);
				fieldTypes[FieldType.Long] = new DBFieldType(FieldType.Long, "bigint", typeof(Int64), SqlDbType.BigInt, false);
				fieldTypes[FieldType.Money] = new DBFieldType(FieldType.Money, "money", typeof(decimal), SqlDbType.Money, false);
				fieldTypes[FieldType.Short] = new DBFieldType(FieldType.Short, "smallint", typeof(Int16), SqlDbType.SmallInt, false);
				fieldTypes[FieldType.Text] = new DBFieldType(FieldType.Text, "ntext", typeof(string), SqlDbType.NText, true);
				// Time maps to timestamp, SQL Server's row-version type, which is carried as a
				// byte array rather than a clock value.
				fieldTypes[FieldType.Time] = new DBFieldType(FieldType.Time, "timestamp", typeof(byte[]), SqlDbType.Timestamp, false);
				fieldTypes[FieldType.Decimal] = new DBFieldType(FieldType.Decimal, "decimal", typeof(decimal), SqlDbType.Decimal, false);
				fieldTypes[FieldType.AnsiString] = new DBFieldType(FieldType.AnsiString, "varchar", typeof(string), SqlDbType.VarChar, true);
			}
			return fieldTypes[fieldType];
		}

		public FieldType FieldType
		{
			get { return fieldType; }
		}

		public string DbType
		{
			get { return dbType; }
		}

		public virtual Type DotNetType
		{
			get { return dotNetType; }
		}

		public virtual SqlDbType SqlType
		{
			get { return sqlType; }
		}

		public bool IsQuoted
		{
			get { return isQuoted; }
		}
	}
}
