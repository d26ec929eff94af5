/*
 * Loads and saves database connection settings under one registry key. When the registry flags a
 * secured config file as in use, the settings are copied from that file; otherwise server,
 * database, login and encrypted password values are read directly from the registry.
 * OpenDatabaseKeys fills the properties and, when the file was read, writes them back through
 * SaveDatabaseKeys. ConnectionString turns the properties into a connection string through
 * DBHelper. Passwords pass through EncryptDecrypt on both save and load, and IsLocalServer checks
 * whether the configured server names this machine.
 */
using System;
using System.Web;
using System.Data.SqlClient;

namespace GARLAVEX.RetailFramework
{
	public class DatabaseConfig
	{
        #region Registry attributes

        /// <summary>
        /// Joins the two segment names below, so both load and save use the key path
        /// "Server\Database".
        /// </summary>
        private const string regRegistryPathFormat = @"{0}\{1}";
        private const string regNameGARLAVEXServer = @"Server";
        private const string regNameGARLAVEXDatabase = @"Database";
        private const string regNameServer = @"Data Source";
        private const string regNameDatabase = @"Initial Catalog";
        private const string regNameIntegratedSecurity = @"Integrated Security";
        private const string regNameRmsSecurePath = @"RMSSecuredConfig Path";
        private const string regNameUseRmsSecured = @"Use RMSSecured Config";
        private const string regNameUsername = @"User ID";
        private const string regNamePassword = @"Password";
        
        #endregion Registry attributes
        
		
		private string _server;
		private string _database;
		private string _username;
		private string _password;
		private bool   _integratedSecurity;
		private bool   _useRmsSecured;
		private string _rmsSecurePath;
		
		/// <summary>
		/// Cached result of ConnectionString, which stays null until the first read.
		/// </summary>
		private string connectionString;
		
		
		#region Public accessor methods
		
		public string Server
		{
			get { return _server; }
			set { _server = value; }
		}
		public string Database
		{
			get { return _database; }
			set { _database = value; }
		}
		public string Username
		{
			get { return _username; }
			set { _username = value; }
		}
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}
		public bool IntegratedSecurity
		{
			get { return _integratedSecurity; }
			set { _integratedSecurity = value; }
		}
		public bool UseRmsSecured
		{
			get { return _useRmsSecured; }
			set { _useRmsSecured = value; }
		}
		public string RmsSecurePath
		{
			get { return _rmsSecurePath; }
			set { _rmsSecurePath = value; }
		}

		public string ConnectionString
		{
			get
			{
				// The string is built on the first read and reused until SaveDatabaseKeys stores
				// new settings (DatabaseUI's OK), which makes the next read build it again.
				if( this.connectionString == null )
				{
					// Username and Password are ignored when IntegratedSecurity is true.
					if( this.IntegratedSecurity )
						connectionString = DBHelper.BuildIntegratedConnectionString( this.Server, this.Database );
					else
						connectionString = DBHelper.BuildConnectionString( this.Server, this.Database, this.Username, this.Password );
				}

				return connectionString;
			}
		}

		#endregion

        
        #region Registry methods

        public void OpenDatabaseKeys(string RegistryRoot)
        {
            string keyRegistryGARLAVEXDatabasePath = String.Format(regRegistryPathFormat, regNameGARLAVEXServer, regNameGARLAVEXDatabase);

            this.RmsSecurePath = Registry.GetStringKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameRmsSecurePath, "");
            // The flag is stored as an integer, and any nonzero value turns the secured-file path
            // on.
            this.UseRmsSecured = Convert.ToBoolean(Registry.GetIntegerKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameUseRmsSecured, 0));

            if (this.UseRmsSecured)
            {

                /*
				 * Load the database settings from the RMS-managed RMSSecuredConfig.xml file
				 */
                RMSSecuredConfig securedConfig = new RMSSecuredConfig();

                // If Read fails, the flag is cleared below and the following block loads the
                // registry values instead, so Server and Database are not left unset.
                if (securedConfig.Read(RmsSecurePath))
                {
                    // The instance is appended only when it is non-empty: server SHOP01 with
                    // instance SQLEXPRESS gives SHOP01\SQLEXPRESS, and an empty instance leaves
                    // SHOP01.
                    this.Server = securedConfig.Server + (securedConfig.Instance.Length > 0 ? ( @"\" + securedConfig.Instance ) : "");
                    this.Database = securedConfig.Database;
                    // The file supplies no credentials, so this path always uses Windows
                    // authentication, and Username and Password keep whatever values they already
                    // had.
                    this.IntegratedSecurity = true;

                    /*
					 * Write the registry settings for the current database, just to keep 
					 * the keys in sync. This acts like a lazy update.
					 */
                    this.SaveDatabaseKeys(RegistryRoot);
                }
                else
                {
                    this.UseRmsSecured = false;
                }
            }
            // This is a separate check rather than an else, so it also runs after a failed file
            // read has cleared the flag.
            if (!this.UseRmsSecured)
            {
                /*
				 * Load the database settings from the windows registry
				 */
                this.Server = Registry.GetStringKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameServer, "");
                this.Database = Registry.GetStringKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameDatabase, "");
                // Any nonzero stored value means integrated security, and a missing value defaults
                // to 0, which means a SQL login.
                this.IntegratedSecurity = !( Registry.GetIntegerKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameIntegratedSecurity, 0) == 0 );
                if (!this.IntegratedSecurity)
                {
                    this.Username = Registry.GetStringKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameUsername, "");
                    string strTempPassword = Registry.GetStringKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNamePassword, "");

                    EncryptDecrypt pwdDecrypted = new EncryptDecrypt();
                    // DecryptData returns null for an empty, undecodable or undecryptable value,
                    // so in those cases Password ends up null instead of an exception being
                    // thrown.
                    this.Password = pwdDecrypted.DecryptData(strTempPassword);
                }
            }

            return;
        }


        /// <summary>
        /// Writes every property back under the same key, including Username and the encrypted
        /// Password even when integrated security is on.
        /// </summary>
        public void SaveDatabaseKeys(string RegistryRoot)
        {
            string keyRegistryGARLAVEXDatabasePath = String.Format(regRegistryPathFormat, regNameGARLAVEXServer, regNameGARLAVEXDatabase);
            this.connectionString = null;

            // Null properties are written as empty strings, which matches the empty defaults
            // OpenDatabaseKeys reads with.
            string strTempRmsSecurePath = this.RmsSecurePath == null ? "" : this.RmsSecurePath;
            Registry.SetStringKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameRmsSecurePath, strTempRmsSecurePath);
            // Booleans are stored as 0 or 1, which OpenDatabaseKeys reads back as false or true.
            Registry.SetIntegerKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameUseRmsSecured, Convert.ToInt32(this.UseRmsSecured));

            string strTempServer = this.Server == null ? "" : this.Server;
            Registry.SetStringKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameServer, strTempServer);
            string strTempDatabase = this.Database == null ? "" : this.Database;
            Registry.SetStringKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameDatabase, strTempDatabase);
            Registry.SetIntegerKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameIntegratedSecurity, this.IntegratedSecurity ? 1 : 0);
            string strTempUsername = this.Username == null ? "" : this.Username;
            Registry.SetStringKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNameUsername, strTempUsername);

            EncryptDecrypt pwdEncrypter = new EncryptDecrypt();
            // EncryptData returns null for a null or empty password or on failure; that null is
            // stored as an empty string, which later loads back as a null Password.
            string encryptPassword = pwdEncrypter.EncryptData(this.Password);
            string strTempPassword = encryptPassword == null ? "" : encryptPassword;
            Registry.SetStringKey(RegistryRoot, keyRegistryGARLAVEXDatabasePath, regNamePassword, strTempPassword);

            return;
        }

        #endregion Registry methods


        #region Helper methods

        /// <summary>
        /// Compares only the host part of Server, case-insensitively, first against fixed local
        /// names and then against every address the local host name resolves to.
        /// </summary>
        public bool IsLocalServer()
        {
            string serverName = _server;
            // Drops any instance name, so SHOP01\SQLEXPRESS is tested as SHOP01.
            int loc = serverName.IndexOf(@"\");
            if (loc != -1)
                serverName = serverName.Substring(0, loc);

            if (String.Compare(serverName, "(local)", true) == 0)
                return true;
            else if (String.Compare(serverName, System.Environment.MachineName, true) == 0)
                return true;
            else if (String.Compare(serverName, "127.0.0.1", true) == 0)
                return true;
            else if (String.Compare(serverName, System.Net.Dns.GetHostName(), true) == 0)
                return true;

            // This needs a DNS lookup and is reached only when none of the fixed names match; a
            // server given as one of this machine's addresses counts as local.
            System.Net.IPAddress[] addresslist = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
            foreach (System.Net.IPAddress address in addresslist)
            {
                if (String.Compare(serverName, address.ToString(), true) == 0)
                    return true;
            }

            return false;
        }

        #endregion Helper methods

    }

}
