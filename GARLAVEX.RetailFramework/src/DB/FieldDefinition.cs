/*
 * Describes one table column, read by XML serialization from the attributes of a Field element.
 * DBTable.BuildFields passes each value to DBField.CreateField: type, name, required flag,
 * default, null value, length, precision and scale. The name is also used for the duplicate-column
 * check. Attributes left out keep their defaults: zero for numbers, false for Required and null
 * for strings.
 */
using System;
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.DB
{
	[XmlType("Field")]
	public class FieldDefinition
	{

		#region Properties

		[XmlAttribute]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		[XmlAttribute]
		public FieldType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		[XmlAttribute]
		public int Length
		{
			get { return _length; }
			set { _length = value; }
		}

		[XmlAttribute]
		public bool Required
		{
			get { return required; }
			set { required = value; }
		}

		[XmlAttribute]
		public string Default
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}

		[XmlAttribute]
		public string NullValue
		{
			get { return nullValue; }
			set { nullValue = value; }
		}

		[XmlAttribute]
		public int Precision
		{
			get { return _precision; }
			set { _precision = value; }
		}

		[XmlAttribute]
		public int Scale
		{
			get { return _scale; }
			set { _scale = value; }
		}


		#endregion Properties

		#region Class Members
        
		private string _name;
		private FieldType _type;
		private int _length;
		private bool required;
		private string defaultValue;
		private string nullValue;
		private int _precision;
		private int _scale;

		#endregion
	}
}
