namespace GARLAVEX.RetailFramework.DB
{
	using System;
	using System.Xml.Serialization;

	/// <summary>
	/// Stored procedure name with mapping to what event that stored procedure
	/// should be called and when.
	/// </summary>
	[XmlType("Procedure")]
	public class ProcedureMapDefinition
	{		
        private string _name;
        private ProcedureTypes _type;

		/// <summary>
        /// Name of the stored procedure;
		/// </summary>
		[XmlAttribute("Name")]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		
		[XmlAttribute("Type")]
		public ProcedureTypes Type
		{
			get { return _type; }
			set { _type = value; }
		}
	}
}
