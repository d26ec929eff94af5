/*
 * Stands in for SQL Server Management Objects (Microsoft.SqlServer.Management.Common): the
 * connection settings and the server connection that DB/DBTrigger.cs and DB/DBAssembly.cs build.
 * Every statement runs on its own System.Data.SqlClient connection to the named database.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Common
{
    public class SqlConnectionInfo
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ApplicationName { get; set; }
        public string WorkstationId { get; set; }
    }

    public class ServerConnection
    {
        private readonly SqlConnectionInfo _info;

        public ServerConnection(SqlConnectionInfo connectionInfo)
        {
            _info = connectionInfo;
        }

        /// <summary>Runs one batch in the given database (the connection's own when null), with at
        /// most one parameter, and returns the rows of its first result set.</summary>
        internal List<object[]> Run(string database, string sql, string paramName = null, object paramValue = null)
        {
            SqlConnectionStringBuilder b = new SqlConnectionStringBuilder();
            b.DataSource = _info.ServerName ?? "";
            b.InitialCatalog = database ?? _info.DatabaseName ?? "";
            if (string.IsNullOrEmpty(_info.UserName))
                b.IntegratedSecurity = true;
            else
            {
                b.UserID = _info.UserName;
                b.Password = _info.Password ?? "";
            }
            if (_info.ApplicationName != null) b.ApplicationName = _info.ApplicationName;
            if (_info.WorkstationId != null) b.WorkstationID = _info.WorkstationId;

            List<object[]> rows = new List<object[]>();
            using (SqlConnection conn = new SqlConnection(b.ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                if (paramName != null)
                    cmd.Parameters.AddWithValue(paramName, paramValue);
                conn.Open();
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        object[] row = new object[r.FieldCount];
                        r.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }
    }
}
