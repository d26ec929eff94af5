/*
 * Uploads and downloads single files over FTP through the Windows wininet library. Each public
 * transfer makes up to three attempts, and every attempt opens a fresh internet session, connects
 * with the stored server, port and credentials in passive, no-cache mode, performs one binary
 * transfer, and closes both handles in finally. Failures on an attempt are logged as warnings or
 * exceptions and do not escape until all three attempts fail, at which point
 * VSFApplicationException is thrown. On success the returned byte count is the local file's
 * length, read after the transfer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework
{
	public class FTPClient
	{
		/// <summary>
		/// Used by the three-argument constructor when no port is given.
		/// </summary>
		const ushort defaultFtpPort = 21;
		private string _server;
		private string _user;
		private string _password;
		private ushort _port;

		/// <summary>
		/// Transfer and connection flags passed to FtpPutFile, FtpGetFile and InternetConnect; the
		/// passive and no-cache flags are OR-ed together for every connection.
		/// </summary>
		const int internetFlagFileTypeBinary = 2;
		const int internetFlagUsePassiveMode = 134217728;
		const int internetFlagDontUseCache = 0x04000000;

		/// <summary>
		/// Unicode entry points of wininet; handles returned by InternetOpen and InternetConnect
		/// are released with InternetCloseHandle.
		/// </summary>
		[DllImport("wininet.dll", EntryPoint="InternetOpenW", CharSet = CharSet.Unicode, CallingConvention=CallingConvention.StdCall)]
		public static extern IntPtr InternetOpen(string agent, uint accessType, string proxyName, string proxyBypass, uint flags);
		
		[DllImport("wininet.dll", EntryPoint="InternetCloseHandle", CallingConvention = CallingConvention.StdCall)]
		public static extern bool InternetCloseHandle(IntPtr internetHandle);

		[DllImport("wininet.dll", EntryPoint="InternetConnectW", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern IntPtr InternetConnect(IntPtr internetHandle, string server, UInt16 port, string user, string password, uint service, uint flags, out uint context);

		[DllImport("wininet.dll", EntryPoint="FtpSetCurrentDirectoryW", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern bool FtpSetCurrentDirectory(IntPtr internetHandle, string directory);
		
		[DllImport("wininet.dll", EntryPoint="FtpGetFileW", CharSet = CharSet.Unicode, SetLastError=true, CallingConvention = CallingConvention.StdCall)]
		public static extern bool FtpGetFile(IntPtr internetHandle, string remoteFile, string localFile, bool failIfExists, uint flagsAndAttributes, uint flags, out uint context);
		
		[DllImport("wininet.dll", EntryPoint="FtpOpenFileW", CharSet = CharSet.Unicode, SetLastError=true, CallingConvention = CallingConvention.StdCall)]
		public static extern IntPtr FtpOpenFile(IntPtr internetHandle, string remoteFile, uint access, uint flags, out uint context);
		
		[DllImport("wininet.dll", EntryPoint="FtpGetFileSize", CharSet = CharSet.Unicode, SetLastError=true, CallingConvention = CallingConvention.StdCall)]
		public static extern bool FtpGetFileSize(IntPtr internetHandle, out uint fileSize);
	
		/// <summary>
		/// Reads the code and text of the server's last response after a failed FTP call; here it
		/// feeds only the warning log.
		/// </summary>
		[DllImport("wininet.dll", EntryPoint="InternetGetLastResponseInfoW", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern bool InternetGetLastResponse(out uint error, StringBuilder buffer, out uint length);
		
		[DllImport("wininet.dll", EntryPoint="FtpPutFileW", CharSet = CharSet.Unicode, SetLastError=true, CallingConvention = CallingConvention.StdCall)]
		public static extern bool FtpPutFile(IntPtr internetHandle, string localFile, string remoteFile, uint flags, out uint context);

		public FTPClient(string server, string user, string password) : this(server, defaultFtpPort, user, password)
		{ 
		}

		/// <summary>
		/// Only stores the settings; no connection is made until SendFile or ReceiveFile runs.
		/// </summary>
		public FTPClient(string server, UInt16 port, string user, string password)
		{
			_server = server;
			_user = user;
			_port = port;
			_password = password;
		}

		/// <summary>
		/// Sends the file to central 
		/// </summary>
		/// <param name="localFileName">Source local file name</param>
		/// <param name="centralFileName">Central file name</param>
		/// <returns>Number of bytes sent</returns>
		/// <exception cref="VSFApplicationException">Thrown when unable to send file</exception>
		public long SendFile(string localFileName, string centralFileName)
		{
			// Attempts are counted from 1, and the counter is incremented inside try, so an
			// exception still consumes an attempt and the loop ends after the third.
			int attempt = 0;

			while (attempt < 3)
			{
				// Reset on each attempt so finally closes only the handles opened in this attempt.
				IntPtr inetHandle = IntPtr.Zero;
				IntPtr connHandle = IntPtr.Zero;

				try
				{
					attempt++;
					Logger.LogTrace(LogCategory.Platform, "CentralProtocol.SendFile", string.Format("Sending file {0} to {1} - attempt {2} of 3",
						localFileName, centralFileName, attempt));

					// connHandle holds the session from InternetOpen, and inetHandle holds the FTP
					// connection made from that session.
					connHandle = InternetOpen("BeldaVex", 1, null, null, 0);
					if (connHandle == IntPtr.Zero)
					{
						throw new VSFApplicationException(string.Format("Error opening internet library on attempt {1} of 3", _server, attempt));
					}

					uint context=0;
					// context is only an out parameter here; it is reset before each call, and its
					// value is not read afterward.
					inetHandle= InternetConnect(connHandle, _server, _port, _user, _password, 1, internetFlagUsePassiveMode | internetFlagDontUseCache, out context);
					if (inetHandle == IntPtr.Zero)
					{
						throw new VSFApplicationException(string.Format("Error opening connection to {0} on attempt {1} of 3", _server, attempt));
					}

					context=0;

					bool retVal = FtpPutFile(
						inetHandle,
						localFileName,
						centralFileName,
						internetFlagFileTypeBinary,
						out context);

					// Success reports the local file's length, not a count from the server; a
					// 2048-byte local file returns 2048.
					if (retVal == true)
					{
						FileInfo info = new FileInfo(localFileName);

						Logger.LogTrace (LogCategory.Platform, "FTPClient.SendFile", "Sent file {0} on attempt {1} of 3 - {2} bytes", localFileName, attempt, info.Length);
		
						return info.Length;
					}
					else
					{
						// On failure, the server's last response code and text, when available, go
						// into a warning and the loop retries; nothing is thrown for this case.
						uint errorCode;
						uint errorLen = 256;
						StringBuilder errorMessage = new StringBuilder(256);

						bool errFlag = InternetGetLastResponse(out errorCode, errorMessage, out errorLen);
						if (errFlag == true)
						{
							Logger.LogWarning (LogCategory.Platform, "FTPClient.SendFile", "Error sending file {0} on attempt {1} of 3 - Server response: {2} - [{3}]", localFileName, attempt, errorCode, errorMessage.ToString());
						}
						else
						{
							Logger.LogWarning (LogCategory.Platform, "FTPClient.SendFile", "Error sending file {0} on attempt {1} of 3 - Server response unavailable", localFileName, attempt);
						}
					}
				}
				catch (VSFApplicationException vsfEx)
				{
					// Open and connect failures raised above end up here as warnings, so the next
					// attempt still runs.
					Logger.LogWarning (LogCategory.Platform, "FTPClient.SendFile", vsfEx.Message);
				}
				catch (Exception e)
				{
					// Any other exception is logged with both file names and also does not stop
					// the retry loop.
					Logger.LogException (LogCategory.Platform, e, "FTPClient.SendFile({0} to {1})", localFileName, centralFileName);
				}
				finally
				{
					// The connection is closed before the session it was opened from.
					if (inetHandle != IntPtr.Zero)
					{
						InternetCloseHandle(inetHandle);
					}

					if (connHandle != IntPtr.Zero)
					{
						InternetCloseHandle(connHandle);
					}
				}
			}
			
			// Reached only after three failed attempts.
			throw new VSFApplicationException(string.Format ("FTPClient.SendFile - Unable to send file {0}", localFileName));
		}

		/// <summary>
		/// Receives a file from central
		/// </summary>
		/// <param name="localFileName">Local file name</param>
		/// <param name="centralFileName">Central file name</param>
		/// <returns>The number of bytes transfered</returns>
		public long ReceiveFile(string localFileName, string centralFileName)
		{
			// Same three-attempt scheme as SendFile, with each attempt opening and closing its own
			// session and connection.
			int attempt = 0;

			while (attempt < 3)
			{
				IntPtr inetHandle = IntPtr.Zero;
				IntPtr connHandle = IntPtr.Zero;

				try
				{
					attempt++;

					Logger.LogTrace(LogCategory.Platform, "CentralProtocol.ReceiveFile", string.Format("Receiving file {0} to {1} - attempt {2}",
						localFileName, centralFileName, attempt));

					connHandle = InternetOpen("BeldaVex", 1, null, null, 0);
					if (connHandle == IntPtr.Zero)
					{
						throw new VSFApplicationException(string.Format("Error opening internet library on attempt {1} of 3", _server, attempt));
					}

					uint context=0;
					inetHandle= InternetConnect(connHandle, _server, _port, _user, _password, 1, internetFlagUsePassiveMode | internetFlagDontUseCache, out context);
					if (inetHandle == IntPtr.Zero)
					{
						throw new VSFApplicationException(string.Format("Error opening connection to {0} on attempt {1} of 3", _server, attempt));
					}

					context=0;

					// failIfExists is false, so an existing local file is replaced; the transfer
					// is binary and flagsAndAttributes is 0.
					bool retVal = FtpGetFile(inetHandle, centralFileName, localFileName, 
						false, 0,
						internetFlagFileTypeBinary, out context);

					if (retVal == true)
					{
						// The length is read from the downloaded local file, so the result is its
						// size on disk after the transfer.
						FileInfo info = new FileInfo(localFileName);

						Logger.LogTrace (LogCategory.Platform, "FTPClient.ReceiveFile", "Received file {0} on attempt {1} of 3 - {2} bytes", localFileName, attempt, info.Length);
		
						return info.Length;
					}
					else
					{
						uint errorCode;
						uint errorLen = 256;
						StringBuilder errorMessage = new StringBuilder(256);

						// Failed downloads are logged with the server response when it can be
						// read, and then the loop retries.
						bool errFlag = InternetGetLastResponse(out errorCode, errorMessage, out errorLen);
						if (errFlag == true)
						{
							Logger.LogWarning (LogCategory.Platform, "FTPClient.ReceiveFile", "Error receiving file {0} (attempt {1} of 3) - Server response: {2} - [{3}]", localFileName, attempt, errorCode, errorMessage.ToString());
						}
						else
						{
							Logger.LogWarning (LogCategory.Platform, "FTPClient.ReceiveFile", "Error receiving file {0} (attempt {1} of 3) - Server response unavailable", localFileName, attempt);
						}
					}
				}
				catch (VSFApplicationException vsfEx)
				{
					Logger.LogWarning(LogCategory.Platform, "FTPClient.ReceiveFile", vsfEx.Message);
				}
				catch (Exception e)
				{
					Logger.LogException(LogCategory.Platform, e, "FTPClient.ReceiveFile({0} to {1})", localFileName, centralFileName);
				}
				finally
				{
					// The connection handle is closed first, then the session handle, the reverse
					// of the open order.
					if (inetHandle != IntPtr.Zero)
					{
						InternetCloseHandle(inetHandle);
					}

					if (connHandle != IntPtr.Zero)
					{
						InternetCloseHandle(connHandle);
					}
				}
			}
			
			// Thrown once all three receive attempts have failed, whether by a false return or an
			// exception.
			throw new VSFApplicationException(string.Format ("FTPClient.ReceiveFile - Unable to receive file {0}", localFileName));
		}
	}
}
