/*
 * On load, copies four values from MachineConfig.Current into number boxes, each clamped to its
 * box's range, and shows the settings file path. OK writes the boxes back to the same object and
 * calls SaveSettings. The boxes and labels are built by two small factory helpers.
 */
using System;
using System.Windows.Forms;

using GARLAVEX.RetailFramework;

namespace GARLAVEX.StoreConnector.Admin
{
	/// <summary>
	/// The Service Broker's machine settings in MachineConfig.xml that no other screen sets:
	/// the nightly database backup (hour, copies kept), the active check-ins after a manual wake,
	/// and how many days of logs are kept. The service reads them when it starts.
	/// </summary>
	public class BrokerTools : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox backupGroup;
		private System.Windows.Forms.Label backupHourLabel;
		private System.Windows.Forms.NumericUpDown backupHourUpDown;
		private System.Windows.Forms.Label backupCountLabel;
		private System.Windows.Forms.NumericUpDown backupCountUpDown;
		private System.Windows.Forms.GroupBox brokerGroup;
		private System.Windows.Forms.Label checkinsLabel;
		private System.Windows.Forms.NumericUpDown checkinsUpDown;
		private System.Windows.Forms.Label logDaysLabel;
		private System.Windows.Forms.NumericUpDown logDaysUpDown;
		private System.Windows.Forms.Label folderLabel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public BrokerTools()
		{
			InitializeComponent();
		}

		private static decimal Clamp(NumericUpDown box, int value)
		{
			// Setting NumericUpDown.Value outside Minimum..Maximum throws, so stored values are
			// pulled to the nearest bound: a BackupHour of 30 shows as 23, and a LoggerDaysToKeep
			// of 0 shows as 1.
			return Math.Max(box.Minimum, Math.Min(box.Maximum, value));
		}

		private void BrokerTools_Load(object sender, System.EventArgs e)
		{
			MachineConfig config = MachineConfig.Current;
			backupHourUpDown.Value = Clamp(backupHourUpDown, config.BackupHour);
			backupCountUpDown.Value = Clamp(backupCountUpDown, config.BackupCount);
			checkinsUpDown.Value = Clamp(checkinsUpDown, config.MaxActiveCheckins);
			logDaysUpDown.Value = Clamp(logDaysUpDown, config.LoggerDaysToKeep);
			folderLabel.Text = "Settings file: " + config.MachineConfigFile;
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				MachineConfig config = MachineConfig.Current;
				// The casts are exact because the boxes hold whole numbers in a small range; a
				// value clamped on load is saved in its clamped form.
				config.BackupHour = (int)backupHourUpDown.Value;
				config.BackupCount = (int)backupCountUpDown.Value;
				config.MaxActiveCheckins = (int)checkinsUpDown.Value;
				config.LoggerDaysToKeep = (int)logDaysUpDown.Value;
				config.SaveSettings();
				MessageBox.Show(this, "The settings are saved. Restart the Service Broker for it to use them.", "Store Connector", MessageBoxButtons.OK, MessageBoxIcon.Information);
				// The OK button has no DialogResult of its own, so only a successful save closes
				// the dialog; a failure shows the error and leaves the form open.
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, string.Format("Unable to save the settings: {0}", ex.Message), "Store Connector", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Every box is 60 wide with the given range and tab order. The two groups reuse the same
		/// x/y offsets because positions are relative to their GroupBox.
		/// </summary>
		private static NumericUpDown NewUpDown(int x, int y, int min, int max, int tab)
		{
			NumericUpDown box = new NumericUpDown();
			box.Location = new System.Drawing.Point(x, y);
			box.Minimum = min;
			box.Maximum = max;
			box.Size = new System.Drawing.Size(60, 21);
			box.TabIndex = tab;
			return box;
		}

		private static Label NewLabel(string text, int x, int y)
		{
			Label label = new Label();
			label.Location = new System.Drawing.Point(x, y);
			label.Size = new System.Drawing.Size(200, 16);
			label.Text = text;
			return label;
		}

		private void InitializeComponent()
		{
			this.backupGroup = new System.Windows.Forms.GroupBox();
			this.brokerGroup = new System.Windows.Forms.GroupBox();
			this.backupHourLabel = NewLabel("Backup at hour (0-23):", 10, 24);
			this.backupHourUpDown = NewUpDown(216, 22, 0, 23, 0);
			this.backupCountLabel = NewLabel("Backups to keep:", 10, 52);
			this.backupCountUpDown = NewUpDown(216, 50, 1, 99, 1);
			this.checkinsLabel = NewLabel("Active check-ins after Connect Now:", 10, 24);
			this.checkinsUpDown = NewUpDown(216, 22, 1, 999, 2);
			this.logDaysLabel = NewLabel("Days of logs to keep:", 10, 52);
			this.logDaysUpDown = NewUpDown(216, 50, 1, 365, 3);
			this.folderLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// backupGroup
			// 
			this.backupGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.backupHourLabel, this.backupHourUpDown, this.backupCountLabel, this.backupCountUpDown});
			this.backupGroup.Location = new System.Drawing.Point(8, 8);
			this.backupGroup.Size = new System.Drawing.Size(288, 82);
			this.backupGroup.Text = "Database Backup";
			// 
			// brokerGroup
			// 
			this.brokerGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.checkinsLabel, this.checkinsUpDown, this.logDaysLabel, this.logDaysUpDown});
			this.brokerGroup.Location = new System.Drawing.Point(8, 96);
			this.brokerGroup.Size = new System.Drawing.Size(288, 82);
			this.brokerGroup.Text = "Service Broker";
			// 
			// folderLabel
			// 
			this.folderLabel.Location = new System.Drawing.Point(8, 184);
			this.folderLabel.Size = new System.Drawing.Size(288, 30);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(140, 220);
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 4;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(221, 220);
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			// 
			// BrokerTools
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(304, 252);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.backupGroup, this.brokerGroup, this.folderLabel, this.okButton, this.cancelButton});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BrokerTools";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Service Broker Tools";
			this.Load += new System.EventHandler(this.BrokerTools_Load);
			this.ResumeLayout(false);
		}
	}
}
