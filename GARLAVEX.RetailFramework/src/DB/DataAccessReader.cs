using System;
using System.Data;
using System.Data.SqlClient;

using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.DB {
	/// <summary>
	/// This class is used to read from a database table.  This class assumes that
	/// the machine configuration has been setup properly for the datasource.
	/// </summary>
	public class DataAccessReader : IDisposable {
		private ImpersonationContext context = null;
		private SqlConnection cn = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public DataAccessReader() {}

		/// <summary>
		/// Open a connection to the database.  This must be done before calling
		/// ExecuteReader or ExecuteNonQuery.
		/// </summary>
		/// <returns>SqlConnection</returns>
		private SqlConnection OpenConnection() {
			if (cn == null || cn.State == ConnectionState.Closed) {
				try {
					string cstring = MachineConfig.Current.DatabaseConfig.ConnectionString;
					cn = new SqlConnection(cstring);
					cn.Open();
				}
				catch (SqlException ex) {
					// See https://support.microsoft.com/en-us/kb/555376
					if (ex.Number == 18456) {
						// Login failed, clear the impersonation context so "login doesn't timeout" message
						// can appear on the client.  Otherwise, the impersonating login remains in the
						// impersonation context.
						GlobalRegistry.AppConnector.ImpersonationContext = null;
						throw new VSFException(VSFLayer.Platform, "Cannot login.  Impersonation context login failure.");
					}
					throw new VSFException(VSFLayer.Platform, ex.Message);
				}
			}
			return cn;
		}
		
		/// <summary>
		///	Execute a sql statement that returns a reader.
		/// </summary>
		/// <param name="query"></param>
		/// <returns>SqlDataReader</returns>
		public SqlDataReader ExecuteReader(string query) {
			SqlCommand cmd = new SqlCommand(query, OpenConnection());
			return ExecuteReader(cmd);
		}
		
		/// <summary>
		///	Execute a sql statement that returns a reader.
		/// </summary>
		/// <param name="cmd"></param>
		/// <returns>SqlDataReader</returns>
		public SqlDataReader ExecuteReader(SqlCommand cmd) {
			cmd.Connection = OpenConnection();
			try {
				return cmd.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception ex) {
				if (MachineConfig.Current.Logging) {
					Logger.LogException(LogCategory.DB, ex, "DataAccessReader.ExecuteReader({0})", cmd.CommandText);
				}
				throw;
			}
		}
		
		/// <summary>
		/// Execute a non query sql statement.
		/// </summary>
		/// <param name="sql"></param>
		public int ExecuteNonQuery(string sql) {
			SqlCommand cmd = new SqlCommand(sql, OpenConnection());
			cmd.CommandType = CommandType.Text;
	
			try {
				return cmd.ExecuteNonQuery();
			}
			catch (Exception ex) {
				if (MachineConfig.Current.Logging) {
					Logger.LogException(LogCategory.DB, ex, "DataAccessReader.ExecuteNonQuery({0})", sql);
				}
				throw;
			}
		}

		/// <summary>
		/// Execute an sql statment, expecting a single value to be returned.
		/// </summary>
		/// <param name="sql"></param>
		/// <returns>object</returns>
		public object ExecuteScalar(string sql)
		{
			SqlCommand cmd = new SqlCommand(sql, OpenConnection());
			cmd.CommandType = CommandType.Text;

			try {
				return cmd.ExecuteScalar();
			}
			catch (Exception ex) {
				if (MachineConfig.Current.Logging) {
					Logger.LogException(LogCategory.DB, ex, "DataAccessReader.ExecuteScalar({0})", sql);
				}
				throw;
			}
		}

		/// <summary>
		/// Fill a dataset.
		/// </summary>
		/// <param name="query">string</param>
		/// <param name="ds">DataSet</param>
		public void Fill(string query, DataSet ds) {
			SqlDataAdapter adapter = new SqlDataAdapter(query, OpenConnection());
			try {
				adapter.Fill(ds);
			}
			catch (Exception ex) {
				if (MachineConfig.Current.Logging) {
					Logger.LogException(LogCategory.DB, ex, "DataAccessReader.Fill({0})", query);
				}
				throw;
			}
		}
		
		/// <summary>
		/// Fill a dataset.
		/// </summary>
		/// <param name="query">string</param>
		/// <param name="ds">DataSet</param>
		/// <param name="pageSize">int</param>
		/// <param name="pageNum">int</param>
		public void Fill(string query, DataSet ds, int pageSize, int pageNum) {
			SqlDataAdapter adapter = new SqlDataAdapter(query, OpenConnection());
			try {
				adapter.Fill(ds, pageNum, pageSize, "Results");
			}
			catch (Exception ex) {
				if (MachineConfig.Current.Logging) {
					Logger.LogException(LogCategory.DB, ex, "DataAccessReader.Fill({0}, pagesize={1}, pagenum={2}", query, pageSize, pageNum);
				}
				throw;
			}
		}
		
		/// <summary>
		/// Fill a datatable.
		/// </summary>
		/// <param name="query">string</param>
		/// <param name="table">DataSet</param>
		public void Fill(string query, DataTable table) {
			SqlDataAdapter adapter = new SqlDataAdapter(query, OpenConnection());
			try {
				adapter.Fill(table);
			}
			catch (Exception ex) {
				if (MachineConfig.Current.Logging) {
					Logger.LogException(LogCategory.DB, ex, "DataAccessReader.Fill({0})", query);
				}
				throw;
			}
		}
		
		/// <summary>
		/// Returns a datatable that describes the column metadata of the
		/// specified table.  This data table will contain a row for
		/// each field in the object and a column for each metadata item
		/// that corresponds to a field.  For example, the table name
		/// containing the field will be in a column named "baseTableName."
		/// </summary>
		/// <param name="tableName">string</param>
		/// <returns>DataTable</returns>
		public DataTable GetSchemaTable(string tableName) {
			string safeName = tableName == null ? null : tableName.Replace("]", "]]");
			string query = string.Format("select * from [{0}]", safeName);
			SqlCommand cmd = new SqlCommand(query, OpenConnection());
			try {
				using(SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo)) {
					return reader.GetSchemaTable();
				}
			}
			catch (Exception ex) {
				if (MachineConfig.Current.Logging) {
					Logger.LogException(LogCategory.DB, ex, "DataAccessReader.GetSchemaTable({0})", tableName);
				}
				throw;
			}
		}

		public void Dispose() {
			try {
				if (context != null) {
					context.Revert();
					context = null;
				}
				if (cn != null) {
					cn.Close();
					cn = null;
				}
			}
			catch {}
		}
	}
}
