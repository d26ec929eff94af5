namespace GARLAVEX.RetailFramework.DB
{
	using System;
    using System.IO;
	using System.Collections.Generic;
	using GARLAVEX.RetailFramework.Logging;

	/// <summary>
	/// Summary description for ProcLibrary.
	/// </summary>
	public class ProcLibrary
	{
		#region Private internals
		private static List<DBStoredProc> _dbStoredProcs;
        private static string _definitionFile;
		#endregion private

		#region Public Properties
		public List<DBStoredProc> StoredProcs
		{
			get
			{
				if(_dbStoredProcs == null)
				{
					_dbStoredProcs = new List<DBStoredProc>();
				}

				return _dbStoredProcs;
			}
		}

        public DBStoredProc FindProcedure(string name)
        {
            DBStoredProc foundProc = null;

            foreach (DBStoredProc stProc in StoredProcs)
            {
                if (String.Compare(stProc.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    foundProc = stProc;   
                    break;
                }
            }

            return foundProc;
        }
		#endregion Pubic Properties

		#region Public Methods
		public ProcLibrary(string definitionFile)
		{
            _definitionFile = definitionFile;

            // initialize the library
            InitProcLibrary(false);
		}

		public static void InitProcLibrary(bool fResetConfigurations)
		{
			if(fResetConfigurations && _dbStoredProcs != null)
			{
				_dbStoredProcs.Clear();
			}

			if(_dbStoredProcs == null || _dbStoredProcs.Count == 0)
			{
                // Get the root connector path (should only be for read/list) and read in map config file
                // Append the default file to the EXE filename
                string pathBase = Path.Combine(MachineConfig.Current.ConnectorPath, _definitionFile);
                StoredProcConfiguration config = StoredProcConfiguration.ReadStoredProcConfiguration(pathBase);
				DBStoredProc.BuildStoredProcs(ref _dbStoredProcs, config);

                // Central might have customizations, so read those too
                // Append the default file to the EXE filename
                string pathClient = Path.Combine(MachineConfig.Current.ClientConfigPath, _definitionFile);
                if (System.IO.File.Exists(pathClient))
                {
                    config = StoredProcConfiguration.ReadStoredProcConfiguration(pathClient);
                    DBStoredProc.BuildStoredProcs(ref _dbStoredProcs, config, true);
                }
		
			}
		}

		public bool CreateStoredProcedures()
		{
			bool success = true;
			
			foreach(DBStoredProc DBStoredProc in StoredProcs)
			{
				// Workaround for removing pre and post upgrade stored procedures for 
				// Exim for now.
				if(0 != String.Compare(DBStoredProc.Name, "garlavex_preUpgrade", StringComparison.OrdinalIgnoreCase) 
					&& 0 != String.Compare(DBStoredProc.Name, "garlavex_postUpgrade", StringComparison.OrdinalIgnoreCase))
				{
					try
					{
						DBStoredProc.CreateStoredProcedure();
					}
					catch(Exception e)
					{
						success = false;
						Logger.LogError(LogCategory.DB, "StoredProcBuilder.CreateStoredProcedure", "Failed Stored Procedure Update for {0}!.  Exception={1}", DBStoredProc.Name, e.Message);
					}
				}
			}
			
			return success;
		}
		#endregion Public Methods
	}
}
