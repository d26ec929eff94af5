namespace GARLAVEX.RetailFramework.DB
{
	using System;
	using System.Xml.Serialization;
	using GARLAVEX.RetailFramework.Logging;
	
	/// <summary>
	/// Represents a parameter to pass to a ComponentMap exported Component method.  Either
	/// a constant value, pointer to a field, or pointer to an Entity property.
	/// </summary>
	[XmlType("Parameter")]
	public class ComponentParameter
	{
		/// <summary>
		/// Type of parameter pointing to what the value was populated from.
		/// </summary>
		private ParameterTypes _type;

		/// <summary>
		/// The actually value/pointer that was set in the definition file to pass
		/// to this component.
		/// </summary>
		private string _data;

		/// <summary>
		/// Used internally for queries where a field reference value is known.
		/// </summary>
		private DBField _fieldReference;

		/// <summary>
		/// Type of Component Parameter that this instance represents.
		/// </summary>
		[XmlIgnore]
		public ParameterTypes Type
		{
			get { return _type;}
			set { _type = value;}
		}

		/// <summary>
		/// The actual data that was populated for this Component Parameter definition.
		/// </summary>
		[XmlIgnore]
		public string Data
		{
			get {return _data;}
			set{_data = value;}
		}

		/// <summary>
		/// The DBField reference that this component is recieving for the exported Component method.
		/// </summary>
		[XmlIgnore]
		public DBField FieldReference
		{
			get{return _fieldReference;}
			set{_fieldReference = value;}
		}

		/// <summary>
		/// Determines whether this is a Constant value as oppposed to a pointer
		/// to a Field or Entity property as would be indicated by, IsFieldParameter
		/// or IsPropertyParameter.
		/// </summary>
		public bool IsConstantParameter()
		{
			return (Type == ParameterTypes.Constant);		
		}

		/// <summary>
		/// Determines whether this passed Component Parameter is a Field pointer.
		/// </summary>
		public bool IsFieldParameter()
		{
			return (Type == ParameterTypes.Field);
		}

		/// <summary>
		/// Determines whether this passed Component Parameter is an Entity property pointer.
		/// </summary>
		public bool IsPropertyParameter()
		{
			return (Type == ParameterTypes.Property);		
		}			

		/// <summary>
		/// Value of actually constant that we are passing into this component parameter.
		/// </summary>
		[XmlAttribute("Constant")]
		public string Constant
		{
			get
			{
				if(Type != ParameterTypes.Constant)
				{
					return null;
				}
				return _data;
			}
			set
			{
				if(Type != ParameterTypes.Null)
				{
					Logger.LogError(LogCategory.Component, "ComponentParameter.set_Constant", 
						"Constant overwriting previously defined parameter type {0} with '{1}'!", Type, value);
				}
				Type = ParameterTypes.Constant;
				_data = value;
			}
		}
		
		/// <summary>
		/// Name of the field to point to in the Maps Field array.  The defined
		/// values will be passed as a byte array of type object.
		/// </summary>
		[XmlAttribute("Field")]
		public string Field
		{
			get
			{
				if(Type != ParameterTypes.Field)
				{
					return null;
				}
				return _data;
			}
			set
			{
				if(Type != ParameterTypes.Null)
				{
					Logger.LogError(LogCategory.Component, "ComponentParameter.set_Field", 
						"Field overwriting previously defined parameter type {0} with {1}!", Type, value);
				}
				Type = ParameterTypes.Field;
				_data = value;
			}
		}
		
		/// <summary>
		/// Name of the entity property to pass in as part of the component methods parameters.
		/// </summary>
		[XmlAttribute("Property")]
		public string Property
		{
			get
			{
				if(Type != ParameterTypes.Property)
				{
					return null;
				}
				return _data;
			}
			set
			{
				if(Type != ParameterTypes.Null)
				{
					Logger.LogError(LogCategory.Component, "ComponentParameter.set_Property", 
						"Property overwriting previously defined parameter type {0} with '{1}'", Type, value);
				}
				Type = ParameterTypes.Property;
				_data = value;
			}
		}				
	}
}
