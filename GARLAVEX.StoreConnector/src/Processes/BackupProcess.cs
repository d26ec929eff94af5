/*
 * Runs a database backup once a day during a configured hour, after pruning older backup files.
 * IsProcessReady decides using the BackupHour setting and the last write time of Backup.log in the
 * log folder. Execute then deletes the oldest *.bck files beyond BackupCount and asks DBHelper to
 * back up to a newly created file name. Errors in either step are logged rather than thrown.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data.SqlClient;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;





namespace GARLAVEX.StoreConnector.Processes
{
	public class BackupProcess  : BusinessProcess 
	{
        private const string BackupFileSearchPattern = "*.bck";


        private bool IsBackupEnabled() 
        {
            // A BackupHour of 0 or below, or above 24, turns backups off; any value from 1 through
            // 24 enables them.
            int hour = MachineConfig.Current.BackupHour;
            return (hour > 0 && hour <= 24);
        }


        private DateTime GetLastBackupLogDate()
        {
            string filePath = Path.Combine(
                MachineConfig.Current.LogPath,
                "Backup.log");

            // The log's LastWriteTime stands for the time of the last backup; with no log,
            // Timeline.NullDate is returned instead.
            FileInfo fileInfo = new FileInfo(filePath);
            
            if (fileInfo.Exists)
                return fileInfo.LastWriteTime;
            else
                return Timeline.NullDate;
        }


        /// <summary>
        /// Comparison for List.Sort that orders files by oldest write time first, so index 0 holds
        /// the oldest file.
        /// </summary>
        private static int FileInfoDateSorter(FileInfo a, FileInfo b)
        {
            return a.LastWriteTime.CompareTo(b.LastWriteTime);
        }




        /// <summary>
        /// if we're keeping > Count of files delete the 'round robin' copy date file
        /// </summary>
        private void RemoveOlderBackups()
        {
            try
            {
                string BackupFilePath = MachineConfig.Current.
                    BackupDatabasesPath;
                int BackupHistoryCount = MachineConfig.Current.BackupCount;

                if (Directory.Exists(BackupFilePath))
                {
                    string[] backupFilePaths = Directory.GetFiles(BackupFilePath, BackupFileSearchPattern);

                    // Example: with BackupCount 5 and seven .bck files, the two oldest are deleted
                    // and five remain. Because this runs before the new backup, up to
                    // BackupCount+1 files exist afterwards. With BackupCount 0, every matching
                    // file is deleted.
                    if ( backupFilePaths.Length > BackupHistoryCount )
                    {
                        List<FileInfo> fileInfos = new List<FileInfo>();

                        foreach (string filePath in backupFilePaths)
                        {
                            fileInfos.Add(new FileInfo(filePath));
                        }

                        fileInfos.Sort( FileInfoDateSorter );

                        while ( fileInfos.Count > BackupHistoryCount )
                        {
                            fileInfos[0].Delete();
                            fileInfos.RemoveAt(0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed so that a failed cleanup does not stop the backup in
                // Execute.
                Logger.LogException(LogCategory.None, ex, "BackupProcess.RemoveOlderBackups");
            }
        }


		/// <summary>
		/// Run this process could be used of there is an 'end of day' type of cleanup to do
		/// </summary>
		public override bool IsProcessReady()
		{
            if (!IsBackupEnabled())
                return false;

            // The % 24 maps a setting of 24 to hour 0, so 24 means the midnight hour.
            int backupHour = MachineConfig.Current.BackupHour % 24;
            DateTime now = DateTime.Now;
            DateTime lastBackupLogDate = GetLastBackupLogDate();
            
            // Every poll during the matching hour passes the hour test. The 12-hour gap on
            // Backup.log's write time keeps the backup from repeating within that hour once the
            // log has been written.
            if (now.Hour == backupHour)
                return now.Subtract(lastBackupLogDate).TotalHours > 12;
            else
                return false;
        }


		public override void Execute()
		{
            try
            {
                RemoveOlderBackups();
                DBHelper.BackupDatabase(DBHelper.CreateBackupFileName());
            }
            catch (Exception ex)
            {
                Logger.LogException(LogCategory.None, ex, "BackupProcess.Execute");
            }
        }
	}
}
