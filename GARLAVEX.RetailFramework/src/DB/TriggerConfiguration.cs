using System;
using System.Xml.Serialization;

using GARLAVEX.RetailFramework.Serialization;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.DB {

	/// <summary>
	/// This is a class that can be serialized to/from XML
	/// </summary>
	[XmlTypeAttribute("TriggerConfig")]
	[XmlRootAttribute("TriggerConfig", Namespace="http://www.retailvendor.example/2005/1/Triggers")]
	public class TriggerConfiguration {
		/// <summary>
		/// The xml namespace
		/// </summary>
		public const string XmlNamespace = "http://www.retailvendor.example/2005/1/Triggers";

		/// <summary>
		/// ArrayHolder with list of Triggers
		/// </summary>
		[XmlArray("Triggers")]
		[XmlArrayItem("Trigger")]
		public TriggerDefinition[] Triggers;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public TriggerConfiguration() {}
		
		/// <summary>
		/// Reads Trigger configuration file
		/// </summary>
		/// <param name="path">Relative URL path</param>
		/// <returns></returns>
		public static TriggerConfiguration ReadTriggerConfiguration(string path)
		{
			if(path == null) 
			{ 
				throw new ArgumentNullException("path"); 
			}
			if(path.Trim().Length == 0) 
			{ 
				throw new ArgumentException("path"); 
			}

			object config = null;
			try {
				Serialize.ReadFile(path, out config, typeof(TriggerConfiguration));
				TriggerConfiguration webServicesConfig = config as TriggerConfiguration;
				return webServicesConfig;
			}
			catch (Exception ex) {
				Logger.LogError(LogCategory.DB, "TriggerConfiguration.ReadTriggerConfiguration", "Error reading Trigger config file.  Exception={0}", ex.Message);
				throw;
			}
		}
	}
	
	/// <summary>
	/// This is a class that can be serialized to/from XML
	/// </summary>
	[XmlTypeAttribute("Trigger")]
	public class TriggerDefinition {

		/// <summary>
		/// The local variable for Name
		/// </summary>
		private string _name;

		/// <summary>
		/// The local variable for Table
		/// </summary>
		private string _table;

		/// <summary>
		/// The local variable for Action
		/// </summary>
		private TriggerAction _action;
		
		/// <summary>
		/// The local variable for Statement
		/// </summary>
		private string _statement;

		/// <summary>
		/// The local variable for External
		/// </summary>
		private ExternalTriggerDefinition _external;
		
		/// <summary>
		/// The name of this configuration
		/// </summary>
		[XmlAttribute("Name")]
		public string Name {
			get {
				return _name;
			}
			set {
				_name = value;
			}
		}
		
		/// <summary>
		/// Field specifying a table
		/// </summary>
		[XmlElement("Table")]
		public string Table {
			get {
				return _table;
			}
			set {
				_table = value;
			}
		}

		/// <summary>
		/// Field specifying a sql statement
		/// </summary>
		[XmlElement("Statement")]
		public string Statement {
			get {
				return _statement;
			}
			set {
				_statement = value;
			}
		}
		
		/// <summary>
		/// Field specifying a trigger action
		/// </summary>
		[XmlElement("Action")]
		public TriggerAction Action {
			get {
				return _action;
			}
			set {
				_action = value;
			}
		}


		/// <summary>
		/// Field specifying a External trigger definition
		/// </summary>
		[XmlElement("External")]
		public ExternalTriggerDefinition External {
			get {
				return _external;
			}
			set {
				_external = value;
			}
		}

		/// <summary>
		/// Default empty constructor
		/// </summary>
		public TriggerDefinition() {}
	}

	/// <summary>
	/// This is a class that can be serialized to/from XML
	/// </summary>
	[XmlTypeAttribute("External")]
	public class ExternalTriggerDefinition {

		/// <summary>
		/// The local variable for Assembly
		/// </summary>
		private string _assembly;

		/// <summary>
		/// The local variable for Class
		/// </summary>
		private string _class;

		/// <summary>
		/// The local variable for EntryPoint
		/// </summary>
		private string _entryPoint;
		
		/// <summary>
		/// Specifies the assembly holding the external trigger
		/// </summary>		
		[XmlElement("Assembly")]
		public string Assembly {
			get {
				return _assembly;
			}
			set {
				_assembly = value;
			}
		}
		
		/// <summary>
		/// Specifies the class holding the external trigger
		/// </summary>		
		[XmlElement("Class")]
		public string Class {
			get {
				return _class;
			}
			set {
				_class = value;
			}
		}

		/// <summary>
		/// Specifies the method to call for this Trigger operation
		/// </summary>
		[XmlElement("EntryPoint")]
		public string EntryPoint {
			get {
				return _entryPoint;
			}
			set {
				_entryPoint = value;
			}
		}

		/// <summary>
		/// Construtor
		/// </summary>
		public ExternalTriggerDefinition() {}
	}	
}
