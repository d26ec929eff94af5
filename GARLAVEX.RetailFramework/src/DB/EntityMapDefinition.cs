namespace GARLAVEX.RetailFramework.DB
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Xml.Serialization;

	/// <summary>
	/// Definition of a database map that contains tables, fields and procedures 
	/// with mappings to entity properties.
	/// </summary>
	[XmlType("EntityMap")]
	public class EntityMapDefinition
	{
		#region Private Constants
		private const string EntityMapperSuffix = "Mapper";
		#endregion		

		#region Private Internals
		private List<ComponentPropertyMap> componentMaps;
		private List<AssociationPropertyMap> associationMaps;
		private List<FieldPropertyMap> propertyMaps;
		private List<ProcedureMapDefinition> procedureMaps;
		private List<JoinMapDefinition> joinMaps;
		private List<TableMapDefinition> tableMaps;

        private string _name;  // references internal variable to support default
		private string _entity;
		private string _displayName;
		#endregion

		#region Public Properties

		/// <summary>
		/// Name of this maps definition and also the Name of the Mapper relative 
		/// to the Entity that uses this map definition.  For example TransactionMapper
		/// would be the name of the Mapper used to access the XXTransaction table
		/// for the Transaction entity.
		/// </summary>
		[XmlAttribute("Name")]
		public string Name
		{
			get
			{
				/// <remarks>
				/// Make a call to this property "look up" into _entity, if now name is associated:
				///  1) won't break code that references map.Name
				///  2) minimizes number of changes introduced in this logic
				///  3) but means we kludge using Name instead of storing a separate map Name
				/// </remarks>
				if ( _name == null && _entity != null && _entity.Length > 0 )
					_name = _entity + EntityMapperSuffix;
					
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		/// <summary>
		/// Return the display name
		/// </summary>
		public override string ToString()
		{
			return DisplayName;
		}

		/// <summary>
		/// Friendly display version for this EntityMapDefinition (User Interfaces).
		/// </summary>
		[XmlAttribute("DisplayName")]		
		public string DisplayName
		{
			get 
			{ 
				if (String.IsNullOrEmpty(_displayName))
					return Name;
				return _displayName; 
			}
			set { _displayName = value; }
		}

		/// <summary>
		/// The Entity name followed by the word Mapper for this map definition.
		/// For example Transaction would be the Entity property for the Trasaction
		/// entity.
		/// </summary>
		[XmlAttribute("Entity")]
		public string Entity
		{
			get { return _entity;  }
			set { _entity = value; }
		}

		/// <summary>
		/// List of TableMapDefinitions that are queried from the database when
		/// querying the data rows for this map.
		/// </summary>
		[XmlArray("Tables"), XmlArrayItem("Table")]
		public List<TableMapDefinition> TableMaps
		{
			get 
			{
				if (tableMaps == null) 
					tableMaps = new List<TableMapDefinition>();
				return tableMaps; 
			}
		}

		/// <summary>
		/// List of JoinMapDefinitions used to describe primary key to referential integrity
		/// joins between two tables. This is used to automate OUTER JOINs and the generation
		/// of the FROM clause programmatically.
		/// </summary>
		[XmlArray("Joins"), XmlArrayItem("Join")]
		public List<JoinMapDefinition> JoinMaps
		{
			get 
			{
				if (joinMaps == null) 
					joinMaps = new List<JoinMapDefinition>();
				return joinMaps; 
			}
		}

		/// <summary>
		/// List of ProcedureMapDefinitions used primarily for assigning stored procedure name with a
		/// map definition.
		/// </summary>
		[XmlArray("Procedures"), XmlArrayItem("Procedure")]
		public List<ProcedureMapDefinition> ProcedureMaps
		{
			get 
			{
				if (procedureMaps == null)
					procedureMaps = new List<ProcedureMapDefinition>();
				return procedureMaps;
			}
		}

		/// <summary>
		/// List of FieldPropertyMapDefinition where each definition describes one 
		/// mapping between a database field in a table to an Entity property.
		/// </summary>
		[XmlArray("Properties"), XmlArrayItem("Property")]
		public List<FieldPropertyMap> Properties
		{
			get 
			{
				if (propertyMaps == null)
					propertyMaps = new List<FieldPropertyMap>();
				return propertyMaps; 				
			}
		}

		/// <summary>
		/// List of AssociationPropertyMap where each definition describes one 
		/// association mapping from the current Entity to another Entity via a Mapper.
		/// </summary>
		[XmlArray("AssociationMaps"), XmlArrayItem("AssociationMap")]
		public List<AssociationPropertyMap> AssociationMaps
		{
			get 
			{
				if (associationMaps == null)
					associationMaps = new List<AssociationPropertyMap>();
				return associationMaps;
			}
		}

		/// <summary>
		/// List of ComponentPropertyMap where each definition describes one 
		/// implementation of a conversion/mapping called at specific times 
        /// via a Component.
		/// </summary>
		[XmlArray("ComponentMaps"),  XmlArrayItem("ComponentMap")]
		public List<ComponentPropertyMap> Components
		{
			get 
			{
				if (componentMaps == null)
					componentMaps = new List<ComponentPropertyMap>();
				return componentMaps;
			}
		}
		#endregion


		/// <summary>
		/// Serialization requires all types have a default constructor.
		/// </summary>
		public EntityMapDefinition()
		{
		}
	}
}
