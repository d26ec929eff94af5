/*
 * Defines the XML-serializable pieces of an import mapping. A PropertyDef pulls its value from one
 * of five sources: an import column, an entity property, a constant, a function or a regex target.
 * An ImportFunction loads an assembly and method by reflection, an ImportConstant holds a named
 * typed value, and a LoadedEntity pairs a name with an entity. Each PropertyDef source setter
 * records which kind of source was set and throws when a different kind was already set, so
 * conflicting attributes fail during deserialization. Validate, called with the enclosing
 * ImportDefinition, checks required attributes and that referenced columns, entities, regex
 * targets or functions exist, throwing VSFApplicationException otherwise.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Reflection;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.Services.Import
{
	/*
     * PropertyDef
     * ImportFunctionArg
     * ImportFunction
     * ImportConstant
     * LoadedEntity
     */

	public class PropertyDef : ImportBase
	{
		private string _importProp;
		private string _entity;
		private string _entityProp;
		private string _nestedEntityProp;
		private string _constantProp;
		private string _functionProp;
		private string _regEx;
		private string _target;
		private DataConvertType _convert;
		/// <summary>
		/// The single source kind chosen by whichever source setter ran first. Validate switches on
		/// it, and every later setter must agree with it.
		/// </summary>
		private PropSource _propSource;
		/// <summary>
		/// Starts at -1 and keeps that value unless a MaxLength attribute supplies one.
		/// </summary>
		private int _maxLength;

		/// <summary>
		/// The type string is passed on to ImportBase; subclasses such as ImportFunctionArg pass
		/// their element name.
		/// </summary>
		protected PropertyDef(string type)
			:base(type)
		{
			// Null means no source attribute has been seen yet, which Validate rejects.
			_propSource = PropSource.Null;
			_maxLength = -1;
		}

		[XmlIgnore]
		public PropSource PropSource
		{
			get { return _propSource; }
		}

		[XmlAttribute("ImportProp")]
		public string ImportProp
		{
			get { return _importProp; }
			set
			{
				// Setting ImportProp twice is allowed because the kind stays Import, but setting
				// it after Entity, RegEx or any other source attribute throws.
				if ((_propSource != PropSource.Null) && (_propSource != PropSource.Import))
				{
					string msg = string.Format("Invalid import file. {0} has conflicting source information.", DisplayName);
					throw new VSFApplicationException(msg);
				}
				_importProp = value;
				_propSource = PropSource.Import;
			}
		}
		
		[XmlAttribute("Entity")]
		public string Entity
		{
			get { return _entity; }
			set
			{
				// Entity and EntityProp share the Entity kind, so both can appear on one element
				// in either order.
				if ((_propSource != PropSource.Null) && (_propSource != PropSource.Entity))
				{
					string msg = string.Format("Invalid import file. {0} has conflicting information.", DisplayName);
					throw new VSFApplicationException(msg);
				}
				_entity = value;
				_propSource = PropSource.Entity;
			}
		}

		[XmlAttribute("EntityProp")]
		public string EntityProp
		{
			get { return _entityProp; }
			set
			{
				if ((_propSource != PropSource.Null) && (_propSource != PropSource.Entity))
				{
					string msg = string.Format("Invalid import file. {0} has conflicting source information.", DisplayName);
					throw new VSFApplicationException(msg);
				}
				_entityProp = value;
				// Splits a dotted name, so "Address.City" stores "Address" here and "City" as
				// NestedEntityProp. A name without a dot keeps NestedEntityProp null, and "A.B.C"
				// throws using the full original value.
				string[] split = _entityProp.Split('.');
				if (split.Length > 1)
				{
					_entityProp = split[0];
					_nestedEntityProp = split[1];
					if (split.Length > 2)
					{
						string msg = string.Format("'{0}' not supported.  Only one level of property namespace nesting supported.", value);
						throw new VSFApplicationException(msg);
					}
				}
				_propSource = PropSource.Entity;
			}
		}

		[XmlIgnore]
		public string NestedEntityProp
		{
			get { return _nestedEntityProp; }
		}

		[XmlAttribute("ConstantProp")]
		public string ConstantProp
		{
			get { return _constantProp; }
			set
			{
				if ((_propSource != PropSource.Null) && (_propSource != PropSource.Constant))
				{
					string msg = string.Format("Invalid import file. {0} has conflicting source information.", DisplayName);
					throw new VSFApplicationException(msg);
				}
				_constantProp = value;
				_propSource = PropSource.Constant;
			}
		}

		[XmlAttribute("FunctionProp")]
		public string FunctionProp
		{
			get { return _functionProp; }
			set
			{
				if ((_propSource != PropSource.Null) && (_propSource != PropSource.Function))
				{
					string msg = string.Format("Invalid import file. {0} has conflicting source information.", DisplayName);
					throw new VSFApplicationException(msg);
				}
				_functionProp = value;
				_propSource = PropSource.Function;
			}
		}

		[XmlAttribute("RegEx")]
		public string RegEx
		{
			get { return _regEx; }
			set
			{
				// RegEx and Target both map to Expression, so they form one pair and together name
				// a target inside a named ImportRegEx.
				if ((_propSource != PropSource.Null) && (_propSource != PropSource.Expression))
				{
					string msg = string.Format("Invalid import file. {0} has conflicting source information.", DisplayName);
					throw new VSFApplicationException(msg);
				}
				_regEx = value;
				_propSource = PropSource.Expression;
			}
		}

		[XmlAttribute("Target")]
		public string Target
		{
			get { return _target; }
			set
			{
				if ((_propSource != PropSource.Null) && (_propSource != PropSource.Expression))
				{
					string msg = string.Format("Invalid import file. {0} has conflicting source information.", DisplayName);
					throw new VSFApplicationException(msg);
				}
				_target = value;
				_propSource = PropSource.Expression;
			}
		}

		/// <summary>
		/// Convert and MaxLength are not source attributes, so they can be combined with any
		/// source.
		/// </summary>
		[XmlAttribute("Convert")]
		public DataConvertType Convert
		{
			get { return _convert; }
			set { _convert = value; }
		}

		[XmlAttribute("MaxLength")]
		public int MaxLength
		{
			get { return _maxLength; }
			set { _maxLength = value; }
		}

		/// <summary>
		/// Checks only the attributes and references for the recorded source kind, so for example a
		/// constant mapping never looks at columns or functions.
		/// </summary>
		internal override void Validate(ImportDefinition importDefinition)
		{
			bool found;
			string msg;

			switch (PropSource)
			{
				case PropSource.Constant:
					if (ConstantProp == null)
					{
						msg = string.Format("{0} constant mapping incomplete.", DisplayName);
						throw new VSFApplicationException(msg);
					}
					break;
				case PropSource.Expression:
					if ((RegEx == null) || (Target == null))
					{
						msg = string.Format("{0} regular expression mapping incomplete.", DisplayName);
						throw new VSFApplicationException(msg);
					}
					if (importDefinition.ImportRegEx == null)
					{
						msg = string.Format("{0} points to a RegEx that does not exist.", DisplayName);
						throw new VSFApplicationException(msg);
					}
					// found is set only when a regex named RegEx exists and one of its targets is
					// named Target. The search stops at the first regex with that name, so a later
					// regex with the same name is never examined.
					found = false;
					foreach (ImportRegEx re in importDefinition.ImportRegEx)
					{
						if (re.Name == RegEx)
						{
							// A matching regex with no TargetList leaves found false, which
							// produces the invalid-RegEx error below.
							if (re.TargetList == null)
								break;
							foreach (ImportRegExTarget target in re.TargetList)
							{
								if (target.Name == Target)
								{
									found = true;
									break;
								}
							}
							break;
						}
					}
					if (!found)
					{
						msg = string.Format("{0} points to an invalid RegEx.", DisplayName);
						throw new VSFApplicationException(msg);
					}
					break;
				case PropSource.Entity:
					if (Entity == null || EntityProp == null)
					{
						msg = string.Format("{0} entity mapping incomplete.", DisplayName);
						throw new VSFApplicationException(msg);
					}
					if (importDefinition.ImportEntitiesList == null)
					{
						msg = string.Format("{0} points to a entity {1} that does not exist.", DisplayName, Entity);
						throw new VSFApplicationException(msg);
					}
					found = false;
					// Every ImportEntities group is searched by entity name only; whether
					// EntityProp exists on that entity is not checked here.
					foreach (ImportEntities importEntities in importDefinition.ImportEntitiesList)
					{
						foreach (ImportEntity importEntity in importEntities.EntityList)
						{
							if (importEntity.Name == Entity)
							{
								found = true;
								break;
							}
						}
						if (found)
							break;
					}
					if (!found)
					{
						msg = string.Format("{0} points to an invalid entity {1}.", DisplayName, Entity);
						throw new VSFApplicationException(msg);
					}
					break;
				case PropSource.Import:
					if (importDefinition.ImportColumns == null)
					{
						msg = string.Format("{0} points to a column map {1} that does not exist.", DisplayName, ImportProp);
						throw new VSFApplicationException(msg);
					}
					found = false;
					// Column names are compared with ==, so the match is exact and case-sensitive.
					foreach (ImportColumn importColumn in importDefinition.ImportColumns)
					{
						if (importColumn.Name == ImportProp)
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						msg = string.Format("{0} points to an invalid column {1}.", DisplayName, ImportProp);
						throw new VSFApplicationException(msg);
					}
					break;
				case PropSource.Function:
					if (importDefinition.ImportFunctions == null)
					{
						msg = string.Format("{0} points to a function map {1} that does not exist.", DisplayName, FunctionProp);
						throw new VSFApplicationException(msg);
					}
					found = false;
					// Like the column check, this matches on Name exactly; the function's own
					// Validate handles its arguments.
					foreach (ImportFunction importFunction in importDefinition.ImportFunctions)
					{
						if (importFunction.Name == FunctionProp)
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						msg = string.Format("{0} points to a function map {1} that does not exist.", DisplayName, FunctionProp);
						throw new VSFApplicationException(msg);
					}
					break;
				// Reached when no source attribute was present on the element at all.
				case PropSource.Null:
				default:
					msg = string.Format("{0} must be mapped to a property.", DisplayName);
					throw new VSFApplicationException(msg);
			}
		}
	}

	/// <summary>
	/// A function argument is itself a property mapping, so it can take its value from any of the
	/// five sources and also needs a Type.
	/// </summary>
	[XmlType("Arg")]
	public class ImportFunctionArg : PropertyDef
	{
		private string _type;

		public ImportFunctionArg()
			:base("Arg")
		{
		}

		[XmlAttribute("Type")]
		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		internal override void Validate(ImportDefinition importDefinition)
		{
			// The base check runs first, so a missing or conflicting source is reported before a
			// missing Type.
			base.Validate(importDefinition);
			if (string.IsNullOrEmpty(_type))
			{
				throw new VSFApplicationException(string.Format("Type not defined for argument {0}", DisplayName));
			}
		}
	}

	/// <summary>
	/// Describes a user function by name, type and the assembly, namespace, class and method that
	/// implement it. The Arg elements are validated as property mappings.
	/// </summary>
	[XmlType("Function")]
	public class ImportFunction : ImportBase
	{
		private string _name;
		private string _type;
		private ImportFunctionArg[] _importFunctionArgList;

		private string _assemblyName;
		private string _assemblyFile;
		private string _namespace;
		private string _class;
		private string _functionName;

		/// <summary>
		/// Both caches are filled on first successful access and reused afterwards.
		/// </summary>
		private Assembly _functionAssembly;
		private MethodInfo _method;

		public ImportFunction()
			:base("Function")
		{
			// Starts as an empty array, so Validate's loop has a list to walk when no Arg elements
			// are given.
			_importFunctionArgList = new ImportFunctionArg[0];
		}

		protected override string XmlName
		{
			get
			{
				// Produces text such as Name="Total" from the current Name.
				return string.Format("Name=\"{0}\"", Name);
			}
		}

		[XmlAttribute("Name")]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		[XmlAttribute("Type")]
		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		[XmlAttribute("AssemblyName")]
		public string AssemblyName
		{
			get { return _assemblyName; }
			set { _assemblyName = value; }
		}

		[XmlAttribute("AssemblyFile")]
		public string AssemblyFile
		{
			get { return _assemblyFile; }
			set { _assemblyFile = value; }
		}

		[XmlAttribute("Namespace")]
		public string Namespace
		{
			get { return _namespace; }
			set { _namespace = value; }
		}

		[XmlAttribute("Class")]
		public string Class
		{
			get { return _class; }
			set { _class = value; }
		}

		[XmlAttribute("Function")]
		public string FunctionName
		{
			get { return _functionName; }
			set { _functionName = value; }
		}

		[XmlElement("Arg")]
		public ImportFunctionArg[] ImportFunctionArgList
		{
			get { return _importFunctionArgList; }
			set { _importFunctionArgList = value; }
		}

		internal override void Validate(ImportDefinition importDefinition)
		{
			if (string.IsNullOrEmpty(_name))
			{
				string msg = string.Format("{0} must have a name defined.", DisplayName);
				throw new VSFApplicationException(msg);
			}
			// When the Function attribute is omitted, the method name defaults to Name. This only
			// happens during Validate, so Validate should run before Method is read.
			if (string.IsNullOrEmpty(_functionName))
				_functionName = _name;

			if (string.IsNullOrEmpty(_type))
			{
				string msg = string.Format("{0} must have a type defined.", DisplayName);
				throw new VSFApplicationException(msg);
			}
			
			foreach (ImportFunctionArg arg in ImportFunctionArgList)
			{
				arg.Validate(importDefinition);
			}
		}

		/// <summary>
		/// Tries AssemblyName first and falls back to AssemblyFile only if loading by name failed
		/// or no name was given. Load errors are logged rather than rethrown, and only when both
		/// attempts leave nothing does it throw. Because a failure is not cached, the next access
		/// retries both loads.
		/// </summary>
		internal Assembly FunctionAssembly
		{
			get
			{
				if (_functionAssembly == null)
				{
					if (!string.IsNullOrEmpty(_assemblyName))
					{
						try
						{
							_functionAssembly = Assembly.Load(_assemblyName);
						}
						catch (Exception ex)
						{
                            Logger.LogException(LogCategory.Import, ex, string.Format("Unable to load user function assembly from name {0}.", _assemblyName));
						}
					}
					if (_functionAssembly == null && !string.IsNullOrEmpty(_assemblyFile))
					{
						try
						{
							_functionAssembly = Assembly.LoadFile(_assemblyFile);
						}
						catch (Exception ex)
						{
							Logger.LogException(LogCategory.Import, ex, string.Format("Unable to load user function assembly from file {0}.", _assemblyFile));
						}
					}
					if (_functionAssembly == null)
					{
						throw new VSFApplicationException("Unable to load function assembly.");
					}
				}
				return _functionAssembly;
			}
		}
		
		internal MethodInfo Method
		{
			get
			{
				if (_method == null)
				{
					// The full type name is Namespace and Class joined by a dot, so Namespace
					// "Retail.Functions" with Class "Pricing" looks up "Retail.Functions.Pricing".
					Type classType = FunctionAssembly.GetType(_namespace + "." + _class);
					if (classType == null)
					{
						string msg = string.Format("Unable to find class {0}.{1} for function {2}.", _namespace, _class, Name);
						throw new VSFApplicationException(msg);
					}
					// GetMethod by name alone finds public methods and returns null when none
					// matches. A null result is not cached, so the lookup repeats on each access.
					_method = classType.GetMethod(_functionName);
				}
				return _method;
			}
		}
	}

	/// <summary>
	/// Only Name and Type are required; Value may be absent and is not checked.
	/// </summary>
	[XmlType("Constant")]
	public class ImportConstant : ImportBase
	{
		private string _name;
		private string _value;
		private string _type;

		public ImportConstant()
			:base("Constant")
		{
		}

		protected override string XmlName
		{
			get
			{
				return string.Format("Name=\"{0}\"", Name);
			}
		}

		[XmlAttribute("Name")]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		[XmlAttribute("Value")]
		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		[XmlAttribute("Type")]
		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		internal override void Validate(ImportDefinition importDefinition)
		{
			if (string.IsNullOrEmpty(_name))
			{
				string msg = string.Format("{0} must have a name defined.", DisplayName);
				throw new VSFApplicationException(msg);
			}
			if (string.IsNullOrEmpty(_type))
			{
				string msg = string.Format("{0} must have a type defined.", DisplayName);
				throw new VSFApplicationException(msg);
			}
		}
	}

	/// <summary>
	/// An immutable pair set once by the constructor, linking a name to an already loaded Entity.
	/// </summary>
	public class LoadedEntity
	{
		private string _name;
		private Entity _entity;

		public LoadedEntity(string name, Entity entity)
		{
			_name = name;
			_entity = entity;
		}

		public string Name
		{
			get { return _name; }
		}

		public Entity Entity
		{
			get { return _entity; }
		}
	}
}
