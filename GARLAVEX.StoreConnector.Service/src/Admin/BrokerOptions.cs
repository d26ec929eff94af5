/*
 * Keeps one show/hide flag per BrokerEventType below Max in a static array that Check reads and
 * the dialog edits. Load fills it from the per-user registry key on first use, treating a missing
 * key or value as shown. OK writes every flag back and replaces the array, so Check sees the
 * change at once. Checklist rows are added in enum order, so row i is event type i.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;

namespace GARLAVEX.StoreConnector.Admin
{
	/// <summary>
	/// The monitor's options: which classes of broker events the event list shows.
	/// The choice is kept per user under HKCU\Software\BeldaVex\BrokerMonitor.
	/// </summary>
	public class BrokerOptions : System.Windows.Forms.Form
	{
		private const string OptionsKey = @"Software\BeldaVex\BrokerMonitor";
		/// <summary>
		/// Null until the first Load; after that it is shared by Check and every dialog instance.
		/// </summary>
		private static bool[] shown;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckedListBox eventTypeList;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		/// <summary>
		/// True when events of this type are shown in the monitor (every type is shown until the
		/// user clears it).
		/// </summary>
		public static bool Check(BrokerEventType eventType)
		{
			int i = (int)eventType;
			bool[] flags = Load();
			// Values outside 0..Max-1 are never filtered, so they always report true.
			return i < 0 || i >= flags.Length || flags[i];
		}

		private static bool[] Load()
		{
			if (shown == null)
			{
				bool[] flags = new bool[(int)BrokerEventType.Max];
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(OptionsKey))
				{
					for (int i = 0; i < flags.Length; i++)
					{
						object value = key == null ? null : key.GetValue(((BrokerEventType)i).ToString());
						// Each flag is a registry value named after the enum member; 0 hides, and
						// any other value, or none at all, shows.
						flags[i] = value == null || Convert.ToInt32(value) != 0;
					}
				}
				shown = flags;
			}
			return shown;
		}

		private static void Save(bool[] flags)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(OptionsKey))
			{
				for (int i = 0; i < flags.Length; i++)
				{
					key.SetValue(((BrokerEventType)i).ToString(), flags[i] ? 1 : 0);
				}
			}
			shown = flags;
		}

		public BrokerOptions()
		{
			InitializeComponent();
			bool[] flags = Load();
			for (int i = 0; i < flags.Length; i++)
			{
				eventTypeList.Items.Add(((BrokerEventType)i).ToString(), flags[i]);
			}
		}

		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.eventTypeList = new System.Windows.Forms.CheckedListBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.eventTypeList);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(224, 176);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Show these events";
			// 
			// eventTypeList
			// 
			this.eventTypeList.CheckOnClick = true;
			this.eventTypeList.Location = new System.Drawing.Point(8, 20);
			this.eventTypeList.Name = "eventTypeList";
			this.eventTypeList.Size = new System.Drawing.Size(208, 148);
			this.eventTypeList.TabIndex = 0;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(76, 192);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(157, 192);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			// 
			// BrokerOptions
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(240, 224);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BrokerOptions";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Broker Monitor Options";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Row i is read back as event type i, which holds because the constructor added the
			// rows in enum order.
			bool[] flags = new bool[eventTypeList.Items.Count];
			for (int i = 0; i < flags.Length; i++)
			{
				flags[i] = eventTypeList.GetItemChecked(i);
			}
			Save(flags);
		}
	}
}
