namespace GARLAVEX.RetailFramework.DB
{
	using System.Xml.Serialization;

	/// <summary>
	/// Maps a database field to an Entity property for a specified direction of 
	/// load, save, or load/save
	/// </summary>
	[XmlType("Property")]
	public class FieldPropertyMap
	{
        #region Private
		private string _property;
		private string _field; 
		private FieldDirections _fieldDirection;
		private string _entity;
		private bool isBusinessKey;
		#endregion Private

		#region Properties	
		/// <summary>
		/// Indicates that the underlying field is the business key for
		/// the entityMapDefinition for which this FieldPropertyMap is
		/// defined.  If not set, the ID property or first order by
		/// will be concidered the business key.
		/// </summary>
		[XmlAttribute("IsBusinessKey")]
		public bool IsBusinessKey 
		{
			get { return isBusinessKey; }
			set { isBusinessKey = value; }
		}
		
		/// <summary>
		/// The entity property name for this mapping between database field and Entity.
		/// </summary>
		[XmlAttribute("Name")]
		public string Property
		{
			get { return _property; }
			set { _property = value; }
		}

		/// <summary>
	    /// The database field name in the database for the mapping between database field and Entity.
		/// </summary>
		[XmlAttribute("Field")]
		public string Field
		{
			get { return _field; }
			set { _field = value; }		
		}

		/// <summary>
		/// We are doing a load (from DB) / save (to DB) / both from and to DB.
		/// </summary>
		[XmlAttribute("Direction")]
		public FieldDirections FieldDirection
		{
			get { return _fieldDirection; }
			set { _fieldDirection = value; }		
		}
		
		/// <summary>
		/// An optional entity name for where the given property resides. This differs from
		/// the ComponentMap Entity in that it is used the property definition level.
		/// </summary>
		/// <remarks>
		/// Example use would be for the XXEmployeeRole column of XXEmployee.  In this case,
		/// the property EmployeeRole belongs to the primary Entity associated with
		/// XXEmployee but we also need to manage the XXRole table for a specific role.  This
		/// optional entity would then be Role (XXRole) so that we can access the Role properties.
		/// </remarks>
		[XmlAttribute("Entity")]
		public string Entity
		{
			get {return _entity;}
			set {_entity = value;}
		}
		#endregion Properties	
	}
}
