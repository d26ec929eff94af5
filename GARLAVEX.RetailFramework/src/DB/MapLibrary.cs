namespace GARLAVEX.RetailFramework.DB
{
    using System.IO;
	using System.Collections;
	using GARLAVEX.RetailFramework.BusinessTypes;
	using GARLAVEX.RetailFramework.Entities;
	using GARLAVEX.RetailFramework.Logging;

	/// <summary>
	/// Summary description for MapLibrary.
	/// </summary>
	public class MapLibrary
	{
		#region Private Internals
		private static ArrayList _dbMaps;
        private static string _definitionFile;
		#endregion

		#region Public Properties
		public ArrayList Maps
		{
			get { return _dbMaps; }
		}
		#endregion Public Properties

		#region Public Methods
		public MapLibrary( string definitionFile ) : this( definitionFile, false )
		{
            // Assign static member
            _definitionFile = definitionFile;
		}

		public MapLibrary(string definitionFile, bool fResetConfigurations)
		{
            // Assign static member
            _definitionFile = definitionFile;
            
            // Initialize Map Library
            InitMapLibrary(fResetConfigurations);
		}

		/// <summary>
		/// Initializes the MapLibrary by reading the TableConfiguration definitions.
		/// </summary>
		/// <param name="fResetConfigurations">Whether or not to force a reload.</param>
		public static void InitMapLibrary(bool fResetConfigurations)
		{
			if(fResetConfigurations)
			{
				ReadMapConfigurations();
			}
			else
			{
				OpenMapConfigurations();
			}
		}

		/// <summary>
		/// Read the definition files and get the Entity maps
		/// </summary>
		public static void ReadMapConfigurations()
		{
	        // Clear any existing maps
            _dbMaps = null;

            // Get the root connector path (should only be for read/list) and read in map config file
            // Append the default file to the EXE filename
            string pathBase = System.IO.Path.Combine(MachineConfig.Current.ConnectorPath, _definitionFile);
            MapConfiguration mapConfiguration = MapConfiguration.ReadMapConfiguration(pathBase);            
            // Build the map from XML to data structures
            MapBuilder.BuildMaps(ref _dbMaps, mapConfiguration);

            // Central might have customizations, so read those too
            // Append the default file to the EXE filename
            string pathClient = System.IO.Path.Combine(MachineConfig.Current.ClientConfigPath, _definitionFile);
            if (File.Exists(pathClient))
            {
                mapConfiguration = MapConfiguration.ReadMapConfiguration(pathClient);
                MapBuilder.BuildMaps(ref _dbMaps, mapConfiguration, true);
            }
		}

		/// <summary>
		/// Method checks to see if the Map configuration has been read, if 
		/// it hasn't the ReadMapConfigurations method is called.
		/// </summary>
        protected static void OpenMapConfigurations()
		{
			if(_dbMaps == null)
			{
				ReadMapConfigurations();
			}
		}
		#endregion
	}
}
