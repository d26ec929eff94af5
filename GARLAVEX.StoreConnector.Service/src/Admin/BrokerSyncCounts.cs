/*
 * Lists each sync item and its central count from a dictionary the caller passes in. Negative
 * counts show as "Initializing", and the number of items goes in the title bar.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using GARLAVEX.RetailFramework.CentralWebService;

namespace GARLAVEX.StoreConnector.Admin
{
	/// <summary>
	/// Shows the central record counts the broker last got for each sync item
	/// (IServiceBroker.SyncCounts); -1 means the item is being initialized.
	/// </summary>
	public class BrokerSyncCounts : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView countList;
		private System.Windows.Forms.ColumnHeader itemColumn;
		private System.Windows.Forms.ColumnHeader countColumn;

		public BrokerSyncCounts()
		{
			InitializeComponent();
		}

		public void LoadCounts(Dictionary<CTRLSyncItem, int> counts)
		{
			countList.BeginUpdate();
			countList.Items.Clear();
			foreach (KeyValuePair<CTRLSyncItem, int> pair in counts)
			{
				// Rows end up sorted by the item's text, because the list's Sorting is Ascending,
				// not in dictionary order.
				ListViewItem item = new ListViewItem(pair.Key.ToString());
				item.SubItems.Add(pair.Value < 0 ? "Initializing" : pair.Value.ToString());
				countList.Items.Add(item);
			}
			countList.EndUpdate();
			// For example, a dictionary of 12 entries gives the title "Sync Counters (12)".
			this.Text = String.Format("Sync Counters ({0})", counts.Count);
		}

		private void InitializeComponent()
		{
			this.countList = new System.Windows.Forms.ListView();
			this.itemColumn = new System.Windows.Forms.ColumnHeader();
			this.countColumn = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// countList
			// 
			this.countList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.itemColumn,
            this.countColumn});
			this.countList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.countList.FullRowSelect = true;
			this.countList.Name = "countList";
			this.countList.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.countList.TabIndex = 0;
			this.countList.View = System.Windows.Forms.View.Details;
			// 
			// itemColumn
			// 
			this.itemColumn.Text = "Sync Item";
			this.itemColumn.Width = 200;
			// 
			// countColumn
			// 
			this.countColumn.Text = "Central Count";
			this.countColumn.Width = 100;
			// 
			// BrokerSyncCounts
			// 
			this.ClientSize = new System.Drawing.Size(330, 300);
			this.Controls.Add(this.countList);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "BrokerSyncCounts";
			this.ShowInTaskbar = false;
			this.Text = "Sync Counters";
			this.ResumeLayout(false);
		}
	}
}
