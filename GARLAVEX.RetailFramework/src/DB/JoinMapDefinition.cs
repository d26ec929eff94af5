/*
 * Holds the two field names of one join between tables, read from the Field1 and Field2 attributes
 * of a Join element in an XML map definition.
 */
namespace GARLAVEX.RetailFramework.DB
{
	using System.Xml.Serialization;

	/// <summary>
	/// Summary description for JoinMapDefinition.
	/// </summary>
	[XmlType("Join")]
	public class JoinMapDefinition
	{
        private string _field1;
        private string _field2;

		[XmlAttribute("Field1")]
		public string Field1
		{
			get { return _field1; }
			set { _field1 = value; }
		}

		[XmlAttribute("Field2")]
		public string Field2
		{
			get { return _field2; }
			set { _field2 = value; }
		}
	}
}
