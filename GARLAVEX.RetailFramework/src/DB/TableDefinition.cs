/*
 * XML-serializable table schema holding a name and a TableType as attributes, plus Fields and
 * Indexes lists; both lists are created lazily and have no setter, so deserialization and callers
 * add to the instance the getter returns.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.DB
{
	[XmlType("Table")]
	public class TableDefinition
	{
		[XmlAttribute("Name")]
		public string Name
		{
			get 
			{
				return _name;
			}
			set 
			{
				_name = value;
			}
		}
		
		[XmlAttribute("Type")]
		public TableType Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		[XmlArray("Fields")]
		[XmlArrayItem("Field")]
		public List<FieldDefinition> Fields
		{
			get
			{
				// A table with no fields therefore reports an empty list, never null.
				if (fields == null)
				{
					fields = new List<FieldDefinition>();
				}
			
				return fields;
			}
		}

		[XmlArrayItem("Index")]
		[XmlArray("Indexes")]
		public List<IndexDefinition> Indexes
		{
			get
			{
				if (indexes == null)
				{
					indexes = new List<IndexDefinition>();
				}

				return indexes;
			}
		}

		private string _name;
		private TableType _type;
		private List<FieldDefinition> fields;
		private List<IndexDefinition> indexes;

		public TableDefinition()
		{
		}
	}
}
