/*
 * Records how one object property is tied to one column of a table: which way values move, an
 * optional nested object name and whether the property is part of a business key. Direction is a
 * set of flags, so the Is… methods each test single bits and some combine them.
 */
using System;
using System.Data.SqlClient;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.DB
{
	/// <summary>
	/// Defines a mapping from a database field to an object property
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("{propertyName}, Direction={direction}, Field={field.Name}, Table={table.Name}")]
	public class DBPropertyMap
	{
		/// <summary>
		/// The bits combine; for example, PropertyToField | FieldToProperty (3) maps values both
		/// ways.
		/// </summary>
		[Flags]
		public enum MapDirection
		{
			None = 0,
			PropertyToField = 1,
			FieldToProperty = 2,
			FieldParmFlag = 4,
		}

		private bool isBusinessKey;
		private string nestedObj;
		private DBField field;
		private DBTable table;
		private string propertyName;
		private MapDirection direction;

		/// <summary>
		/// The field is looked up on the table by name, ignoring case. It stays null when table is
		/// null or the table has no such column.
		/// </summary>
		public DBPropertyMap(DBTable table, string fieldName, 
			string nestedObj, string propName, MapDirection mapType, bool isBusinessKey)
		{
			this.table = table;
			if (table != null)
			{
				this.field = table.FindField(fieldName);
			}
			this.nestedObj = nestedObj;
			this.propertyName = propName;
			this.direction = mapType;
			this.isBusinessKey = isBusinessKey;
		}

		public MapDirection Direction
		{
			get { return direction; }
		}

		public string PropertyName
		{
			get { return propertyName; }
		}

		public DBTable Table
		{
			get { return table; }
		}

		public DBField Field
		{
			get { return field; }
		}

		public string NestedObj
		{
			get { return nestedObj; }
		}

		public bool IsBusinessKey
		{
			get { return isBusinessKey; }
		}

		public bool IsPropertyToField()
		{
			return ((this.Direction & MapDirection.PropertyToField) != 0);
		}

		public bool IsFieldToProperty()
		{
			return ((this.Direction & MapDirection.FieldToProperty) != 0);
		}

		public bool IsFieldParmFlag()
		{
			return ((this.Direction & MapDirection.FieldParmFlag) != 0);
		}

		/// <summary>
		/// FieldParmFlag counts as both readable and writable, so a map with only that bit passes
		/// here and also in IsFieldWriteProperty.
		/// </summary>
		public bool IsFieldReadProperty()
		{
			return (IsFieldToProperty() || IsFieldParmFlag());
		}

		public bool IsFieldWriteProperty()
		{
			return (IsPropertyToField() || IsFieldParmFlag());
		}

		public void SetFieldParmFlag()
		{
			this.direction |= MapDirection.FieldParmFlag;
		}

		/// <summary>
		/// Only the two direction bits count; FieldParmFlag on its own, or None, returns false.
		/// </summary>
		public static bool IsPropertyRequired(MapDirection mapDirection)
		{
			if (((mapDirection & MapDirection.FieldToProperty) != 0) ||
				((mapDirection & MapDirection.PropertyToField) != 0))
			{
				return true;
			}
			return false;
		}        
	}
}
