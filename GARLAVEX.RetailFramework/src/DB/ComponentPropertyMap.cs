namespace GARLAVEX.RetailFramework.DB
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;
	
	using GARLAVEX.RetailFramework.Entities;

	/// <summary>
	/// In depth description of Component method to invoke for an Entity Property 
	/// either during save, load, or both along with the parameters and class library 
	/// property to invoke for any error information.
	/// </summary>
	[XmlType("ComponentMap")]
	public class ComponentPropertyMap
	{
		#region Private Constants
		private const string DefaultComponentLibrary	= "GARLAVEXPlatform.dll";
		private const string DefaultComponentNamespace  = "GARLAVEX.RetailFramework.Components";
		private const string DefaultComponentClass		= "Component";
		#endregion
	
		#region Private Members
		/// <summary>
		/// DBField entry into the maps field array used to pass information including
		/// query reference values back and forth.
		/// </summary>
		private DBField _fieldReference;

		/// <summary>
		/// The Entity property affected by this Component.
		/// </summary>
		private string _property;
		
		/// <summary>
		/// Specifies an alternative entry point into the maps field array
		/// directing information shared between the caller and this component.
		/// </summary>
		private string _field;

		/// <summary>
		/// The method in the specified class library file to invoke for this 
		/// ComponentMap.  This could be a function to update the current entity and 
		/// return a value, or a function to perform any required side effects.  If
		/// this value is null for whatever reason, we assume the class needs to
		/// be created and all additional parameters removed from the arguement
		/// list indicating that an Entity is to be created from the specified library.
		/// </summary>
		private string _method;

		/// <summary>
		/// The specified Entity property that contains any error resulting from the method
		/// invocation.
		/// </summary>
		private string _object;

		/// <summary>
		/// Component Direction during when you want this this component invoked.
		/// </summary>
		private ComponentDirections _componentDirection;

		/// <summary>
		/// Execute Directive specifies whether we want to invoke this component when
		/// doing an Import (SOR), Export(SOR), Search and Load single or many,
		/// exporting a batch, or saving data.
		/// </summary>
		private ExecuteDirectives _executeDirective;

		/// <summary>
		/// Class library file to access for invocation.
		/// </summary>
		private string _library = DefaultComponentLibrary;

		/// <summary>
		/// Namespace of the class to invoke.
		/// </summary>
		private string _namespace = DefaultComponentNamespace;

		/// <summary>
		/// Name of the class to invoke.
		/// </summary>
		private string _class = DefaultComponentClass;
		
		[XmlArray("Parameters"), XmlArrayItem("Parameter")]
		public ComponentParameter[] ComponentParameters;
		#endregion

		#region Public Properties
		/// <summary>
		/// The DBField that references the current Entity before invoking this 
		/// component.  The contained value could be null if the Entity was created, but
		/// by the time the component is invoked the Entity should have an Id which is 
		/// placed within this DBField.QueryValue.
		/// </summary>
		[XmlIgnore]
		public DBField FieldReference
		{
			get { return _fieldReference; }
			set{_fieldReference = value;}
		}

		/// <summary>
		/// Determines whether this ComponentMap is operating against an Entity's property.
		/// </summary>
		public bool IsPropertyType()
		{
			return (_property != null);
		}

		/// <summary>
		/// Determines whether this ComponentMap is operating against a byte array reference
		/// within the shared Maps Field.
		/// </summary>
		public bool IsFieldType()
		{
			return (_field != null);
		}

		/// <summary>
		/// Determines whether this is a ComponentMap for a Load Component direction.
		/// </summary>
		public bool IsLoadDirection()
		{
			return ((this._componentDirection == ComponentDirections.Both) || (this._componentDirection == ComponentDirections.Load));
		}

		/// <summary>
		/// Determines whether this is a ComponentMap for a Save Component direction.
		/// </summary>
		public bool IsSaveDirection()
		{
			return ((this._componentDirection == ComponentDirections.Both) || (this._componentDirection == ComponentDirections.Save));
		}

		/// <summary>
		/// Determines whether this is a ComponentMap for an Always Execute directive
		/// </summary>
		public bool IsAlwaysDirective() 
		{
			return (_executeDirective == ExecuteDirectives.Always);
		}

		/// <summary>
		/// Determines whether a ComponentMap is for importing data (SOR Tasks).
		/// </summary>
		public bool IsImportDirective() 
		{
			return (IsAlwaysDirective() || (_executeDirective == ExecuteDirectives.Import));
		}

		/// <summary>
		/// Determines whether a ComponentMap is for exporting data (SOR Tasks).
		/// </summary>
		public bool IsExportDirective() 
		{
			return (IsAlwaysDirective() || (_executeDirective == ExecuteDirectives.Export));
		}

		/// <summary>
		/// Determines whether a ComponentMap is for general search or load single or many.
		/// </summary>
		public bool IsSearchDirective() 
		{
			return (IsAlwaysDirective() || (_executeDirective == ExecuteDirectives.Search));
		}

		///<summary>
		/// The Entity property name that affects this component property logic either as 
		/// a parameter or a return object.
		/// </summary>
		[XmlAttribute("Property")]
		public string Property
		{
			get { return _property; }
			set { _property = value; }
		}

		/// <summary>
		/// If a direction is specified to place data into a byte array, it's specified 
		/// here.  This allows for an entry point for "shared" maps field array functionality. 
		/// If used in conjuction with a Property reference, it can dictate what type 
		/// of conversion to perform.
		/// </summary>
		[XmlAttribute("Field")]
		public string Field
		{
			get { return _field; }
			set { _field = value; }
		}

		/// <summary>
		/// Dictates what class library file we are to access for invocation.  If no value
		/// is specified a default component file is used.
		/// </summary>
		[XmlAttribute("Library")]
		public string Library
		{
			get { return _library; }
			set { _library = value; }
		}

		[XmlAttribute("Namespace")]
		public string Namespace
		{
			get { return _namespace; }
			set { _namespace = value; }
		}

		/// <summary>
		/// In an object model if we are creating an object, this is the name of the 
		/// class for that object.
		/// </summary>
		[XmlAttribute("Class")]
		public string Class
		{
			get { return _class; }
			set { _class = value; }
		}

		/// <summary>
		/// Represents the function in the class library specified so that we can call and
		/// invoke this component.
		/// </summary>
		[XmlAttribute("Method")]
		public string Method
		{
			get { return _method; }
			set { _method = value; }
		}

		/// <summary>
		/// The Object that is placed into an Entity if an error occured when invoking
		/// this Component Method.  This is assuming the entity model, framework, structure
		/// actively looks for error reporting.  In some cases, some component logic might
		/// use an strActiveAction property available in a FoundationEntity to report errors.
		/// </summary>
		[XmlAttribute("Object")]
		public string Object
		{
			get { return _object; }
			set { _object = value; }
		}

		/// <summary>
		/// Dictates when the Component direction should occur.  A Load direction would be
		/// during an import from database or load operation.  A Save direction would be
		/// before save into database or save operation.  Both indicates both intents.
		/// </summary>
		[XmlAttribute("Direction")]
		public ComponentDirections Direction
		{
			get { return _componentDirection; }
			set { _componentDirection = value; }
		}

		/// <summary>
		/// This property allows various actions to use this component.  The load operation
		/// indicates importing, search, load single/many, batch export.  The save operation
		/// indicates import or batch export.  Always indicates always execute.
		/// </summary>
		[XmlAttribute("Execute")]
		public ExecuteDirectives Execute
		{
			get { return _executeDirective; }
			set { _executeDirective = value; }
		}
		#endregion
	}
}
