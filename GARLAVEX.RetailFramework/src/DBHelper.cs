/*
 * Builds SQL Server connection strings, either with a login and password or with Windows
 * integrated security, and backs up the configured store database. CreateBackupFileName makes a
 * timestamped path in the backup folder for BackupDatabase to use. BackupDatabase runs BACKUP
 * DATABASE to that file, appends a line to Backup.log under the log path, then writes a notice to
 * the suite log.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework
{
	/// <summary>
	/// Connection strings for the store database and its backups.
	/// </summary>
	public static class DBHelper
	{
		public const string BackupFileExtension = ".bck";
		public const string BackupLogName = "Backup.log";

		public static string BuildConnectionString(string server, string database, string username, string password)
		{
			// SqlConnectionStringBuilder quotes each value, so a password holding ';' or '='
			// cannot add other keywords to the string.
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = server;
			builder.InitialCatalog = database;
			builder.UserID = username;
			builder.Password = password;
			return builder.ConnectionString;
		}

		public static string BuildIntegratedConnectionString(string server, string database)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = server;
			builder.InitialCatalog = database;
			builder.IntegratedSecurity = true;
			return builder.ConnectionString;
		}

		/// <summary>
		/// A file in MachineConfig.BackupDatabasesPath named after the database and the time.
		/// </summary>
		public static string CreateBackupFileName()
		{
			string folder = MachineConfig.Current.BackupDatabasesPath;
			// CreateDirectory does nothing when the folder already exists. The yyyyMMddHHmmss
			// stamp has one-second resolution, so two calls within the same second return the same
			// name.
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, String.Format("{0}_{1:yyyyMMddHHmmss}{2}",
				MachineConfig.Current.DatabaseConfig.Database, DateTime.Now, BackupFileExtension));
		}

		/// <summary>
		/// Backs the store database up to the file and notes it in Backup.log under the log path.
		/// </summary>
		public static void BackupDatabase(string backupFileName)
		{
			string database = MachineConfig.Current.DatabaseConfig.Database;
			using (DataAccess da = new DataAccess())
			{
				// Zero removes the command timeout, so a long backup is not cut off.
				da.CommandTimeout = 0;
				// A database name cannot be passed as a parameter, so it is bracketed with any ']'
				// doubled, while the file path goes in as @file. WITH INIT overwrites any backup
				// sets already in that file.
				da.Execute("BACKUP DATABASE [" + database.Replace("]", "]]") + "] TO DISK = @file WITH INIT",
					DataAccess.CreateParameter("@file", SqlDbType.NVarChar, backupFileName));
			}
			Directory.CreateDirectory(MachineConfig.Current.LogPath);
			File.AppendAllText(Path.Combine(MachineConfig.Current.LogPath, BackupLogName),
				String.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}{2}", DateTime.Now, backupFileName, Environment.NewLine));
			Logger.LogNotice(LogCategory.Backup, "DBHelper.BackupDatabase", "Database {0} backed up to {1}", database, backupFileName);
		}
	}
}
