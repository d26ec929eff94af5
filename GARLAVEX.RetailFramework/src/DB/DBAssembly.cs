/*
 * Turns configured assembly definitions into DBAssembly objects and installs each one as a SQL
 * Server CLR assembly through SMO. BuildAssemblies fills or extends a caller's list from the
 * configuration. CreateAssembly connects with the machine's database settings and drops any
 * existing assembly of the same name, after first dropping the stored procedures and triggers that
 * depend on it. Unless DeleteOnly is set, it then creates the assembly again from File in the
 * installation's bin folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace GARLAVEX.RetailFramework.DB
{
	public class DBAssembly
	{
		string _name;
		string _file;
		bool _deleteOnly;

		#region Properties
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		
		public string File
		{
			get { return _file; }
			set { _file = value; }
		}

		public bool DeleteOnly
		{
			get { return _deleteOnly; }
			set { _deleteOnly = value; }
		}
		#endregion

		#region Static Methods
		public static void BuildAssemblies(ref List<DBAssembly> dbAssemblies, AssemblyConfiguration assemblyConfiguration)
		{
			BuildAssemblies(ref dbAssemblies, assemblyConfiguration, false);
		}

		/// <summary>
		/// When fMergeAssemblies is false, the caller's list is discarded first, so a null or empty
		/// configuration leaves dbAssemblies null rather than empty. When merging, entries are
		/// appended with no check for duplicate names.
		/// </summary>
		public static void BuildAssemblies(ref List<DBAssembly> dbAssemblies, AssemblyConfiguration assemblyConfiguration, bool fMergeAssemblies)
		{
			if (!fMergeAssemblies)
			{
				dbAssemblies = null;
			}

			if (null != assemblyConfiguration && null != assemblyConfiguration.Assemblies && assemblyConfiguration.Assemblies.Length > 0)
			{
				if (null == dbAssemblies)
				{
					dbAssemblies = new List<DBAssembly>();
				}
				DBAssembly dbAssembly;
				foreach (AssemblyDefinition assemblyDefinition in assemblyConfiguration.Assemblies)
				{
					dbAssembly = null;
					// Null definitions are skipped, so the list only ever holds real entries.
					if (null != assemblyDefinition)
					{
						dbAssembly = new DBAssembly(assemblyDefinition.Name);
						dbAssembly.File = assemblyDefinition.File;
						dbAssembly.DeleteOnly = assemblyDefinition.DeleteOnly;
						dbAssemblies.Add(dbAssembly);
					}
				}
			}
		}
		#endregion

		public void CreateAssembly()
		{
			SqlConnectionInfo connectionInfo = new SqlConnectionInfo();
			connectionInfo.ApplicationName = "BeldaVex RMS Connector Admin";
			connectionInfo.DatabaseName = MachineConfig.Current.DatabaseConfig.Database;
			connectionInfo.ServerName = MachineConfig.Current.DatabaseConfig.Server;
			connectionInfo.UserName = MachineConfig.Current.DatabaseConfig.Username;
			connectionInfo.Password = MachineConfig.Current.DatabaseConfig.Password;
			connectionInfo.WorkstationId = System.Environment.MachineName;
			ServerConnection serverConnection = new ServerConnection(connectionInfo);
			Server server = new Server(serverConnection);

			// Does the assembly already exist? If it does then we are replacing it, so drop it first
			if (server.Databases[MachineConfig.Current.DatabaseConfig.Database].Assemblies.Contains(Name))
			{
				// We need to drop all dependent objects first
				Scripter scriptWriter = new Scripter(server);
				DependencyTree dependencyTree = scriptWriter.DiscoverDependencies(new SqlSmoObject[] { server.Databases[MachineConfig.Current.DatabaseConfig.Database].Assemblies[Name] }, DependencyType.Children);
				DependencyTreeNode root = dependencyTree.FirstChild;

				// The root node is the assembly itself, and only its direct children are walked.
				// Dependents that are not stored procedures or triggers are left in place.
				DependencyTreeNode child = root.FirstChild;
				DependencyTreeNode next;
				SqlSmoObject depObj;
				while (null != child)
				{
					// The sibling is read before the current object is dropped, so the walk goes
					// on from the tree it started with.
					next = child.NextSibling;
					depObj = server.GetSmoObject(child.Urn);
					if (depObj is StoredProcedure)
					{
						StoredProcedure storedProcedure = (StoredProcedure)depObj;
						storedProcedure.Drop();
					}
					else if (depObj is Trigger)
					{
						Trigger trigger = (Trigger)depObj;
						trigger.Drop();
					}
					child = next;
				}
				// Now drop the assembly itself
				server.Databases[MachineConfig.Current.DatabaseConfig.Database].Assemblies[Name].Drop();
			}

			// A delete-only entry stops after the drop, and if no assembly of that name existed,
			// the call does nothing.
			if (_deleteOnly)
				return;

			SqlAssembly assembly = new SqlAssembly();
			assembly.Name = Name;
			assembly.Parent = server.Databases[MachineConfig.Current.DatabaseConfig.Database];
			// For example, a folder path of Root and a File of Lib.dll load Root\bin\Lib.dll.
			string path = Path.Combine(Path.Combine(MachineConfig.Current.GARLAVEXFolderPath, @"bin"), File);
			assembly.Create(path);
		}

		public DBAssembly(string name)
		{
			_name = name;
		}



	}

}
