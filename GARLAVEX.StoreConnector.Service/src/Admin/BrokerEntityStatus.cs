/*
 * Builds the sync-status table by walking EntityDef.EntityList and asking the broker for each
 * entity's MonitorSyncStatus. Entities the broker returns null for are skipped, so the list can
 * hold fewer rows than the entity table. Each of the four times goes through FormatTime, which
 * shows unset times as "Never".
 */
using System;
using System.Windows.Forms;

using GARLAVEX.RetailFramework;

namespace GARLAVEX.StoreConnector.Admin
{
	/// <summary>
	/// Shows the sync status of each entity the broker has synchronized
	/// (IServiceBroker.SyncStatus): the last local and central import and export times.
	/// </summary>
	public class BrokerEntityStatus : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView statusList;
		private System.Windows.Forms.ColumnHeader entityColumn;
		private System.Windows.Forms.ColumnHeader localImportColumn;
		private System.Windows.Forms.ColumnHeader localExportColumn;
		private System.Windows.Forms.ColumnHeader centralImportColumn;
		private System.Windows.Forms.ColumnHeader centralExportColumn;

		public BrokerEntityStatus()
		{
			InitializeComponent();
		}

		public void LoadStatus(IServiceBroker broker)
		{
			string[,] entities = EntityDef.EntityList;
			statusList.BeginUpdate();
			statusList.Items.Clear();
			for (int i = 0; i < entities.GetLength(0); i++)
			{
				MonitorSyncStatus status = broker.SyncStatus(entities[i, 0]);
				// A null status leaves the entity out of the list entirely, rather than adding a
				// row of "Never" times.
				if (status == null) continue;
				ListViewItem item = new ListViewItem(entities[i, 1]);
				item.SubItems.Add(FormatTime(status.LocalImport));
				item.SubItems.Add(FormatTime(status.LocalExport));
				item.SubItems.Add(FormatTime(status.CentralImport));
				item.SubItems.Add(FormatTime(status.CentralExport));
				statusList.Items.Add(item);
			}
			statusList.EndUpdate();
		}

		private static string FormatTime(DateTime time)
		{
			// Both DateTime.MinValue and the framework's Timeline.NullDate count as unset. Any
			// other time is shown as month/day/two-digit year with a 12-hour clock and AM/PM.
			if (time == DateTime.MinValue || time == Timeline.NullDate) return "Never";
			return time.ToString("MM/dd/yy hh:mm:ss tt");
		}

		private void InitializeComponent()
		{
			this.statusList = new System.Windows.Forms.ListView();
			this.entityColumn = new System.Windows.Forms.ColumnHeader();
			this.localImportColumn = new System.Windows.Forms.ColumnHeader();
			this.localExportColumn = new System.Windows.Forms.ColumnHeader();
			this.centralImportColumn = new System.Windows.Forms.ColumnHeader();
			this.centralExportColumn = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// statusList
			// 
			this.statusList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.entityColumn,
            this.localImportColumn,
            this.localExportColumn,
            this.centralImportColumn,
            this.centralExportColumn});
			this.statusList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.statusList.FullRowSelect = true;
			this.statusList.Name = "statusList";
			this.statusList.TabIndex = 0;
			this.statusList.View = System.Windows.Forms.View.Details;
			// 
			// columns
			// 
			this.entityColumn.Text = "Entity";
			this.entityColumn.Width = 160;
			this.localImportColumn.Text = "Local Import";
			this.localImportColumn.Width = 125;
			this.localExportColumn.Text = "Local Export";
			this.localExportColumn.Width = 125;
			this.centralImportColumn.Text = "Central Import";
			this.centralImportColumn.Width = 125;
			this.centralExportColumn.Text = "Central Export";
			this.centralExportColumn.Width = 125;
			// 
			// BrokerEntityStatus
			// 
			this.ClientSize = new System.Drawing.Size(680, 360);
			this.Controls.Add(this.statusList);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "BrokerEntityStatus";
			this.ShowInTaskbar = false;
			this.Text = "Sync Status";
			this.ResumeLayout(false);
		}
	}
}
