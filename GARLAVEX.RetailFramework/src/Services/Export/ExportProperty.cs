using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Services.Export
{
	/// <summary>
	/// ExportProperty defines a particular property that should be exported.
	/// Only the name property is currently in use.
	/// </summary>
	[XmlType("Property")]
	public class ExportProperty
	{
		string _name;
		string _format;

		[XmlAttribute("Name")]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		} 

		[XmlAttribute("Format")]
		public string Format
		{
			get { return _format; }
			set { _format = value; }
		} 
	}
}
