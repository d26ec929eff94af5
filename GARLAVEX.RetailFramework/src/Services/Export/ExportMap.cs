using System;
using System.Xml.Serialization;
using GARLAVEX.RetailFramework.Serialization;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.Services.Export
{
	/// <summary>
	/// ExportMap defines the type of data to be exported as
	/// well as the text file where the data should be exported
	/// to.
	/// </summary>
	[XmlType("ExportMap")]
	public class ExportMap
	{
		private string _name;
		private string _entityType;
		private string _baseFileName;
		private bool _uniqueFileNames = true;
		private ExportFileType _fileType;
		private bool _overwriteExisting = true;
		private string _delimiter = ",";
		private QueryInfo _query;
		private bool _quotedStrings;

		[XmlAttribute("Name")]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		[XmlAttribute("Type")]
		public string EntityType
		{
			get { return _entityType; }
			set { _entityType = value; }
		}

		[XmlAttribute("FileName")]
		public string BaseFileName
		{
			get { return _baseFileName; }
			set { _baseFileName = value; }
		}

		[XmlAttribute("UniqueFileNames")]
		public bool UniqueFileNames
		{
			get { return _uniqueFileNames; }
			set { _uniqueFileNames = value; }
		}

		[XmlAttribute("FileType")]
		public ExportFileType FileType
		{
			get { return _fileType; }
			set { _fileType = value; }
		}

		[XmlAttribute("OverwriteExisting")]
		public bool OverwriteExisting
		{
			get { return _overwriteExisting; }
			set { _overwriteExisting = value; }
		}

		[XmlAttribute("Delimiter")]
		public string Delimiter
		{
			get { return _delimiter; }
			set { _delimiter = value; }
		}

		[XmlAttribute("QuotedStrings")]
		public bool QuotedStrings
		{
			get { return _quotedStrings; }
			set { _quotedStrings = value; }
		}

		public QueryInfo Query
		{
			get { return _query; }
			set { _query = value; }
		}

		/// <summary>
		/// The ExportProperties determine the chose and order of
		/// entity properties that should be exported.  The rest of the
		/// information in the <see cref="ExportProperty"/> is optional
		/// and can be used for future formatting requirements.
		/// </summary>
		[XmlArray("Properties")]
		[XmlArrayItem("Property")]
		public ExportProperty[] ExportProperties;
	}

	/// <summary>
	/// QueryInfo describes how the entities should be retrieved from the database.
	/// </summary>
	[XmlType("Query")]
	public class QueryInfo
	{
		private string _method;

		[XmlArray("MethodParams")]
		[XmlArrayItem("MethodParam")]
		public MethodParam[] methodParams;

		[XmlAttribute("Method")]
		public string Method
		{
			get { return _method; }
			set { _method = value; }
		}
	}

	[XmlType("MethodParam")]
	public class MethodParam
	{
		private string _param;
		private string _type;
		[XmlAttribute("Param")]
		public string Param
		{
			get { return _param; }
			set { _param = value; }
		}

		[XmlAttribute("Type")]
		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}
	}
}
