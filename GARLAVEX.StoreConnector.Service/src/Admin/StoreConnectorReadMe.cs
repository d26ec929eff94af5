/*
 * Shows a fixed help text in a read-only, scrolling text box. A single OK button serves as both
 * accept and cancel button, so Enter and Escape both close it with OK.
 */
using System;
using System.Windows.Forms;

namespace GARLAVEX.StoreConnector.Admin
{
	/// <summary>
	/// The Store Connector's read-me: what the Service Broker does and where to look after it.
	/// </summary>
	public class StoreConnectorReadMe : System.Windows.Forms.Form
	{
		/// <summary>
		/// Paragraphs are separated with \r\n because a multiline TextBox breaks lines only on CR
		/// LF. The text names the admin menu screens, so it needs the same edits when those screens
		/// change.
		/// </summary>
		private const string ReadMeText =
			"BeldaVex Store Connector" + "\r\n\r\n" +
			"The Service Broker (service VSFServiceBroker) connects this store to GARLAVEX Retail Central. " +
			"It registers the store with its Director site key, checks in with central, downloads the " +
			"entities central sends (products, customers, discounts, sales orders, settings) into the " +
			"point-of-sale database and uploads the store's entities, logs and backups." + "\r\n\r\n" +
			"From the administration menu (Service Broker):" + "\r\n" +
			"  Service Broker Monitor - the broker's id, state, last check-in and events; start or stop the " +
			"service, connect now, sleep or wake, initialize all or one group of entities, and the sync " +
			"counters, entity counts and sync status." + "\r\n" +
			"  Change Director Site Key - the site id and key the broker registers with." + "\r\n" +
			"  Service Broker Tools - backup hour and copies, active check-ins, days of logs kept." + "\r\n" +
			"  Order Import Settings - the register, cashier and inventory depletion used for each sales " +
			"channel when central orders are posted to the point of sale." + "\r\n\r\n" +
			"The broker writes its logs to the Logs folder under the BeldaVex folder; open them with the " +
			"log viewer. Settings changed here are read by the service when it starts.";

		/// <summary>
		/// Anchored on all four sides, so it stretches when the form is resized, while OK stays
		/// anchored to the bottom right.
		/// </summary>
		private System.Windows.Forms.TextBox readMeTextBox;
		private System.Windows.Forms.Button okButton;

		public StoreConnectorReadMe()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.readMeTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// readMeTextBox
			// 
			this.readMeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.readMeTextBox.BackColor = System.Drawing.Color.White;
			this.readMeTextBox.Location = new System.Drawing.Point(8, 8);
			this.readMeTextBox.Multiline = true;
			this.readMeTextBox.Name = "readMeTextBox";
			this.readMeTextBox.ReadOnly = true;
			this.readMeTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.readMeTextBox.Size = new System.Drawing.Size(464, 280);
			this.readMeTextBox.TabIndex = 1;
			this.readMeTextBox.Text = ReadMeText;
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(397, 296);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "OK";
			// 
			// StoreConnectorReadMe
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(480, 328);
			this.Controls.Add(this.readMeTextBox);
			this.Controls.Add(this.okButton);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "StoreConnectorReadMe";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Store Connector Readme";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
