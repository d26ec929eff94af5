namespace GARLAVEX.RetailFramework.DB
{
	using System.Xml.Serialization;

	/// <summary>
	/// Describes database table mapping between a table in database with the 
	/// actual table structure of the map definition.  This is primarily used
	/// for including tables that aren't named the same or for TempTable support.
	/// </summary>
	[XmlType("Table")]
	public class TableMapDefinition
	{
		#region Private
        private string _name;
        private string _alias;
        private JoinType _joinType = JoinType.PrimaryTable;
        private string _joinClause;
		#endregion

		/// <summary>
		/// Name of the table in the database.
		/// </summary>
		[XmlAttribute("Name")]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Specified an alias for this table.  The alias can be
		/// used when building programmatic queries.
		/// </summary>
		[XmlAttribute("Alias")]
		public string Alias
		{
			get { return _alias; }
			set { _alias = value; }
		}

		/// <summary>
		/// Specifies whether this table is the Primary table for the for 
		/// an entity or whether it should be an Inner or Outer join to
		/// a primary table by default.
		/// </summary>
		[XmlAttribute("JoinType")]
		public JoinType JoinType
		{
			get { return _joinType; }
			set { _joinType = value; }
		}

		/// <summary>
		/// Optional join clause definition added after a "INNER JOIN". This would 
		/// not be included for a primary table join type.  This clause is only 
        /// applied programmatically.
		/// </summary>
		/// <remarks>
		/// A example being:  "XXEmployee employee ON (employee.employeeId = entityEmployee.employeeId)".
		/// </remarks>
		[XmlAttribute("JoinClause")]
		public string JoinClause
		{
			get { return _joinClause; }
			set { _joinClause = value; }
		}
		

	}
}
