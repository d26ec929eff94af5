/*
 * Names one column as an XML attribute; DBIndex copies each Name into its column list.
 */
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.DB
{
	public class FieldReference
	{
		#region Properties

		[XmlAttribute]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		#endregion Properties

		#region Class Members

		private string name;

		#endregion
	}
}
