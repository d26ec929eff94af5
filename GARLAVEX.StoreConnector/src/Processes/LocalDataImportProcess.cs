/*
 * Imports data from the file at MachineConfig.Current.ImportDataFilePath. IsProcessReady reports
 * ready when a LocalDataImport instance finds an import file at that path. Execute runs the import
 * only when the ImportData setting is on. Both methods create that instance lazily and share it.
 * Status messages go to the optional broker event delegate, and row completion callbacks are
 * accepted but ignored.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Services.Import;

namespace GARLAVEX.StoreConnector.Processes
{
    /// <summary>
    /// Imports data from a local file and fires an initial sync if completed
    /// </summary>
    public class LocalDataImportProcess : BusinessProcess
    {
        #region Private  Variables

        /// <summary>
        /// Optional; left null by the parameterless constructor, in which case status messages are
        /// dropped.
        /// </summary>
        private RaiseBrokerEventDelegate _RaiseEvent;
        private LocalDataImport _import;

        #endregion

        #region Constructors

        public LocalDataImportProcess()
        {
        }

        public LocalDataImportProcess(RaiseBrokerEventDelegate RaiseEvent)
        {
            _RaiseEvent = RaiseEvent;
        }

        #endregion

        public override bool IsProcessReady()
        {
            string path = MachineConfig.Current.ImportDataFilePath;
            // Created on first use and kept, so the readiness check and Execute work through the
            // same import object.
            if (_import == null)
                _import = new LocalDataImport();
            if (_import.IsImportFileAvailable(path))
                return true;
            return false;
        }

        public override void Execute()
        {
            // Readiness only checks that the file exists; this flag decides whether the import
            // runs, so a process reported ready can still do nothing here.
            if (MachineConfig.Current.ImportData)
            {
                string path = MachineConfig.Current.ImportDataFilePath;
                if (_import == null)
                    _import = new LocalDataImport();
                _import.Execute(path, new AddStatusMsg(AddStatusLine), new RowCompleted(RowCompleted));
            }
        }

        public void AddStatusLine(string msg, Exception ex)
        {
            // Only the message reaches the delegate; the exception argument is not forwarded.
            if (_RaiseEvent != null)
                _RaiseEvent(msg);
        }

        public void RowCompleted(bool success)
        {
        }
    }
}
