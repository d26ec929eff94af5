/*
 * Reads and writes the framework's status record in the garlavex_VSFStatus table. The record holds
 * database and application versions, an access key, broker and site identifiers and keys, and a
 * flag asking for broker initialization. Instances come only from GetCurrent, which builds an
 * object and loads the first row. Callers change fields or properties and then call Save, which
 * updates the table and inserts a row when the update touched none. When the table or a column is
 * missing, Load leaves the defaults in place.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.RetailFramework
{
    public class VSFStatus
    {
        const string rc4Key = "RC4_KEY_PLACEHOLDER";

        /// <summary>
        /// The three version strings start at "0", so that is what remains when no row could be
        /// read.
        /// </summary>
        public string CommonDBVersion = "0";
        public string ClientDBVersion = "0";
        public string ExternalAppVersion = "0";
        string brokerRemoteId = "";
        string accessKey = "";
        /// <summary>
        /// Filled from LastUpdated. Save does not write it back, because the database stamps
        /// LastUpdated with GETDATE() on every save.
        /// </summary>
        public DateTime Updated;
        int brokerId;
        string brokerKey;
        bool initBroker;
        int siteId;
        string siteKey;

        /// <summary>
        /// Private, so GetCurrent, which always calls Load, is the only way to get an instance.
        /// </summary>
        private VSFStatus()
        {
        }


        /// <summary>
        /// Flag whether the broker needs to be initialized
        /// </summary>
        public bool InitializeBroker
        {
            get { return initBroker; }
            set { initBroker = value; }
        }

        public static VSFStatus GetCurrent()
        {

            VSFStatus current = new VSFStatus();
            if (current != null)
            {
                current.Load();
            }
            return current;
        }

        public string AccessKey
        {
            // The string getters turn a null field into an empty string. Save reads AccessKey,
            // BrokerKey and SiteKey through these properties, so a null goes out as an empty
            // string.
            get { return accessKey == null ? "" : accessKey; }
            set { accessKey = value; }
        }

        public int BrokerId
        {
            get { return brokerId; }
            set { brokerId = value; }
        }

        public string BrokerRemoteId
        {
            get { return brokerRemoteId == null ? "" : brokerRemoteId; }
            set { brokerRemoteId = value; }
        }

        public string BrokerKey
        {
            get { return brokerKey == null ? "" : brokerKey; }
            set { brokerKey = value; }
        }

        public int SiteId
        {
            get { return siteId; }
            set { siteId = value; }
        }

        public string SiteKey
        {
            get { return siteKey == null ? "" : siteKey; }
            set { siteKey = value; }
        }

        void Load()
        {
            // The reader is read by index, so column order matters: Id at 0 and UpdateInProgress
            // at 5 are selected but not read.
            string selstr = "Select Id, CommonDBVersion, ClientDBVersion, ExternalAppVersion, AccessKey, UpdateInProgress, LastUpdated" +
                ", BrokerId, BrokerRemoteId, BrokerKey, InitializeBroker, SiteId, SiteKey" + 
                " from garlavex_VSFStatus";

            using (DataAccess da = new DataAccess())
            {
                // SQL Server errors 208 (invalid object name) and 207 (invalid column name) are
                // swallowed below, so a missing table or column returns with defaults. Any other
                // SqlException is rethrown.
                try
                {
                    using (SqlDataReader rdrResult = da.ExecuteReader(selstr))
                    {
                        // Only the first row is used, and with no rows every field keeps its
                        // default.
                        if (rdrResult.Read())
                        {
                            CommonDBVersion = rdrResult.GetString(1);
                            ClientDBVersion = rdrResult.GetString(2);
                            ExternalAppVersion = rdrResult.GetString(3);
                            // Column 4 and columns 7 onward are checked for DBNull, and a NULL
                            // leaves the current value in place.
                            if (!rdrResult.IsDBNull(4))
                            {
                                AccessKey = rdrResult.GetString(4);
                            }
                            Updated = rdrResult.GetDateTime(6);

                            if (!rdrResult.IsDBNull(7))
                            {
                                brokerId = rdrResult.GetInt32(7);
                            }
                            if (!rdrResult.IsDBNull(8))
                            {
                                brokerRemoteId = rdrResult.GetString(8);
                            }
                            if (!rdrResult.IsDBNull(9))
                            {
                                brokerKey = rdrResult.GetString(9);
                            
                            }
                            if (!rdrResult.IsDBNull(10))
                            {
                                initBroker = rdrResult.GetBoolean(10);
                            }
                            if (!rdrResult.IsDBNull(11))
                            {
                                siteId = rdrResult.GetInt32(11);
                            }
                            if (!rdrResult.IsDBNull(12))
                            {
                                siteKey = rdrResult.GetString(12);
                            }
                        }
                    }

                }
                catch (SqlException ex)
                {
                    // No Table
                    if (ex.Number == 208 || ex.Number == 207)
                    {
                        // skip the error because this is an old datase with no VSFStatus field
                        return;
                    }
                    // otherwise
                    throw;

                }
            }

        }



        public void Save()
        {

            // Opened with DbTransactionScope.Supress. Complete at the end is reached only if the
            // update, and the insert when needed, ran without throwing.
            using (DataAccess da = new DataAccess(DbTransactionScope.Supress))
            {
                SqlCommand com = new SqlCommand();
                // The update has no WHERE clause, so it rewrites every row in the table, and it
                // always clears UpdateInProgress.
                com.CommandText = "Update garlavex_vsfstatus set CommonDBVersion=@1, ClientDBVersion=@2, ExternalAppVersion=@3" +
                    ", AccessKey=@4, UpdateInProgress=@5, LastUpdated=GetDate(), BrokerId=@6, BrokerRemoteId=@7, BrokerKey=@8, InitializeBroker=@9" +
                    ", SiteId=@10, SiteKey=@11";
    
                // Empty or null version strings are sent as empty strings.
                com.Parameters.Add(DataAccess.CreateParameter("@1", SqlDbType.NVarChar, string.IsNullOrEmpty(CommonDBVersion) ? "" : CommonDBVersion));
                com.Parameters.Add(DataAccess.CreateParameter("@2", SqlDbType.NVarChar, string.IsNullOrEmpty(ClientDBVersion) ? "" : ClientDBVersion));
                com.Parameters.Add(DataAccess.CreateParameter("@3", SqlDbType.NVarChar, string.IsNullOrEmpty(ExternalAppVersion) ? "" : ExternalAppVersion));
                com.Parameters.Add(DataAccess.CreateParameter("@4", SqlDbType.NVarChar, AccessKey));
                com.Parameters.Add(DataAccess.CreateParameter("@5", SqlDbType.Bit, false));
                com.Parameters.Add(DataAccess.CreateParameter("@6", SqlDbType.Int, brokerId));
                com.Parameters.Add(DataAccess.CreateParameter("@7", SqlDbType.NVarChar, brokerRemoteId));
                com.Parameters.Add(DataAccess.CreateParameter("@8", SqlDbType.NVarChar, BrokerKey));
                com.Parameters.Add(DataAccess.CreateParameter("@9", SqlDbType.Bit, initBroker));
                com.Parameters.Add(DataAccess.CreateParameter("@10", SqlDbType.Int, siteId));
                com.Parameters.Add(DataAccess.CreateParameter("@11", SqlDbType.NVarChar, SiteKey));
                int iRows = da.Execute(com);
                // Zero rows affected means the table is empty. The same command and parameters are
                // then reused with insert text, so the parameter list must fit both statements.
                if (iRows == 0)
                {
                    com.CommandText = "Insert into garlavex_vsfstatus(CommonDBVersion, ClientDBVersion, ExternalAppVersion, AccessKey, UpdateInProgress, LastUpdated" +
                     ", BrokerId, BrokerRemoteId, BrokerKey, InitializeBroker, SiteId, SiteKey) values(@1,@2,@3,@4,@5,GETDATE(),@6,@7,@8,@9,@10,@11)";
                    da.Execute(com);
                }
                da.Complete();
            }
        }

    }

}
