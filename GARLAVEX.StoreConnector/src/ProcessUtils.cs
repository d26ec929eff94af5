using System;
using System.IO;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector
{
	/// <summary>
	/// Clean-up of the local files an operation or process worked on: a file whose work succeeded
	/// is deleted, a failed one is moved to MachineConfig's Failed folder to be looked at.
	/// </summary>
	public static class ProcessUtils
	{
		public static void DeleteProcessedFile(string fileName, bool success)
		{
			try
			{
				if (String.IsNullOrEmpty(fileName) || !File.Exists(fileName))
				{
					return;
				}
				if (success)
				{
					File.Delete(fileName);
					return;
				}
				string failedPath = MachineConfig.Current.FailedPath;
				Directory.CreateDirectory(failedPath);
				string target = Path.Combine(failedPath, Path.GetFileName(fileName));
				if (File.Exists(target))
				{
					File.Delete(target);
				}
				File.Move(fileName, target);
			}
			catch (Exception ex)
			{
				Logger.LogException(LogCategory.IO, ex, "ProcessUtils.DeleteProcessedFile", "File {0}", fileName);
			}
		}

		/// <summary>
		/// A local file that was read for upload: deleted once all of it reached central.
		/// </summary>
		public static void DeleteImportedFile(string fileName, bool allUploaded)
		{
			DeleteProcessedFile(fileName, allUploaded);
		}
	}

	/// <summary>
	/// A process an optional add-on program (the kiosk) hands the engine to run.
	/// </summary>
	public interface IBrokerProcess
	{
		void Execute();
	}
}
