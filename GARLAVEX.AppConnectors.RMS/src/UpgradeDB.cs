using System;
using System.Windows.Forms;

using GARLAVEX.RetailFramework.Admin;

namespace GARLAVEX.AppConnectors.RMS
{
    /// <summary>
    /// "Configure Database..." dialog: the framework's DatabaseUI (SQL login), which tests and
    /// saves the connection on OK; then the connector's tables, procedures and triggers are
    /// installed or upgraded on that database. A failure is shown and the dialog stays open; the
    /// caller restores the old settings when the dialog does not return OK.
    /// </summary>
    public class UpgradeDB : DatabaseUI
    {
        private readonly ConnectorAdmin admin;

        public UpgradeDB(ConnectorAdmin admin)
            : base(false)
        {
            this.admin = admin;
            this.Text = "RMS Database Configuration";
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                try
                {
                    Cursor = Cursors.WaitCursor;
                    admin.InstallDatabase();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Database upgrade failed - " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    DialogResult = DialogResult.None;
                    e.Cancel = true;
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
            base.OnFormClosing(e);
        }
    }
}
