/*
 * XML-serializable description of a database index: its name, whether it is unique, and the field
 * references it covers, written as a Fields element holding Field items.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.DB
{
	[XmlType("Index")]
	public class IndexDefinition
	{
		[XmlAttribute]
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
		
		[XmlAttribute]
		public bool Unique
		{
			get
			{
				return isUnique;
			}
			set
			{
				isUnique = value;
			}
		}

		private bool isUnique;
		private string name;
		private List<FieldReference> fields;

		[XmlArrayItem("Field")]
		[XmlArray("Fields")]
		public List<FieldReference> Fields
		{
			get
			{
				// Created on first read, so callers never get null; with no setter, XmlSerializer
				// fills this list through the getter.
				if (fields == null)
				{
					fields = new List<FieldReference>();
				}

				return fields;
			}
		}
		

		public IndexDefinition()
		{
		}
	}
}
