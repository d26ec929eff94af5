/*
 * Uploads every file from one local folder, chosen by the /FileStore switch of the site operation,
 * to the central FTP payload path. Execute parses the parameters and maps the token to a directory
 * and file pattern. It then checks each file's size and sends it under its own file name. An
 * unsupported token throws before any transfer starts.
 */
using System;
using System.IO;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.CentralWebService;

namespace GARLAVEX.StoreConnector.Operations
{
	// 2.0.4303.0
	public class ImportFileStoreHandler : OperationHandler
	{
		public ImportFileStoreHandler(CCheckOut checkOut, CSiteOp siteOp, BrokerEngine broker, CentralProtocol protocol, bool isInitializing)
			: base(checkOut, siteOp, broker, protocol, isInitializing)
		{
		}

		public override void Execute()
		{
			CentralParameters centralParam = null;
		    string[] filenameList = null;
            // The limit of 250,000,000 bytes applies to each file, not to the total.
            long maxFileSize = 250000000L;      // 250 MB file size

			// Initialize
			centralParam = new CentralParameters(_siteOp.Params);

			switch(centralParam.FileStoreToken)
			{
				case CentralTokens.FileStore.Custom_Debug:
					// Debug collects both *.log and Log.*.xml from the log folder into one list,
					// with the .log files first.
					string[] tmpFilenameList0 = Directory.GetFiles(MachineConfig.Current.LogPath, "*.log");
					string[] tmpFilenameList1 = Directory.GetFiles(MachineConfig.Current.LogPath, "Log.*.xml");
					// With 3 .log and 2 .xml files the array holds 5 entries, and the .xml names
					// are copied from index 3.
					filenameList = new string[tmpFilenameList0.GetLength(0) + tmpFilenameList1.GetLength(0)];
					tmpFilenameList0.CopyTo(filenameList, 0);
					tmpFilenameList1.CopyTo(filenameList, tmpFilenameList0.GetLength(0));
					break;

				case CentralTokens.FileStore.Custom_Config:
					filenameList = Directory.GetFiles(MachineConfig.Current.MachineConfigPath, "*.*");
					break;

				case CentralTokens.FileStore.Custom_Bin:
					filenameList = Directory.GetFiles(MachineConfig.Current.MachinePath, "*.*");
					break;

				case CentralTokens.FileStore.Client_Config:
					filenameList = Directory.GetFiles(MachineConfig.Current.ClientConfigPath, "*.*");
					break;

				case CentralTokens.FileStore.Common_Config:
					filenameList = Directory.GetFiles(MachineConfig.Current.CommonConfigPath, "*.*");
					break;

				default:
					// Any other token throws, including NullToken when the parameters have no
					// /FileStore switch.
					throw new VSFException(VSFLayer.BusinessApplication, string.Format("ImportFileStore - FileStoreToken not supported.  FileStoreName={0}", centralParam.FileStoreToken.ToString()));
			}

			if(filenameList != null)
			{
                FileInfo tmpFileInfo;
				string filename;

				// An empty folder gives an empty list, so nothing is sent.
				foreach (string srcFile in filenameList)
				{
                    tmpFileInfo = new FileInfo(srcFile);
                    // The check runs inside the loop, so files before an oversized one have
                    // already been sent when it throws.
                    if (tmpFileInfo.Length > maxFileSize )
                    {
                        throw new VSFException(VSFLayer.BusinessApplication, string.Format("ImportFileStoreHandler - File import failed.  File too big to transfer.  Name='{0}' Size={1}", srcFile, tmpFileInfo.Length.ToString()));
                    }
					filename = Path.GetFileName(srcFile);
					// Overwritten on each pass, so after the loop it holds the length of the last
					// file sent.
					_numBytes = tmpFileInfo.Length;
					// The remote name is PayloadPath and the file name joined with a backslash.
					_protocol.FtpClient.SendFile(srcFile, _siteOp.PayloadPath + @"\" + filename);
				}
			}
		}
    }
}
