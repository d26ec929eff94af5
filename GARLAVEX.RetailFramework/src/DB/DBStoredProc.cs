/*
 * Turns configured stored procedures into SQL Server scripts and runs them. BuildStoredProcs
 * copies definitions from configuration into DBStoredProc objects. Each object can then produce a
 * drop script and a create script, and CreateStoredProcedure runs the drop before the create. The
 * create script declares the parameters and then appends the procedure body, with its
 * $Comment{...} macros rewritten as end-of-line SQL comments.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;

using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.DB
{
	public class DBStoredProc
	{
		#region Properties
        
        public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
        
		public string Procedure
		{
			get { return _procedure; }
			set { _procedure = value; }
		}

		public List<StoredParmDefinition> Parameters
		{
			get { return _dbProcParms; }
			set { _dbProcParms = value; }
		}

		#endregion Properties

		#region Database Methods

		public static void BuildStoredProcs(ref List<DBStoredProc> dbStoredProcs, StoredProcConfiguration storedProcConfiguration)
		{
			BuildStoredProcs(ref dbStoredProcs, storedProcConfiguration, false);
		}

		/// <summary>
		/// Without fMergeProcs the caller's list is discarded first, so an empty or missing
		/// configuration leaves it null rather than empty. With fMergeProcs, entries are appended
		/// to the existing list without checking for names already there. Null definitions and null
		/// parameters are skipped, and a definition with no parameters gets a null Parameters list.
		/// </summary>
		public static void BuildStoredProcs(ref List<DBStoredProc> dbStoredProcs, StoredProcConfiguration storedProcConfiguration, bool fMergeProcs)
		{
			if (!fMergeProcs)
			{
				dbStoredProcs = null;
			}

			if (storedProcConfiguration != null && storedProcConfiguration.StoredProcs != null && storedProcConfiguration.StoredProcs.Length > 0)
			{
				if (dbStoredProcs == null)
				{
					dbStoredProcs = new List<DBStoredProc>();
				}

				foreach (StoredProcDefinition storedProcDefinition in storedProcConfiguration.StoredProcs)
				{
					DBStoredProc dbStoredProc = null;
					if (storedProcDefinition != null)
					{
						dbStoredProc = new DBStoredProc(storedProcDefinition.Name);
						dbStoredProc.Procedure = storedProcDefinition.Procedure;

						dbStoredProc.Parameters = null;
						if (storedProcDefinition.Parameters != null)
						{
							dbStoredProc.Parameters = new List<StoredParmDefinition>();
							foreach (StoredParmDefinition storedParmDefinition in storedProcDefinition.Parameters)
							{
								if (storedParmDefinition != null)
								{
									dbStoredProc.Parameters.Add(storedParmDefinition);
								}
							}
						}

						dbStoredProcs.Add(dbStoredProc);
					}
				}
			}

		}

		public DBStoredProc(string name)
		{
			_name = name;
		}

		/// <summary>
		/// Doubles each closing bracket so that the name stays inside [ ]; for example, a]b becomes
		/// a]]b.
		/// </summary>
		private static string QuoteIdentifier(string name)
		{
			return name == null ? null : name.Replace("]", "]]");
		}

		/// <summary>
		/// Rewrites the first $Name{text} macro and then calls itself on the text that follows.
		/// Only Comment is handled: "SELECT 1 $Comment{x} FROM t" becomes "SELECT 1  -- x", a line
		/// break, then " FROM t". A missing { or } gives null. An unknown macro is logged, and null
		/// is returned.
		/// </summary>
		private string RemoveMacros(string procedure)
		{
			StringBuilder updatedProcedure = new StringBuilder();
			if (procedure == null)
			{
				return null;
			}
			int j = procedure.IndexOf("$");
			if (j >= 0)
			{
				int si = procedure.IndexOf("{", j);
				if (si < 0)
				{
					Logger.LogError(LogCategory.DB, "DBStoredProc.RemoveMacros", "Failed to find Left Paren after Macro Name in Stored Procedure {0}!", Name);
					return null;
				}
				int nl = si - j - 1;
				string macroName = nl <= 0 ? null : procedure.Substring(j + 1, nl);

				int ri = procedure.IndexOf("}", si);
				if (ri < 0)
				{
					Logger.LogError(LogCategory.DB, "DBStoredProc.RemoveMacros", "Failed to find Right Paren after Macro Name {0} in Stored Procedure {1}!", macroName, Name);
					return null;
				}
				int nm = ri - si - 1;
				string text = nm <= 0 ? null : procedure.Substring(si + 1, nm);

				if (macroName == "Comment")
				{
					// Comment should be for End-of-Line Comments
					string leftovermacrotext = procedure.Substring(0, j);
					updatedProcedure.Append(leftovermacrotext);
					string tempcomment = string.Format(" -- {0}", text);
					updatedProcedure.AppendLine(tempcomment);

					int nleft = procedure.Length - ri - 1;
					string procleft = nleft <= 0 ? null : procedure.Substring(ri + 1, nleft);
					// A tail that is absent comes back null, and nothing more is appended; a tail
					// whose own macro is malformed makes the whole result null.
					string removemacros = RemoveMacros(procleft);
					if (procleft != null && removemacros == null)
					{
						return null;
					}
					if (removemacros != null)
					{
						updatedProcedure.Append(removemacros);
					}
				}
				else
				{
					Logger.LogError(LogCategory.DB, "DBStoredProc.RemoveMacros", "Unhandled Stored Procedure Macro {0} for {1}!", macroName, Name);
					return null;
				}
			}
			else
			{
				updatedProcedure.Append(procedure);
			}

			return updatedProcedure.ToString();
		}

		/// <summary>
		/// The name is bracket-escaped for [dbo].[...]. For the N'...' literal passed to object_id,
		/// its single quotes are also doubled. The drop runs only if a procedure with that name
		/// exists.
		/// </summary>
		public string DeletedStoredProcQuery()
		{
			string identifier = QuoteIdentifier(Name);
			string literal = identifier == null ? null : identifier.Replace("'", "''");
			StringBuilder queryText = new StringBuilder();
			queryText.AppendFormat("IF EXISTS (SELECT * from dbo.sysobjects where id = object_id(N'[dbo].[{0}]') and xtype='P') ", literal);
			queryText.AppendFormat("  BEGIN");
			queryText.AppendFormat("     DROP PROCEDURE [dbo].[{0}]", identifier);
			queryText.AppendFormat("  END");
			return queryText.ToString();
		}

		public string CreateStoredProcQuery()
		{
			if (Name == null || Name.Length < 1)
			{
				Logger.LogError(LogCategory.DB, "DBStoredProc.CreateStoredProcQuery", "No stored procedure name specified.");
				return null;
			}

			StringBuilder queryText = new StringBuilder();

			// Open Create Procedure statement
			queryText.AppendFormat("CREATE PROCEDURE [dbo].[{0}] ", QuoteIdentifier(Name));

			// Build Parameters
			if (Parameters != null && Parameters.Count > 0)
			{
				int nParms = 0;
				foreach (StoredParmDefinition parm in Parameters)
				{
					DBFieldType type = DBFieldType.GetFieldType(parm.FieldType);
					if (type.SqlType == SqlDbType.NVarChar || type.SqlType == SqlDbType.VarChar || type.SqlType == SqlDbType.NChar)
					{
						queryText.AppendFormat("{0}@{1} {2}({3})", nParms == 0 ? "(" : ",", parm.Name, type.DbType, parm.Length);
					}
					else
					{
						queryText.AppendFormat("{0}@{1} {2}", nParms == 0 ? "(" : ",", parm.Name, type.DbType);
					}
					if(parm.ParmDirection == StoredParmDirection.Out)
					{
						queryText.Append(" output");
					}
					nParms++;
				}
				if (nParms > 0)
				{
					queryText.Append(")");
				}
			}

			// Append As after Parameters (or constant if no parameters
			queryText.Append(" AS ");

			// Append Procedure
			string procedureText = RemoveMacros(this.Procedure);
			if (procedureText == null)
			{
				Logger.LogError(LogCategory.DB, "DBStoredProc.CreateStoredProcQuery", "No Procedure when creating Stored Procedure {0}!", Name);
				return null;
			}
			queryText.Append(procedureText);

			// Every run of four tabs in the whole script, body included, collapses to one tab.
			queryText = queryText.Replace("\t\t\t\t", "\t");
			return queryText.ToString();

		}

		/// <summary>
		/// The drop and the create run on one DataAccess opened with DbTransactionScope.Supress.
		/// Complete is called only after both Execute calls return.
		/// </summary>
		public void CreateStoredProcedure()
		{
			//Create Procedure Drop - SprocDrop
			string deletedStoredProcCommand = this.DeletedStoredProcQuery();

			// Create Procedure Sql - SprocText
			string createSproc = this.CreateStoredProcQuery();
			if (createSproc == null)
			{
				throw new VSFException(VSFLayer.Platform, String.Format("No create script for Stored Procedure {0}!", Name));
			}

			// Transaction with scope not needed
			using (DataAccess dataAccess = new DataAccess(DbTransactionScope.Supress))
			{
                dataAccess.Execute(deletedStoredProcCommand);
			
                dataAccess.Execute(createSproc);

                dataAccess.Complete();
			}
		}

		#endregion Database Methods

		#region Class Members

		private string _name;
		private string _procedure;
		private List<StoredParmDefinition> _dbProcParms;

		#endregion
	}
}
