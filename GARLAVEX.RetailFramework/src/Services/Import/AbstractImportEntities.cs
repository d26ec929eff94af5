using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Services.Import
{
	#region ImportBase
	public abstract class ImportBase
	{
		private string _xmlType;
    
		protected ImportBase(string xmlType)
		{
			_xmlType = xmlType;
		}

		[XmlIgnore]
		public string XmlType
		{
			get { return _xmlType; }
		}

		protected virtual string XmlName
		{
			get { return null; }
		}

		[XmlIgnore]
		public string DisplayName
		{
			get 
			{ 
				return string.Format("{0}.{1}", XmlType, XmlName);
			}
		}

		internal abstract void Validate(ImportDefinition importDefinition);
	}

	#endregion

	#region ImportAddEntity
	[XmlType("AddEntity")]
	public class ImportAddEntity : ImportBase
	{
		private string _name;
		private string _type;
		private LookupKeys _lookupKeys;
		private List<ImportConstraint> _constraints;

		public ImportAddEntity() : base("AddEntity")
		{
			_constraints = new List<ImportConstraint>();
		}
  
		protected override string XmlName
		{
			get { return string.Format(@"Name=""{0}""", Name); }
		}

		#region Name
		///<summary>
		///The name of the entity to add.  Multiple entities with the
		/// same name are allowed.  Setting the Name sets the Entity.Type as well.
		///</summary>
		[XmlAttribute("Name")]
		public string Name
		{
			get { return _name; }
			set 
			{ 
				_name = value;

				//since Type is only optional, set it based on name if necesssary
				if(_type == null) 
					_type = value;
			}
		}
		#endregion

		#region Type
		///<summary>
		/// The Name attribute can be any string.  It is just used as a friendly string
		/// to link lookups back to import operations and to describe objects 
		/// that are being imported.  
		/// 
		/// The Type is what determines which type (class) will be imported.  It
		/// should be a value defined in the BusinessTypeInformation.
		///</summary>
		[XmlAttribute("Type")]
		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}
		#endregion

		#region ImportLookupKeys
		///<summary>
		/// If the AddEntity import results in an UPDATE option, more than likely 
		/// other objects need to modify the same object, so LookupKeys are used to 
		/// look up this object later in the import (if needed).
		///</summary>
		[XmlElement("Lookup")]
		public LookupKeys ImportLookupKeys
		{
			get { return _lookupKeys; }
			set { _lookupKeys = value; }
		}
		#endregion

		#region ImportConstraints
		[XmlElement("Constraint")]
		public List<ImportConstraint> ImportConstraints
		{
			get { return _constraints; }
			set { _constraints = value; }
		}
		#endregion
    
		internal override void Validate(ImportDefinition importDefinition)
		{
			//if there are lookup keys, the positions need to be verified to make sure they point to valid properties
			if(ImportLookupKeys != null)
			{
				ImportLookupKeys.Validate(importDefinition);
			}
			if(ImportConstraints != null)
			{
				foreach (ImportConstraint constraint in _constraints)
				{
					constraint.Validate(importDefinition);
				}
			}
		}
	}
	#endregion

	#region ImportListOp

	[XmlType("ListOp")]
	public class ImportListOp : ImportBase
	{
		private bool _reset;
		private List<ImportAddEntity> _addEntities;
		private string _property;

		public ImportListOp() : base("ListOp")
		{
			_addEntities = new List<ImportAddEntity>();
		}

		#region Property

		/// <summary>
		/// For memory efficiency, the user may only choose to import a single
		/// property for this entity (possibly a list of some sort),
		/// so if only a single property is to be imported, specify it
		/// using this attribute.
		/// </summary>
		[XmlAttribute("Property")]
		public string Property
		{
			get { return _property; }
			set { _property = value; }
		}

		#endregion
    
		#region Reset

		[XmlAttribute("Reset")]
		public bool Reset
		{
			get {   return _reset;    }
			set { _reset = value; }
		}

		#endregion

		#region AddEntities

		[XmlElement("AddEntity")]
		public List<ImportAddEntity> AddEntities
		{
			get { return _addEntities; }
			set { _addEntities = value; }
		}

		#endregion
    
		internal override void Validate(ImportDefinition importDefinition)
		{
			if(string.IsNullOrEmpty(_property))
			{
				string message = string.Format("{0} does not have a property defined.", DisplayName); 
				throw new VSFApplicationException(message);
			}

			foreach (ImportAddEntity addEntity in AddEntities)
			{
				addEntity.Validate(importDefinition);
			}
		}
	}

	#endregion

	#region ImportSaveFunction

	[XmlType("SaveFunction")]
	public class ImportSaveFunction : ImportBase
	{
		private string _name;
		private string _assemblyName;
		private string _assemblyFile;
		private string _namespace;
		private string _class;
		private Assembly _functionAssembly;
		private MethodInfo _method;

		public ImportSaveFunction() : base("SaveFunction")
		{
		}

		protected override string XmlName
		{
			get { return string.Format(@"Name=""{0}""", Name); }
		}
		
		/// <summary>
		/// The name of the method to call. The method MUST be a static method,
		/// MUST have no return parameters and must have the following signature.
		/// 
		/// Note: This is of the ImportInvoker delegate.  Please refer
		/// to that type for the most accurate definition of the method signature.
		/// </summary>
		[XmlAttribute("Name")]  
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Name of the assembly that holds the function class.  It is loaded
		/// before the <see cref="AssemblyFile"/> is tried.
		/// </summary>
		[XmlAttribute("AssemblyName")]
		public string AssemblyName
		{
			get { return _assemblyName; }
			set { _assemblyName = value; }
		}

		/// <summary>
		/// If the assembly isn't found via reflection it is attempted by loaded
		/// from this file location
		/// </summary>
		[XmlAttribute("AssemblyFile")]
		public string AssemblyFile
		{
			get { return _assemblyFile; }
			set { _assemblyFile = value; }
		}

		/// <summary>
		/// Name of the logic class namespace
		/// </summary>
		[XmlAttribute("Namespace")]
		public string Namespace
		{
			get { return _namespace; }
			set { _namespace = value; }
		}

		/// <summary>
		/// Name of the logic class
		/// </summary>
		[XmlAttribute("Class")]
		public string Class
		{
			get { return _class; }
			set { _class = value; }
		}

		internal override void Validate(ImportDefinition importDefinition)
		{
			if(string.IsNullOrEmpty(_name))
			{
				string message = string.Format("{0} must have a name defined.", DisplayName);
				throw new VSFApplicationException(message);
			}
		}

		internal Assembly FunctionAssembly
		{
			get 
			{
				if(_functionAssembly == null)
				{
					if(!string.IsNullOrEmpty(_assemblyName))
					{
						try
						{
							_functionAssembly = Assembly.Load(_assemblyName);
						}
						catch(Exception e)
						{
							Logging.Logger.LogException(Logging.LogCategory.Import, e, string.Format("Unable to load user function assembly from name {0}.", _assemblyName));
						}
					}
					if(_functionAssembly == null && !string.IsNullOrEmpty(_assemblyFile))
					{
						try
						{
							_functionAssembly = Assembly.LoadFile(_assemblyFile);
						}
						catch(Exception e)
						{
							Logging.Logger.LogException(Logging.LogCategory.Import, e, string.Format("Unable to load user function assembly from file {0}.", _assemblyFile));
						}
					}
					if(_functionAssembly == null)
						throw new VSFApplicationException("Unable to load function assembly.");
				}
				return _functionAssembly;
			}
		}

		internal MethodInfo Method
		{
			get 
			{
				if(_method == null)
				{
					Type type = FunctionAssembly.GetType(_namespace + "."+ _class);
					if(type == null)
						throw new VSFApplicationException(string.Format("Unable to find function class {0}.{1}.", _namespace, _class));
					_method = type.GetMethod(_name);
				}
				return _method;
			}
		}
	}

	#endregion
}
