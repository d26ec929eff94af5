/*
 * Defines the abstract base for application connectors. A subclass supplies the file names of five
 * libraries, an entity mapper factory, a mapper component and a configuration dialog. The base
 * copies those library files into the machine's connector folder, builds each library object from
 * its file name the first time it is asked for, and then keeps it. It also holds a name, an
 * impersonation context and an interactive-logon flag, and answers option queries with false
 * unless a subclass overrides them.
 */
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;
using System;
using System.IO;
using System.Windows.Forms;

namespace GARLAVEX.RetailFramework
{
	public abstract class ApplicationConnector
	{
		#region Fields
		private TableLibrary tableLibrary;
		private MapLibrary mapLibrary;
		private ProcLibrary procLibrary;
		private TriggerLibrary triggerLibrary;
		private AssemblyLibrary assemblyLibrary;
		private Boolean interactiveLogon = false;

		private string connectorName = null;
		private ImpersonationContext impersonationContext = null;
		#endregion

		public String Name 
		{
			get 
			{
				return this.connectorName;
			}
			set 
			{
				this.connectorName = value;
			}
		}

        public abstract DBEntityMapper EntityMapperFactory(Type entityType);

        public abstract MapperComponent MapperComponent();

		public abstract string GetTableLibaryFilename();

		public abstract string GetEntityMapFilename();

		public abstract string GetProcLibraryFilename();

		public abstract string GetTriggerLibraryFilename();

		public abstract string GetAssemblyLibraryFilename();

		public abstract DialogResult ShowConfigUI();

		/// <summary>
		/// Copies the connector's five libraries from the Library folder beside its assembly into
		/// MachineConfig.ConnectorPath, where the library classes read them.
		/// </summary>
		public void InstallLibraries()
		{
			// CodeBase, not Location: a shadow-copied assembly's Location has no Library folder beside it.
			string assembly = new Uri(GetType().Assembly.CodeBase).LocalPath;
			string source = Path.Combine(Path.GetDirectoryName(assembly), "Library");
			string target = MachineConfig.Current.ConnectorPath;
			// CreateDirectory does nothing when the folder already exists, so running the install
			// again does not fail at this step.
			Directory.CreateDirectory(target);
			// Files are copied in this fixed order. If one source file is missing, File.Copy
			// throws, the files already copied stay in place and the rest are not copied.
			foreach (string file in new string[] { GetTableLibaryFilename(), GetEntityMapFilename(), GetProcLibraryFilename(), GetTriggerLibraryFilename(), GetAssemblyLibraryFilename() })
			{
				Logger.LogNotice(LogCategory.Install, "Installing {0} to {1}", file, target);
				// The overwrite flag is true, so a reinstall replaces copies left by an earlier
				// install instead of throwing.
				File.Copy(Path.Combine(source, file), Path.Combine(target, file), true);
			}
		}
        
		public TableLibrary TableLibrary
		{
			get
			{
				// The library is built once, on first access. Later reads return the same object
				// even if GetTableLibaryFilename would now return a different name.
				if ( this.tableLibrary == null )
				{
					this.tableLibrary = new TableLibrary( this.GetTableLibaryFilename() );
				}

				return this.tableLibrary;
			}
		}

		public MapLibrary MapLibrary
		{
			get
			{
				// Built and cached once per connector, as TableLibrary is.
				if ( this.mapLibrary == null )
				{
					this.mapLibrary = new MapLibrary( this.GetEntityMapFilename() );
				}

				return this.mapLibrary;
			}
		}

		public ProcLibrary ProcLibrary
		{
			get
			{
				// Built and cached once per connector, as TableLibrary is.
				if ( this.procLibrary == null )
				{
					this.procLibrary = new ProcLibrary( this.GetProcLibraryFilename() );
				}
				return this.procLibrary;
			}
		}

		public TriggerLibrary TriggerLibrary
		{
			get
			{
				// Built and cached once per connector, as TableLibrary is.
				if ( this.triggerLibrary == null )
				{
					this.triggerLibrary =
						new TriggerLibrary( this.GetTriggerLibraryFilename() );
				}
				return this.triggerLibrary;
			}
		}

		public AssemblyLibrary AssemblyLibrary
		{
			get
			{
				// Built and cached once per connector, as TableLibrary is.
				if ( this.assemblyLibrary == null )
				{
					this.assemblyLibrary =
						new AssemblyLibrary( this.GetAssemblyLibraryFilename() );
				}
				return this.assemblyLibrary;
			}
		}

		/// <summary>
		/// The base version only stores what it is given and returns null until a value is set.
		/// Subclasses may override it.
		/// </summary>
		public virtual ImpersonationContext ImpersonationContext 
		{
			get { return this.impersonationContext; }
			set { this.impersonationContext = value; }
		}

		public Boolean InteractiveLogon
		{
			get { return this.interactiveLogon; }
			set { this.interactiveLogon = value; }
		} 

        /// <summary>
        /// Use to determine if the application connector supports an option
        /// </summary>
        /// <param name="optionGuid">Guid of the option in question</param>
        /// <returns>True if the application connector supports the option.  By default, returns False.</returns>
        public virtual bool IsOptionSupported(Guid optionGuid)
        {
            // A subclass that supports an option, such as the one identified by
            // AppConnectorGuids.OrderImportOptionGuid, overrides this method to return true for
            // that guid.
            return false;
        }
	}
}
