using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using System.Collections.Generic;
using System.Threading;
using ErrorHandler = GARLAVEX.RetailFramework.Logging.Logger;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.DB
{
    /// <summary>
    /// The DataAccess class is used to encapsulate database connectivity and CRUD operations
    /// </summary>
    public class DataAccess : IDisposable
    {
        /// <summary>
        /// Internal class used for tracking transaction context and supporting nested transactions
        /// </summary>
        class TransactionContext
        {
            private SqlConnection connection;
            private SqlTransaction transaction;
            private int count;

            /// <summary>
            /// Primary constructor, will create a transaction if requested and setup context count to one
            /// </summary>
            /// <param name="cn">Connection to associate transaction context to</param>
            /// <param name="createTransaction">Flag used to create a transaction</param>
            public TransactionContext(SqlConnection cn, bool createTransaction)
            {
                this.connection = cn;
                if (createTransaction)
                {
                    this.transaction = cn.BeginTransaction();
                }
                this.count = 1;
            }

            /// <summary>
            /// Read Only, gets the transaction context connection
            /// </summary>
            public SqlConnection Connection
            {
                get { return this.connection; }
            }

            /// <summary>
            /// Read Only, gets the transaction context transaction
            /// </summary>
            public SqlTransaction Transaction
            {
                get { return this.transaction; }
            }

            /// <summary>
            /// Read write, gets/sets the transaction context count
            /// </summary>
            public int Count
            {
                get { return this.count; }
                set { this.count = value; }
            }
        }

        private const string ContextStackSlotName = "DBCTXSTACK";
        private DbTransactionScope scope;
        private bool isComplete = false;
        private int commandTimeout;
        private TransactionContext currentContext = null;

        /// <summary>
        /// Default constuctor, as create DataAccess object using Ambient Transaction scope
        /// </summary>
        public DataAccess()
            : this(DbTransactionScope.Ambient)
        {
        }

        /// <summary>
        /// Primary constructor, creates a DBAccess object with connection and transaction pertinant to scope
        /// </summary>
        /// <param name="scope">Will determine if a transaction is created and if a new transaction is part of an existing transaction context</param>
        public DataAccess(DbTransactionScope scope)
        {
            if (ContextStack.Count > 0)
            {
                currentContext = ContextStack.Peek();
            }

            this.scope = scope;
            switch (scope)
            {
                case DbTransactionScope.Supress:  // Use the current connection if it has no transaction else create a new connection without transaction context
                    if (currentContext != null)
                    {
                        if (currentContext.Transaction != null)
                        {
                            currentContext = new TransactionContext(CreateConnection(), false);
                            ContextStack.Push(currentContext);
                        }
                        else
                        {
                            currentContext.Count++;
                        }
                    }
                    else
                    {
                        currentContext = new TransactionContext(CreateConnection(), false);
                        ContextStack.Push(currentContext);
                    }
                    break;
                case DbTransactionScope.Ambient:  // Use the current transaction if one exists else create a new connection without transaction context
                    if (currentContext != null)
                    {
                        currentContext.Count++;
                    }
                    else
                    {
                        currentContext = new TransactionContext(CreateConnection(), false);
                        ContextStack.Push(currentContext);
                    }
                    break;
                case DbTransactionScope.Required:  // Use the current transaction if one exists else create a new transaction
                    if (currentContext == null)
                    {
                        currentContext = new TransactionContext(CreateConnection(), true);
                        ContextStack.Push(currentContext);
                    }
                    else if (currentContext.Transaction == null)
                    {
                        currentContext = new TransactionContext(CreateConnection(), true);
                        ContextStack.Push(currentContext);
                    }
                    else
                    {
                        currentContext.Count++;
                    }
                    break;
                case DbTransactionScope.RequiresNew:  // Always create new connection and transction
                    currentContext = new TransactionContext(CreateConnection(), true);
                    ContextStack.Push(currentContext);
                    break;
                default:
                    break;
            }
        }

        private Stack<TransactionContext> ContextStack
        {
            get
            {
                if (Thread.GetData(Thread.GetNamedDataSlot(DataAccess.ContextStackSlotName)) == null)
                {
                    Stack<TransactionContext> contextStack = new Stack<TransactionContext>();
                    Thread.SetData(Thread.GetNamedDataSlot(DataAccess.ContextStackSlotName), contextStack);
                }

                return (Stack<TransactionContext>)Thread.GetData(Thread.GetNamedDataSlot(DataAccess.ContextStackSlotName));
            }
        }

        /// <summary>
        /// Read write, gets/sets database cmd objects timeout value
        /// </summary>
        public int CommandTimeout
        {
            get { return commandTimeout; }
            set { commandTimeout = value; }
        }

        private SqlConnection CreateConnection()
        {
            try
            {
                string c = MachineConfig.Current.DatabaseConfig.ConnectionString;
                SqlConnection cn = new SqlConnection(c);
                cn.Open();
                return cn;
            }
            catch (SqlException sEx)
            {
                if (sEx.Number == 18456)
                {
                    GlobalRegistry.AppConnector.ImpersonationContext = null;
                    throw new VSFException(VSFLayer.Platform, "Cannot login.  Impersonation context login failure.");
                }
                throw;
            }
        }

        private void CloseConnection(SqlConnection cn)
        {
            cn.Close();
        }

        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Gets the table schema
        /// </summary>
        /// <param name="tableName">The name of the table</param>
        /// <returns>A DataTable containing table schema</returns>
        public DataTable GetSchemaTable(string tableName)
        {
            string sql = string.Format("select * from [{0}]", EscapeIdentifier(tableName));
            SqlCommand cmd = CreateCommand(sql, CommandType.Text);
            try
            {
                using (SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
                {
                    return rdr.GetSchemaTable();
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
#else
                if (MachineConfig.Current.Logging)
                { 
                    ErrorHandler.LogException(LogCategory.DB, ex, "DataAccess.GetSchemaTable({0})", sql);
                }
#endif
                throw;
            }
        }

        /// <summary>
        /// Executes a command that does not return a result set
        /// </summary>
        /// <param name="cmdText">The command text of the command</param>
        public int Execute(string cmdText)
        {
            return Execute(cmdText, CommandType.Text, null);
        }

        /// <summary>
        /// Executes a command that does not return a result set
        /// </summary>
        /// <param name="cmdText">The command text of the command</param>
        /// <param name="parameterList">The parameters of the command.  When setting parameter values, use null to set a null db value or use DBNull.Value to set a non-null value</param>
        public int Execute(string cmdText, params DbParameter[] parameterList)
        {
            return Execute(cmdText, CommandType.Text, parameterList);
        }

        /// <summary>
        /// Executes a command that does not return a result set
        /// </summary>
        /// <param name="cmdText">The command text of the command</param>
        /// <param name="cmdType">The type of the command.</param>
        /// <param name="parameterList">The parameters of the command.  When setting parameter values, use null to set a null db value or use DBNull.Value to set a non-null value</param>
        public int Execute(string cmdText, CommandType cmdType, params DbParameter[] parameterList)
        {
            if (string.IsNullOrEmpty(cmdText))
            {
                throw new ArgumentNullException("cmdText");
            }

            SqlCommand cmd = CreateCommand(cmdText, cmdType, parameterList);
            return Execute(cmd);
        }

        /// <summary>
        /// Executes a command that does not return a result set.  
        /// </summary>
        /// <remarks>
        /// The SqlCommand must have the Connection and Transaction properties set using the corresponding methods of the DataAccess object eg CreateConnection and CreateCommand
        /// </remarks>
        /// <param name="cmd">The SqlCommand to execute</param>
        /// <returns>The number of rows affected</returns>
        /// <see cref="DataAccess.CreateCommand(string, CommandType, DbParameter[])"/>
        public int Execute(SqlCommand cmd)
        {
            cmd.Connection = this.currentContext.Connection;
            cmd.Transaction = this.currentContext.Transaction;
            if (this.commandTimeout > 0)
            {
                cmd.CommandTimeout = this.commandTimeout;
            }
            try
            {
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
#if DEBUG
                MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
#else
                if (MachineConfig.Current.Logging)
                {
                    ErrorHandler.LogException(LogCategory.DB, ex, "DataAccess.Execute. SqlStatement={0}", cmd.CommandText);
                }
#endif
                throw;
            }
        }

        /// <summary>
        /// Executes a query and returns a forward, read-only data stream
        /// </summary>
        /// <param name="cmdText">The command text of the query.</param>
        /// <returns>SqlReader used to read results of the query</returns>
        public SqlDataReader ExecuteReader(string cmdText)
        {
            if (string.IsNullOrEmpty(cmdText))
            {
                throw new ArgumentNullException("cmdText");
            }
            return ExecuteReader(cmdText, null);
        }

        /// <summary>
        /// Executes a query and returns a forward, read-only data stream
        /// </summary>
        /// <param name="cmdText">The command text of the query.</param>
        /// <param name="parameterList">The parameters of the command.  When setting parameter values, use null to set a null db value or use DBNull.Value to set a non-null value</param>
        /// <returns>SqlReader used to read results of the query</returns>
        public SqlDataReader ExecuteReader(string cmdText, params DbParameter[] parameterList)
        {
            if (string.IsNullOrEmpty(cmdText))
            {
                throw new ArgumentNullException("cmdText");
            }
            SqlCommand cmd = CreateCommand(cmdText, CommandType.Text, parameterList);
            return this.ExecuteReader(cmd);
        }

        /// <summary>
        /// Executes a query and returns a forward, read-only data stream. 
        /// </summary>
        /// <remarks>
        /// The SqlCommand must have the Connection and Transaction properties set using the corresponding methods of the DataAccess object eg CreateConnection and CreateCommand
        /// </remarks>
        /// <param name="cmd">The SqlCommand used to return the query results.</param>
        /// <returns>SqlReader used to read results of the query</returns>
        /// <see cref="DataAccess.CreateCommand(string, CommandType, DbParameter[])"/>
        public SqlDataReader ExecuteReader(SqlCommand cmd)
        {
            if (cmd == null)
            {
                throw new ArgumentNullException("cmd");
            }

            TransactionContext context = ContextStack.Peek();
            cmd.Connection = context.Connection;
            cmd.Transaction = context.Transaction;
            try
            {
                return cmd.ExecuteReader();
            }
            catch (Exception ex)
            {
#if DEBUG
                MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
#else
                if (MachineConfig.Current.Logging)
                {
                    ErrorHandler.LogException(LogCategory.DB, ex, "DataAccess.ExecuteReader({0})", cmd.CommandText);
                }
#endif
                throw;
            }
        }

        /// <summary>
        /// Executes a query and returns a DataSet containing columns and row of the specified range
        /// </summary>
        /// <param name="cmdText">The command text of the query.</param>
        /// <param name="startRecord">The record to start the fill operation.</param>
        /// <param name="maxRecords">The maximum number of records to retrieve.</param>
        /// <returns>DataSet containing tabular results of the query</returns>
        public DataSet ExecuteDataSet(string cmdText, int startRecord, int maxRecords)
        {
            if (string.IsNullOrEmpty(cmdText))
            {
                throw new ArgumentNullException("cmdText");
            }

            SqlCommand cmd = CreateCommand(cmdText, CommandType.Text, null);
            SqlDataAdapter ad = new SqlDataAdapter();
            ad.SelectCommand = cmd;
            DataSet ds = new DataSet();

            try
            {
                ad.Fill(ds, startRecord, maxRecords, "Table1");
                return ds;
            }
            catch (Exception ex)
            {
#if DEBUG
                MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
#else
                if (MachineConfig.Current.Logging)
                {
                    ErrorHandler.LogException(LogCategory.DB, ex, "DataAccess.ExecuteDataSet({0}, start={1}, max={2})", cmdText, startRecord, maxRecords);
                }
#endif
                throw;
            }
        }

        /// <summary>
        /// Executes a query and returns a DataSet containing columns and rows
        /// </summary>
        /// <param name="cmdText">The command text of the query</param>
        /// <returns>DataSet containing tabular results of query</returns>
        public DataSet ExecuteDataSet(string cmdText)
        {
            return ExecuteDataSet(cmdText, CommandType.Text, null);
        }

        /// <summary>
        /// Executes a query and returns a DataSet containing columns and rows
        /// </summary>
        /// <param name="cmdText">The command text of the query.</param>
        /// <param name="parameterList">The parameters of the command.  When setting parameter values, use null to set a null db value or use DBNull.Value to set a non-null value</param>
        /// <returns>DataSet containing tabular results of query</returns>
        public DataSet ExecuteDataSet(string cmdText, params DbParameter[] parameterList)
        {
            return ExecuteDataSet(cmdText, CommandType.Text, parameterList);
        }

        /// <summary>
        /// Executes a query and returns a DataSet containing columns and rows
        /// </summary>
        /// <param name="cmdText">The command text of the query.</param>
        /// <param name="commandType">The type of the command.</param>
        /// <param name="parameterList">The parameters of the command.  When setting parameter values, use null to set a null db value or use DBNull.Value to set a non-null value</param>
        /// <returns>DataSet containing tabular results of query</returns>
        public DataSet ExecuteDataSet(string cmdText, CommandType commandType, params DbParameter[] parameterList)
        {
            if (string.IsNullOrEmpty(cmdText))
            {
                throw new ArgumentNullException("cmdText");

            }
            SqlCommand cmd = CreateCommand(cmdText, commandType, parameterList);
            SqlDataAdapter ad = new SqlDataAdapter(cmd);

            try
            {
                DataSet ds = new DataSet();
                ad.Fill(ds);
                return ds;
            }
            catch (Exception ex)
            {
#if DEBUG
                MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
#else
                if (MachineConfig.Current.Logging)
                {
                    ErrorHandler.LogException(LogCategory.DB, ex, "DataAccess.ExecuteDataSet({0})", cmd.CommandText);
                }
#endif
                throw;
            }
        }

        /// <summary>
        /// Executes a query and returns the first column of the first row of the result set
        /// </summary>
        /// <param name="cmdText">The command text of the query.</param> 
        /// <returns>the result of the query</returns>
        public Object ExecuteScalar(string cmdText)
        {
            return ExecuteScalar(cmdText, null);
        }

        /// <summary>
        /// Executes a query and returns the first column of the first row of the result set
        /// </summary>
        /// <param name="cmdText">The command text of the query.</param>
        /// <param name="paramList">The parameters of the command.  When setting parameter values, use null to set a null db value or use DBNull.Value to set a non-null value</param>
        /// <returns>>the result of the query</returns>
        public Object ExecuteScalar(string cmdText, params DbParameter[] paramList)
        {
            SqlCommand cmd = CreateCommand(cmdText, CommandType.Text, paramList);
            try
            {
                return cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
#if DEBUG
                MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
#else
                if(MachineConfig.Current.Logging)
                {
                    ErrorHandler.LogException(LogCategory.DB, ex, "DataAccess.ExecuteScalar({0})", cmdText);
                }
#endif
                throw;
            }
        }

        public static int GetTableRowCount(string tableName, string whereClause)
        {
            string sq = string.Format("SELECT COUNT(*) FROM [{0}] ", EscapeIdentifier(tableName));
            if (!string.IsNullOrEmpty(whereClause))
            {
                sq += whereClause;
            }
            try
            {
                using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
                {
                    int rowCount = (int)da.ExecuteScalar(sq);
                    da.Complete();
                    return rowCount;
                }
            }
            catch(Exception ex)
            {
#if DEBUG
                MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
#else
                if(MachineConfig.Current.Logging)
                {
                    ErrorHandler.LogException(LogCategory.DB, ex, "DataAccess.GetTableRowCount");
                }
#endif
                throw;
            }
        }

        /// <summary>
        /// Creates an SqlCommand used to execute a command against a database
        /// </summary>
        /// <param name="cmdText">The command text of the command (this can be a text statement or stored procedure name)</param>
        /// <param name="commandType">The type of command</param>
        /// <param name="prams">Parameters of the command</param>
        /// <returns>SqlCommand</returns>
        private SqlCommand CreateCommand(string cmdText, CommandType commandType, params DbParameter[] prams)
        {
            SqlCommand cmd = new SqlCommand(cmdText, currentContext.Connection);
            cmd.CommandType = commandType;
            cmd.Transaction = currentContext.Transaction;
            if (this.commandTimeout > 0)
            {
                cmd.CommandTimeout = this.commandTimeout;
            }
            if (prams != null)
            {
                foreach (DbParameter dp in prams)
                {
                    SqlParameter pam = (SqlParameter)dp;
                    cmd.Parameters.Add(pam);
                }
            }
            return cmd;
        }

        /// <summary>
        /// Marks the work as complete so that the transaction context is committed rather than rolled back on Dispose
        /// </summary>
        public void Complete()
        {
            isComplete = true;
        }

        /// <summary>
        /// Rollback a transaction
        /// </summary>
        private void Rollback()
        {
            currentContext.Transaction.Rollback();
        }

        /// <summary>
        /// Commit a Transaction
        /// </summary>
        private void Commit()
        {
            currentContext.Transaction.Commit();
        }

        /// <summary>
        /// Perform Database cleanup
        /// </summary>
        public void Dispose()
        {
            currentContext.Count--;

            if (currentContext.Count == 0)
            {
                ContextStack.Pop();
                try
                {
                    if (currentContext.Transaction != null)
                    {
                        if (this.isComplete)
                        {
                            Commit();
                        }
                        else
                        {
                            Rollback();
                        }
                    }
                }
                finally
                {
                    CloseConnection(currentContext.Connection);
                }
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Creates an SqlParameter 
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="dbType">The database type of the parameter</param>
        /// <param name="value">The value of the parameter</param>
        /// <returns>SqlParameter object</returns>
        public static DbParameter CreateParameter(string name, SqlDbType dbType, Object value)
        {
            SqlParameter pm = new SqlParameter(name, dbType);
            if (value == null)
                pm.Value = DBNull.Value;
            else
                pm.Value = value;
            return pm;
        }

        /// <summary>
        /// Creates an SqlParameter 
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="dbType">The database type of the parameter</param>
        /// <param name="value">The value of the parameter</param>
        /// <param name="size">The size of the parameter</param>
        /// <returns>SqlParameter object</returns>
        public static DbParameter CreateParameter(string name, SqlDbType dbType, Object value, int size)
        {
            SqlParameter pm = new SqlParameter(name, dbType, size);
            if (value == null)
                pm.Value = DBNull.Value;
            else
                pm.Value = value;
            return pm;
        }

        /// <summary>
        /// Creates an output parameter
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="dbType">The database type of the parameter</param>
        /// <returns>SqlParameter object</returns>
        public static DbParameter CreateOutParameter(string name, SqlDbType dbType)
        {
            SqlParameter pm = new SqlParameter(name, dbType);
            pm.Direction = ParameterDirection.Output;
            return pm;
        }

        /// <summary>
        /// Executes a query and fills a supplied DataSet with DataTables containing columns and rows
        /// </summary>
        /// <param name="query">The command text of the query.</param>
        public void Fill(string query, DataSet ds, int pageSize, int pageNum)
        {
            using (SqlCommand Cmd = CreateCommand(query, CommandType.Text, null))
            {
                using (SqlDataAdapter ad = new SqlDataAdapter(Cmd))
                {
                    try
                    {
                        ad.Fill(ds, pageNum, pageSize, "Results");
                    }
                    catch (Exception ex)
                    {
#if DEBUG
                        MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
#else
                        if (MachineConfig.Current.Logging)
                        {
                            ErrorHandler.LogException(LogCategory.DB, ex, "DataAccessReader.Fill");
                        }
#endif
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Executes a query and fills a supplied DataSet with DataTables containing columns and rows
        /// </summary>
        /// <param name="query">The command text of the query.</param>
        public void Fill(string query, DataSet ds)
        {
            Fill(query, ds, 0, 0);
        }

        /// <summary>
        /// Executes a query and fills a supplied DataTable with columns and rows
        /// </summary>
        /// <param name="query">The command text of the query.</param>
        /// <param name="table">A {@link DataTable} containing tabular results of the query</param>
        public void Fill(string query, DataTable table)
        {
            using (SqlCommand Cmd = CreateCommand(query, CommandType.Text, null))
            {
                using (SqlDataAdapter ad = new SqlDataAdapter(Cmd))
                {
                    try
                    {
                        ad.Fill(table);
                    }
                    catch (Exception ex)
                    {
#if DEBUG
                        MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
#else
                        if (MachineConfig.Current.Logging)
                        {
                            ErrorHandler.LogException(LogCategory.DB, ex, "DataAccessReader.ExecuteNonQuery");
                        }
#endif
                        throw;
                    }
                }
            }
        }
    }
}
