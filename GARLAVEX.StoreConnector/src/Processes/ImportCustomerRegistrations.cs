/*
 * Moves files whose names start with CRP from the machine's in queue to its out queue, and adds
 * one customer registration upload operation per moved file to the caller's list. Later, Execute
 * takes one site operation, finds the matching broker operation by remote key, and sends the out
 * queue file named by that broker operation over FTP to the operation's payload path. The result
 * is confirmed to central with the elapsed time and the file size, and the file is then passed to
 * a cleanup helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector.Processes
{
	/// <summary>
	/// Uploads customer registration files. Files matching CRP*.* are moved
	/// from the in queue to the out queue and posted to central as
	/// registration uploads.
	/// </summary>
    public class ImportCustomerRegistrations : CentralProcess
    {
        public ImportCustomerRegistrations(CentralProtocol central, bool encryptFiles)
            : base(central, encryptFiles)
        {
        }

		public override void BuildOperationRequests(List<CSiteOp> siteOps)
		{
			// Only the top level of the in queue is searched, and the pattern matches names such
			// as CRP001.dat.
			string[] filenames = Directory.GetFiles(MachineConfig.Current.InQueue, "CRP*.*");
			bool raiseEventNotification = false;

			foreach (string source in filenames)
			{
				// Declared outside the try so the catch can log the name; it stays null if the
				// failure comes before it is set.
				string file = null;
				try
				{
					file = Path.GetFileName(source);
					string destination = Path.Combine(MachineConfig.Current.OutQueue, file);
					// The file is moved before its operation is queued, so a failed move adds no
					// operation and leaves the file in the in queue.
					File.Move(source, destination);

					siteOps.Add(Central.NewUploadProcessOp(CentralTokens.Processes.Registration,
						CentralTokens.Entities.Customer, file));
				}
				catch (Exception e)
				{
					// A failed file does not stop the loop, and the flag makes one notification
					// cover every failure in this pass.
					raiseEventNotification = true;
					LogCategory c = LogCategory.ImportRegistration;
					string f = "ImportCustomerRegistrations.BuildOperationRequests";
					string msg = "Error processing customer registration {0}.  Exception={1}";
					Logger.LogError(c, f, msg, file, e.Message);
				}
			}

			if(raiseEventNotification)
			{
				Central.Engine.RaiseEventNotification(BrokerEventType.Error,
					"Error processing customer registrations.  See ServiceBroker.log for details");
			}
		}

        public override void Execute(CSiteOp siteOp)
        {
            // Taken before the checks so the reported duration covers the whole call.
            DateTime startTime = DateTime.Now;
            if (siteOp == null)
                return;


            BrokerOperation brokerOp = Central.FindBrokerOperation(siteOp.RemoteKey);
            if (brokerOp == null)
            {
                Logger.LogWarning(LogCategory.RetrieveUpdates, "ImportCustomerRegistrations.Execute",
                    "Central operation {0} has unexpected remote key {1}!", siteOp.Operation, siteOp.RemoteKey);
                return;
            }
            if (brokerOp.QueuedFile == null || brokerOp.QueuedFile.Value == null || brokerOp.QueuedFile.Value.Length < 1)
            {
                Logger.LogError(LogCategory.RetrieveUpdates, "ImportCustomerRegistrations.Execute",
                    "Central operation {0} with remote key {1} no valid Queued File Name!", siteOp.Operation, siteOp.RemoteKey);
                return;
            }
            bool success = false;
            string filename = Path.Combine(MachineConfig.Current.OutQueue, brokerOp.QueuedFile.Value);
            FileInfo f = new FileInfo(filename);

            try
            {
                Central.FtpClient.SendFile(filename, siteOp.PayloadPath);
                TimeSpan duration = DateTime.Now.Subtract(startTime);
                Central.ConfirmOperationSuccess(siteOp, brokerOp, null, false, (int)duration.TotalSeconds, f.Length);
                success = true;
            }
            catch (Exception e)
            {
                TimeSpan duration = DateTime.Now.Subtract(startTime);
                f.Refresh();
                Central.ConfirmOperationFail(siteOp, brokerOp, e.Message, false, (int)duration.TotalSeconds, f.Exists ? f.Length : 0);
            }
            finally
            {
                // Runs after either confirmation, and success tells the helper which outcome it is
                // cleaning up.
                ProcessUtils.DeleteProcessedFile(filename, success);
            }
        }
    }
}
