/*
 * Fills a details list with one row per entity in EntityDef.EntityList, asking the broker for each
 * entity's count; the form has no other logic, so rows appear only when a caller runs LoadCounts.
 */
using System;
using System.Windows.Forms;

namespace GARLAVEX.StoreConnector.Admin
{
	/// <summary>
	/// Shows how many records of each entity the store database holds, as the broker counts them
	/// (IServiceBroker.EntityCount); "n/a" where the broker cannot count the entity.
	/// </summary>
	public class BrokerEntityCounts : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView countList;
		private System.Windows.Forms.ColumnHeader entityColumn;
		private System.Windows.Forms.ColumnHeader countColumn;

		public BrokerEntityCounts()
		{
			InitializeComponent();
		}

		public void LoadCounts(IServiceBroker broker)
		{
			string[,] entities = EntityDef.EntityList;
			// BeginUpdate holds off repainting until every row is in, and Clear lets LoadCounts
			// run again as a refresh.
			countList.BeginUpdate();
			countList.Items.Clear();
			for (int i = 0; i < entities.GetLength(0); i++)
			{
				// Column 0 of the entity table is the key the broker counts by, and column 1 is
				// the name shown.
				int count = broker.EntityCount(entities[i, 0]);
				ListViewItem item = new ListViewItem(entities[i, 1]);
				item.SubItems.Add(count < 0 ? "n/a" : count.ToString());
				countList.Items.Add(item);
			}
			countList.EndUpdate();
		}

		private void InitializeComponent()
		{
			this.countList = new System.Windows.Forms.ListView();
			this.entityColumn = new System.Windows.Forms.ColumnHeader();
			this.countColumn = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// countList
			// 
			this.countList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.entityColumn,
            this.countColumn});
			this.countList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.countList.FullRowSelect = true;
			this.countList.Name = "countList";
			this.countList.TabIndex = 0;
			this.countList.View = System.Windows.Forms.View.Details;
			// 
			// entityColumn
			// 
			this.entityColumn.Text = "Entity";
			this.entityColumn.Width = 220;
			// 
			// countColumn
			// 
			this.countColumn.Text = "Records";
			this.countColumn.Width = 80;
			// 
			// BrokerEntityCounts
			// 
			this.ClientSize = new System.Drawing.Size(330, 400);
			this.Controls.Add(this.countList);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "BrokerEntityCounts";
			this.ShowInTaskbar = false;
			this.Text = "Entity Counts";
			this.ResumeLayout(false);
		}
	}
}
