/*
 * Edits the database connection held in MachineConfig.Current.DatabaseConfig and can check it
 * before saving. The constructor fixes the security mode and writes default server values into
 * that shared config. The Load handler then copies the config into the text boxes. Both buttons go
 * through TestConnection, which builds and opens a SqlConnection from the boxes. OK copies the
 * boxes back and calls InstallSettings only after that test succeeds, and exposes the backup
 * checkbox through BackupDatabase for the caller to read once the dialog returns OK.
 */
using System;
using GARLAVEX.RetailFramework;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;


namespace GARLAVEX.RetailFramework.Admin
{
	public class DatabaseUI : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox DBName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox DBUserName;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.TextBox DBPassword;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnTestConnection;
		private System.Windows.Forms.TextBox DBServerName;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Stays false unless OK passes the connection test and the config is written, so the
		/// caller should read it only after a DialogResult of OK.
		/// </summary>
		public bool BackupDatabase = false;
		private CheckBox chkBackup;

		/// <summary>
		/// The security mode is written into the shared config here, so TestConnection follows it
		/// later. The config is changed even if the dialog is then cancelled.
		/// </summary>
		public DatabaseUI(bool fUseIntegratedSecurity)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if(fUseIntegratedSecurity)
			{
				//show integrated security only
				MachineConfig.Current.DatabaseConfig.IntegratedSecurity = true;
		
				//hide username and password fields
				this.DBUserName.Visible = false;
				this.lblUsername.Visible = false;
				this.DBPassword.Visible = false;		
				this.lblPassword.Visible = false;			
			}
			else
			{
				MachineConfig.Current.DatabaseConfig.IntegratedSecurity = false;
			}
			
			// Defaults apply only when no server is configured yet, and because they are written
			// before Load runs they appear in the text boxes. With integrated security only the
			// server changes, to a named instance on the local machine. Otherwise the server
			// becomes the local default instance, the database name is cleared and the username
			// becomes "sa".
			if(MachineConfig.Current.DatabaseConfig.Server == null || MachineConfig.Current.DatabaseConfig.Server == "")
			{
				if(fUseIntegratedSecurity)
				{
					MachineConfig.Current.DatabaseConfig.Server = @"(local)\MSPOSINSTANCE";
				}
				else
				{
					MachineConfig.Current.DatabaseConfig.Server = @"(local)";
					MachineConfig.Current.DatabaseConfig.Database = "";
					MachineConfig.Current.DatabaseConfig.Username = "sa";
				}
			}
		}

		/// <summary>
		/// Runs after the constructor, so any defaults it set show here. The hidden username and
		/// password boxes are filled too, which lets OK write their values back unchanged in
		/// integrated mode.
		/// </summary>
		private void VSFConfig_Load(object sender, System.EventArgs e)
		{
			//getting config from XML
			MachineConfig config = MachineConfig.Current;
			
			//populate from Config File
			if(config != null && config.DatabaseConfig != null)
			{
				this.DBServerName.Text = config.DatabaseConfig.Server;
				this.DBName.Text = config.DatabaseConfig.Database;
				this.DBUserName.Text = config.DatabaseConfig.Username;
				this.DBPassword.Text = config.DatabaseConfig.Password;
			}
		}

		/// <summary>
		/// btnOk has no DialogResult of its own, so the form closes only when the handler sets OK
		/// below. Any failure leaves the dialog open for another attempt.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// The test comes first so that nothing reaches the config when the connection fails.
			// Its exception, including the empty-password rejection, lands in the catch below.
			try
			{
				// Test the connection
				TestConnection();
				MachineConfig config = MachineConfig.Current;
				
				//save to Config File
				if (config != null && config.DatabaseConfig != null)
				{
					config.DatabaseConfig.Server = this.DBServerName.Text;
					config.DatabaseConfig.Database = this.DBName.Text;
					config.DatabaseConfig.Username = this.DBUserName.Text;
					config.DatabaseConfig.Password = this.DBPassword.Text;
					config.InstallSettings();
					this.BackupDatabase = chkBackup.Checked;
					this.DialogResult = DialogResult.OK;
				}
				else
				{
					MessageBox.Show("Unable to continue.  There was an error configuration the system.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch(Exception ex)
			{
				string message = "Unable to continue.  Database Connection Failure - " + ex.Message;
				MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Only reports the outcome; nothing is written to the config.
		/// </summary>
		private void btnTestConnection_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Test the connection
				TestConnection();
				MessageBox.Show("Database Connection Successful", "Database Connection Test", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch(Exception ex)
			{
				string message = "Database Connection Failure - " + ex.Message;
				MessageBox.Show(message, "Database Connection Test", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Test the connection to the database.
		/// 
		/// This function demonstrates an important concept for using the framework,
		/// that is, it is important to ensure that all access to a SQL Server
		/// is impersonated using the Operating System User account configured
		/// for security.
		/// 
		/// In this case, we are testing that given impersonation credentials,
		/// there a database connection is available.
		/// 
		/// When the credentials are wrong, or the system cannot connect to the
		/// SQL Server, we trap the exception.
		/// </summary>
		private void TestConnection()
		{
			SqlConnection conn = new SqlConnection();
			if(MachineConfig.Current.DatabaseConfig.IntegratedSecurity)
			{
				// Impersonation is optional: with no context the connection opens under the
				// current process identity.
				ImpersonationContext imp = GlobalRegistry.AppConnector.ImpersonationContext;
				if (imp != null)
					imp.Impersonate();
				try
				{
					// Use the utility class to generate the connection string.
					conn.ConnectionString = DBHelper.BuildIntegratedConnectionString(this.DBServerName.Text, this.DBName.Text);
					conn.Open();
				}
				finally
				{
					// Runs whether or not Open succeeded. Revert after it restores the original
					// identity even when Open throws.
					conn.Close();
					if (imp != null)
						imp.Revert();
				}
			}
			else
			{
				try
				{
					// Validate the password.  Blank passwords are typically a security risk and not supported. 
					if(this.DBPassword.Text == null || this.DBPassword.Text == "")
					{
						throw new VSFApplicationException(String.Format("An empty database password is a security risk and not supported.  Please enter a valid database password."));
					}
					conn.ConnectionString = DBHelper.BuildConnectionString(this.DBServerName.Text, this.DBName.Text, this.DBUserName.Text, this.DBPassword.Text);
					conn.Open();
				}
				finally
				{
					conn.Close();
				}
			}
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
		}



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.DBServerName = new System.Windows.Forms.TextBox();
            this.DBName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.DBUserName = new System.Windows.Forms.TextBox();
            this.lblUsername = new System.Windows.Forms.Label();
            this.DBPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnTestConnection = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkBackup = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Server Name:";
            // 
            // DBServerName
            // 
            this.DBServerName.Location = new System.Drawing.Point(104, 35);
            this.DBServerName.Name = "DBServerName";
            this.DBServerName.Size = new System.Drawing.Size(168, 21);
            this.DBServerName.TabIndex = 1;
            // 
            // DBName
            // 
            this.DBName.Location = new System.Drawing.Point(104, 69);
            this.DBName.Name = "DBName";
            this.DBName.Size = new System.Drawing.Size(168, 21);
            this.DBName.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 72);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 23);
            this.label2.TabIndex = 2;
            this.label2.Text = "Database:";
            // 
            // DBUserName
            // 
            this.DBUserName.Location = new System.Drawing.Point(104, 101);
            this.DBUserName.Name = "DBUserName";
            this.DBUserName.Size = new System.Drawing.Size(168, 21);
            this.DBUserName.TabIndex = 5;
            // 
            // lblUsername
            // 
            this.lblUsername.Location = new System.Drawing.Point(8, 104);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(90, 23);
            this.lblUsername.TabIndex = 4;
            this.lblUsername.Text = "Username:";
            // 
            // DBPassword
            // 
            this.DBPassword.Location = new System.Drawing.Point(104, 133);
            this.DBPassword.Name = "DBPassword";
            this.DBPassword.PasswordChar = '*';
            this.DBPassword.Size = new System.Drawing.Size(168, 21);
            this.DBPassword.TabIndex = 7;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(8, 136);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(90, 23);
            this.lblPassword.TabIndex = 6;
            this.lblPassword.Text = "Password:";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(124, 267);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(88, 23);
            this.btnOk.TabIndex = 9;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(218, 267);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(88, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            // 
            // btnTestConnection
            // 
            this.btnTestConnection.Location = new System.Drawing.Point(93, 204);
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.Size = new System.Drawing.Size(120, 24);
            this.btnTestConnection.TabIndex = 8;
            this.btnTestConnection.Text = "Test Connection";
            this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkBackup);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.DBServerName);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.DBName);
            this.groupBox1.Controls.Add(this.lblUsername);
            this.groupBox1.Controls.Add(this.DBUserName);
            this.groupBox1.Controls.Add(this.lblPassword);
            this.groupBox1.Controls.Add(this.DBPassword);
            this.groupBox1.Controls.Add(this.btnTestConnection);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(294, 241);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Database Connection Information";
            // 
            // chkBackup
            // 
            this.chkBackup.AutoSize = true;
            this.chkBackup.Location = new System.Drawing.Point(104, 169);
            this.chkBackup.Name = "chkBackup";
            this.chkBackup.Size = new System.Drawing.Size(109, 17);
            this.chkBackup.TabIndex = 11;
            this.chkBackup.Text = "Backup Database";
            this.chkBackup.UseVisualStyleBackColor = true;
            // 
            // DatabaseUI
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(318, 302);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseUI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Database Connection Settings";
            this.Load += new System.EventHandler(this.VSFConfig_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
