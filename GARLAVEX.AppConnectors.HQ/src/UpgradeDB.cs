/*
 * Builds a fixed-size dialog in code: four labelled text boxes stacked 32 pixels apart and
 * prefilled from the current database settings, plus Upgrade and Cancel buttons. Cancel closes the
 * dialog through its DialogResult with no handler. Upgrade runs btnOk_Click, which closes the
 * dialog only by setting DialogResult.OK after the database install succeeds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GARLAVEX.RetailFramework;

namespace GARLAVEX.AppConnectors.HQ
{
    /// <summary>
    /// "Configure Database..." dialog: edits the HQ database connection in
    /// MachineConfig.Current.DatabaseConfig and, on OK, saves it and installs or upgrades the
    /// connector's tables, procedures and triggers through ConnectorAdmin.InstallDatabase. A
    /// failure is shown and the dialog stays open; the caller restores the old settings on Cancel.
    /// </summary>
    public class UpgradeDB : Form
    {
        private readonly ConnectorAdmin admin;
        /// <summary>
        /// The input fields in the order Server, Database, Username, Password; the constructor
        /// pairs them by index with the labels array.
        /// </summary>
        private readonly TextBox server = new TextBox(), database = new TextBox(), username = new TextBox(), password = new TextBox();
        private readonly Button btnOk = new Button(), btnCancel = new Button();

        public UpgradeDB(ConnectorAdmin admin)
        {
            this.admin = admin;
            this.Text = "HQ Database Configuration";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(360, 190);

            string[] labels = { "Server", "Database", "Username", "Password" };
            TextBox[] boxes = { server, database, username, password };
            // Row i puts its box at y 14 + 32i and its label 3 pixels lower, so the Username row
            // (i = 2) has the box at y 78 and the label at y 81.
            for (int i = 0; i < boxes.Length; i++)
            {
                this.Controls.Add(new Label { Text = labels[i], Location = new Point(12, 17 + i * 32), AutoSize = true });
                boxes[i].Location = new Point(110, 14 + i * 32);
                boxes[i].Size = new Size(236, 22);
                this.Controls.Add(boxes[i]);
            }
            password.UseSystemPasswordChar = true;

            btnOk.Text = "Upgrade";
            btnOk.Location = new Point(178, 150);
            btnOk.Click += new EventHandler(this.btnOk_Click);
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(266, 150);
            btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            // Enter triggers Upgrade and Escape triggers Cancel; the Upgrade button has no
            // DialogResult of its own, so a failed upgrade leaves the form open.
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;

            DatabaseConfig config = MachineConfig.Current.DatabaseConfig;
            server.Text = config.Server;
            database.Text = config.Database;
            username.Text = config.Username;
            password.Text = config.Password;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // The edits are written into the object returned by
                // MachineConfig.Current.DatabaseConfig and saved by InstallSettings before
                // InstallDatabase runs, so they stay saved even if the install then fails.
                // IntegratedSecurity is forced off, matching the username and password the form
                // collects.
                DatabaseConfig config = MachineConfig.Current.DatabaseConfig;
                config.Server = server.Text;
                config.Database = database.Text;
                config.Username = username.Text;
                config.Password = password.Text;
                config.IntegratedSecurity = false;
                MachineConfig.Current.InstallSettings();

                Cursor = Cursors.WaitCursor;
                admin.InstallDatabase();
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Database upgrade failed - " + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // The default cursor is restored whether InstallDatabase succeeded or threw.
                Cursor = Cursors.Default;
            }
        }
    }
}
