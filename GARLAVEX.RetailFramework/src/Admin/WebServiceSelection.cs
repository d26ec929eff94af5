/*
 * Chooses the central server, which is stored as a string in MachineConfig.Current.CentralServer.
 * Load maps the stored value onto one of three radio buttons. The radio and text handlers keep the
 * custom box and the OK button in step. OK writes back either an enum name or the custom text and
 * then calls SaveSettings.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GARLAVEX.RetailFramework.Admin
{
	public class WebServiceSelection : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.RadioButton rbProduction;
		private System.Windows.Forms.RadioButton rbTest;
		private System.Windows.Forms.RadioButton rbCustom;
		private System.Windows.Forms.TextBox txtCustom;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public WebServiceSelection()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// rbTest has no handler of its own. Selecting it unchecks rbProduction or rbCustom, whose
		/// CheckedChanged still runs this method, so the custom box is disabled and OK is enabled.
		/// </summary>
		private void ServerSelection_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rbCustom.Checked)
			{
				txtCustom.Enabled = true;
				if (txtCustom.Text.Length > 0)
					this.btnOk.Enabled = true;
				else
					this.btnOk.Enabled = false;
			}
			else
			{
				this.txtCustom.Enabled = false;
				this.btnOk.Enabled = true;
			}
		}

		private void WebServiceSelection_Load(object sender, System.EventArgs e)
		{
			// A missing or empty value falls back to production. A value equal to an enum name,
			// such as the one from CentralServerEnum.Staging, selects its radio, and any other
			// string is shown as a custom value.
			if(string.IsNullOrEmpty(MachineConfig.Current.CentralServer) == true)
			{
				this.txtCustom.Enabled = false;
				this.rbProduction.Checked = true;
			}
			else if (MachineConfig.Current.CentralServer == CentralServerEnum.Production.ToString())
			{
				this.txtCustom.Enabled = false;
				this.rbProduction.Checked = true;
			}
			else if (MachineConfig.Current.CentralServer == CentralServerEnum.Staging.ToString())
			{
				this.rbTest.Checked = true;
				this.txtCustom.Enabled = false;
			}
			else
			{
				// Checking rbCustom first runs the CheckedChanged handler while the box is still
				// empty, which disables OK. Setting the text afterwards raises TextChanged, which
				// enables OK again when the stored value is non-empty.
				this.rbCustom.Checked = true;
				this.txtCustom.Text = MachineConfig.Current.CentralServer;
				this.txtCustom.Enabled = true;
			}
		}
		/// <summary>
		/// btnOk's DialogResult is OK, so the form closes after this handler has saved. Cancel
		/// closes without writing anything.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			if(rbProduction.Checked)
			{
				MachineConfig.Current.CentralServer = CentralServerEnum.Production.ToString();
			}
			else if(rbTest.Checked)
			{
				MachineConfig.Current.CentralServer = CentralServerEnum.Staging.ToString();
			}
			else
			{
				MachineConfig.Current.CentralServer = this.txtCustom.Text;
			}
			MachineConfig.Current.SaveSettings();
		}

		private void txtCustom_TextChanged(object sender, System.EventArgs e)
		{
			this.btnOk.Enabled = (txtCustom.Text.Length > 0);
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
			this.rbProduction = new System.Windows.Forms.RadioButton();
			this.rbTest = new System.Windows.Forms.RadioButton();
			this.rbCustom = new System.Windows.Forms.RadioButton();
			this.txtCustom = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// rbProduction
			// 
			this.rbProduction.AutoSize = true;
			this.rbProduction.Location = new System.Drawing.Point(36, 28);
			this.rbProduction.Name = "rbProduction";
			this.rbProduction.Size = new System.Drawing.Size(123, 18);
			this.rbProduction.TabIndex = 0;
			this.rbProduction.TabStop = true;
			this.rbProduction.Text = "Production Server";
			this.rbProduction.UseVisualStyleBackColor = true;
			this.rbProduction.CheckedChanged += new System.EventHandler(this.ServerSelection_CheckedChanged);
			// 
			// rbTest
			// 
			this.rbTest.AutoSize = true;
			this.rbTest.Location = new System.Drawing.Point(36, 53);
			this.rbTest.Name = "rbTest";
			this.rbTest.Size = new System.Drawing.Size(89, 18);
			this.rbTest.TabIndex = 1;
			this.rbTest.TabStop = true;
			this.rbTest.Text = "Test Server";
			this.rbTest.UseVisualStyleBackColor = true;
			// 
			// rbCustom
			// 
			this.rbCustom.AutoSize = true;
			this.rbCustom.Location = new System.Drawing.Point(36, 78);
			this.rbCustom.Name = "rbCustom";
			this.rbCustom.Size = new System.Drawing.Size(66, 18);
			this.rbCustom.TabIndex = 2;
			this.rbCustom.TabStop = true;
			this.rbCustom.Text = "Custom";
			this.rbCustom.UseVisualStyleBackColor = true;
			this.rbCustom.CheckedChanged += new System.EventHandler(this.ServerSelection_CheckedChanged);
			// 
			// txtCustom
			// 
			this.txtCustom.Location = new System.Drawing.Point(108, 77);
			this.txtCustom.Name = "txtCustom";
			this.txtCustom.Size = new System.Drawing.Size(135, 22);
			this.txtCustom.TabIndex = 3;
			this.txtCustom.TextChanged += new System.EventHandler(this.txtCustom_TextChanged);
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(53, 118);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(87, 25);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(148, 118);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(87, 25);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// WebServiceSelection
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(288, 171);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.txtCustom);
			this.Controls.Add(this.rbCustom);
			this.Controls.Add(this.rbTest);
			this.Controls.Add(this.rbProduction);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WebServiceSelection";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "GARLAVEX Web Service Selection";
			this.Load += new System.EventHandler(this.WebServiceSelection_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
