/*
 * Loads the current VSFStatus when the form opens, fills the id and key boxes from it, and keeps
 * that same object to change and save on OK. If reading fails, OK is disabled, so Save is never
 * reached without a loaded status. A failed save shows the error and keeps the dialog open.
 */
using System;
using System.Windows.Forms;

using GARLAVEX.RetailFramework;

namespace GARLAVEX.StoreConnector.Admin
{
	/// <summary>
	/// Shows and changes the Director site id and site key the broker registers with central
	/// (VSFStatus in the store database).
	/// </summary>
	public class SiteKeyUI : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label infoLabel;
		private System.Windows.Forms.Label siteIdLabel;
		private System.Windows.Forms.NumericUpDown siteIdUpDown;
		private System.Windows.Forms.Label siteKeyLabel;
		private System.Windows.Forms.TextBox siteKeyTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private VSFStatus vsfStatus;
		private bool installRunning;

		public SiteKeyUI()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Set by the installer: the service is not running yet, so there is no running broker
		/// to restart for the new key.
		/// </summary>
		public bool InstallRunning
		{
			get { return installRunning; }
			set { installRunning = value; }
		}

		private void SiteKeyUI_Load(object sender, System.EventArgs e)
		{
			try
			{
				vsfStatus = VSFStatus.GetCurrent();
				// The id is clamped into 1..99999 because setting Value outside the box's range
				// throws; a stored id of 0 shows as 1 and is saved as 1 on OK.
				siteIdUpDown.Value = Math.Max(siteIdUpDown.Minimum, Math.Min(siteIdUpDown.Maximum, vsfStatus.SiteId));
				siteKeyTextBox.Text = vsfStatus.SiteKey;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, string.Format("Unable to read the site key from the store database: {0}", ex.Message), "Store Connector", MessageBoxButtons.OK, MessageBoxIcon.Error);
				okButton.Enabled = false;
			}
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Trim runs first, so a key of only spaces counts as empty; the text box already
			// upper-cases typed text and caps it at 50 characters.
			string siteKey = siteKeyTextBox.Text.Trim();
			if (siteKey.Length == 0)
			{
				MessageBox.Show(this, "Please enter the site key Director gave for this site.", "Store Connector", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			try
			{
				vsfStatus.SiteId = (int)siteIdUpDown.Value;
				vsfStatus.SiteKey = siteKey;
				vsfStatus.Save();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, string.Format("Unable to save the site key: {0}", ex.Message), "Store Connector", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (!installRunning)
			{
				MessageBox.Show(this, "The site key is saved. Restart the Service Broker for it to register with the new key.", "Store Connector", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			// Set only after a successful save, and the restart reminder before it is skipped
			// while InstallRunning is true.
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.infoLabel = new System.Windows.Forms.Label();
			this.siteIdLabel = new System.Windows.Forms.Label();
			this.siteIdUpDown = new System.Windows.Forms.NumericUpDown();
			this.siteKeyLabel = new System.Windows.Forms.Label();
			this.siteKeyTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.siteIdUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// infoLabel
			// 
			this.infoLabel.Location = new System.Drawing.Point(12, 9);
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new System.Drawing.Size(296, 32);
			this.infoLabel.Text = "Enter the site id and site key Director gave for this store.";
			// 
			// siteIdLabel
			// 
			this.siteIdLabel.Location = new System.Drawing.Point(12, 50);
			this.siteIdLabel.Name = "siteIdLabel";
			this.siteIdLabel.Size = new System.Drawing.Size(64, 16);
			this.siteIdLabel.Text = "Site Id:";
			// 
			// siteIdUpDown
			// 
			this.siteIdUpDown.Location = new System.Drawing.Point(84, 48);
			this.siteIdUpDown.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
			this.siteIdUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.siteIdUpDown.Name = "siteIdUpDown";
			this.siteIdUpDown.Size = new System.Drawing.Size(80, 21);
			this.siteIdUpDown.TabIndex = 0;
			this.siteIdUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
			// 
			// siteKeyLabel
			// 
			this.siteKeyLabel.Location = new System.Drawing.Point(12, 80);
			this.siteKeyLabel.Name = "siteKeyLabel";
			this.siteKeyLabel.Size = new System.Drawing.Size(64, 16);
			this.siteKeyLabel.Text = "Site Key:";
			// 
			// siteKeyTextBox
			// 
			this.siteKeyTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.siteKeyTextBox.Location = new System.Drawing.Point(84, 78);
			this.siteKeyTextBox.MaxLength = 50;
			this.siteKeyTextBox.Name = "siteKeyTextBox";
			this.siteKeyTextBox.Size = new System.Drawing.Size(224, 21);
			this.siteKeyTextBox.TabIndex = 1;
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(152, 116);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(233, 116);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			// 
			// SiteKeyUI
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(320, 150);
			this.Controls.Add(this.infoLabel);
			this.Controls.Add(this.siteIdLabel);
			this.Controls.Add(this.siteIdUpDown);
			this.Controls.Add(this.siteKeyLabel);
			this.Controls.Add(this.siteKeyTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SiteKeyUI";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Director Site Key";
			this.Load += new System.EventHandler(this.SiteKeyUI_Load);
			((System.ComponentModel.ISupportInitialize)(this.siteIdUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
