/*
 * Loads every store into the tax and price drop-downs and the inventory checked list. It then
 * restores the saved tax store, price store and inventory mode from HQConnectorConfig.Current. The
 * two radio buttons enable or disable the checked list, and the OK button is enabled only when all
 * stores is chosen or at least one store is checked. Clicking OK writes the choices back to the
 * same configuration object and saves it.
 */
namespace GARLAVEX.AppConnectors.HQ
{
    using System;
    using System.Collections;
    using System.Windows.Forms;

    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.Entities;

    /// <summary>
    /// Summary description for ReplicationStoreForm.
    /// </summary>
    public class ReplicationStoreForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label taxStoreLabel;
        private System.Windows.Forms.Label priceStoreLabel;
        private System.Windows.Forms.ComboBox taxComboBox;
        private System.Windows.Forms.ComboBox priceComboBox;
        private System.Windows.Forms.GroupBox inventoryGroupBox;
        private System.Windows.Forms.RadioButton rbAggregateAllStores;
        private System.Windows.Forms.CheckedListBox clbAggregateStores;
        private System.Windows.Forms.RadioButton rbAggregateSelected;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.taxStoreLabel = new System.Windows.Forms.Label();
            this.priceStoreLabel = new System.Windows.Forms.Label();
            this.taxComboBox = new System.Windows.Forms.ComboBox();
            this.priceComboBox = new System.Windows.Forms.ComboBox();
            this.inventoryGroupBox = new System.Windows.Forms.GroupBox();
            this.clbAggregateStores = new System.Windows.Forms.CheckedListBox();
            this.rbAggregateSelected = new System.Windows.Forms.RadioButton();
            this.rbAggregateAllStores = new System.Windows.Forms.RadioButton();
            this.inventoryGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(202, 318);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(90, 38);
            this.btnOk.TabIndex = 9;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(298, 318);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 38);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            // 
            // taxStoreLabel
            // 
            this.taxStoreLabel.AutoSize = true;
            this.taxStoreLabel.Location = new System.Drawing.Point(12, 31);
            this.taxStoreLabel.Name = "taxStoreLabel";
            this.taxStoreLabel.Size = new System.Drawing.Size(64, 16);
            this.taxStoreLabel.TabIndex = 11;
            this.taxStoreLabel.Text = "Tax Store";
            // 
            // priceStoreLabel
            // 
            this.priceStoreLabel.AutoSize = true;
            this.priceStoreLabel.Location = new System.Drawing.Point(12, 66);
            this.priceStoreLabel.Name = "priceStoreLabel";
            this.priceStoreLabel.Size = new System.Drawing.Size(71, 16);
            this.priceStoreLabel.TabIndex = 13;
            this.priceStoreLabel.Text = "Price Store";
            // 
            // taxComboBox
            // 
            this.taxComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.taxComboBox.FormattingEnabled = true;
            this.taxComboBox.Location = new System.Drawing.Point(122, 28);
            this.taxComboBox.Name = "taxComboBox";
            this.taxComboBox.Size = new System.Drawing.Size(266, 24);
            this.taxComboBox.TabIndex = 14;
            // 
            // priceComboBox
            // 
            this.priceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.priceComboBox.FormattingEnabled = true;
            this.priceComboBox.Location = new System.Drawing.Point(122, 63);
            this.priceComboBox.Name = "priceComboBox";
            this.priceComboBox.Size = new System.Drawing.Size(266, 24);
            this.priceComboBox.TabIndex = 16;
            // 
            // inventoryGroupBox
            // 
            this.inventoryGroupBox.Controls.Add(this.clbAggregateStores);
            this.inventoryGroupBox.Controls.Add(this.rbAggregateSelected);
            this.inventoryGroupBox.Controls.Add(this.rbAggregateAllStores);
            this.inventoryGroupBox.Location = new System.Drawing.Point(15, 106);
            this.inventoryGroupBox.Name = "inventoryGroupBox";
            this.inventoryGroupBox.Size = new System.Drawing.Size(373, 197);
            this.inventoryGroupBox.TabIndex = 18;
            this.inventoryGroupBox.TabStop = false;
            this.inventoryGroupBox.Text = "Inventory";
            // 
            // clbAggregateStores
            // 
            this.clbAggregateStores.CheckOnClick = true;
            this.clbAggregateStores.FormattingEnabled = true;
            this.clbAggregateStores.Location = new System.Drawing.Point(25, 74);
            this.clbAggregateStores.Name = "clbAggregateStores";
            this.clbAggregateStores.Size = new System.Drawing.Size(328, 112);
            this.clbAggregateStores.TabIndex = 2;
            this.clbAggregateStores.ItemCheck += new ItemCheckEventHandler(this.clbAggregateStores_ItemCheck);
            // 
            // rbAggregateSelected
            // 
            this.rbAggregateSelected.AutoSize = true;
            this.rbAggregateSelected.Location = new System.Drawing.Point(6, 48);
            this.rbAggregateSelected.Name = "rbAggregateSelected";
            this.rbAggregateSelected.Size = new System.Drawing.Size(272, 20);
            this.rbAggregateSelected.TabIndex = 1;
            this.rbAggregateSelected.TabStop = true;
            this.rbAggregateSelected.Text = "Aggregate inventory across selected stores";
            this.rbAggregateSelected.UseVisualStyleBackColor = true;
            this.rbAggregateSelected.CheckedChanged += new System.EventHandler(this.rbAggregateSelected_CheckedChanged);
            // 
            // rbAggregateAllStores
            // 
            this.rbAggregateAllStores.AutoSize = true;
            this.rbAggregateAllStores.Location = new System.Drawing.Point(6, 22);
            this.rbAggregateAllStores.Name = "rbAggregateAllStores";
            this.rbAggregateAllStores.Size = new System.Drawing.Size(238, 20);
            this.rbAggregateAllStores.TabIndex = 0;
            this.rbAggregateAllStores.TabStop = true;
            this.rbAggregateAllStores.Text = "Aggregate inventory across all stores";
            this.rbAggregateAllStores.UseVisualStyleBackColor = true;
            this.rbAggregateAllStores.CheckedChanged += new System.EventHandler(this.rbAggregateAllStores_CheckedChanged);
            // 
            // ReplicationStoreForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 16);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(400, 368);
            this.Controls.Add(this.inventoryGroupBox);
            this.Controls.Add(this.priceComboBox);
            this.Controls.Add(this.taxComboBox);
            this.Controls.Add(this.priceStoreLabel);
            this.Controls.Add(this.taxStoreLabel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReplicationStoreForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Replication Store Configuration";
            this.Load += new System.EventHandler(this.ReplicationStoreForm_Load);
            this.inventoryGroupBox.ResumeLayout(false);
            this.inventoryGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public ReplicationStoreForm()
        {
            InitializeComponent();
        }

        private void ReplicationStoreForm_Load(object sender, System.EventArgs e)
        {
            // With no stores, OK is disabled and the lists stay empty, so btnOk_Click, which reads
            // SelectedItem from both drop-downs, cannot run; Cancel still closes the dialog.
            ArrayList storeList = ((VSFFactory)BusinessRegistry.Factory).CreateEntity<Store>().EntityMapper.GetAll();
            if (storeList.Count == 0)
            {
                this.btnOk.Enabled = false;
                MessageBox.Show(this, "Unable to configure replication stores.  There are no stores defined in this database.  Add stores and configure stores via the HQ Manager and then configure replication stores.", "BeldaVex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The same Store objects go into all three lists, so SelectedItem and CheckedItems
            // hand back Store instances that btnOk_Click casts directly.
            foreach (Store store in storeList)
            {
                this.taxComboBox.Items.Add(store);
                this.priceComboBox.Items.Add(store);

                bool included = HQConnectorConfig.Current.IsStoreInventoryIncluded((int)store.Id);
                this.clbAggregateStores.Items.Add(store, included);
            }
            // The fallback to index 0 is valid because the list is known to be non-empty here; the
            // same flag is reset before the price search.
            bool found = false;
            for (int i = 0; i < this.taxComboBox.Items.Count; i++)
            {
                if ((int)((Store)this.taxComboBox.Items[i]).Id == HQConnectorConfig.Current.TaxStoreId)
                {
                    this.taxComboBox.SelectedIndex = i;
                    found = true;
                    break;
                }
            }

            if (!found)
                this.taxComboBox.SelectedIndex = 0;

            found = false;
            for (int i = 0; i < this.priceComboBox.Items.Count; i++)
            {
                if ((int)((Store)this.priceComboBox.Items[i]).Id == HQConnectorConfig.Current.PriceStoreId)
                {
                    this.priceComboBox.SelectedIndex = i;
                    found = true;
                    break;
                }
            }

            if (!found)
                this.priceComboBox.SelectedIndex = 0;

            // Setting both radio buttons ensures one of the CheckedChanged handlers fires and
            // checks its condition, so the checked list's Enabled state and the OK button match
            // the saved mode on first display.
            bool inventoryAllStores = HQConnectorConfig.Current.InventoryAllStores;
            rbAggregateAllStores.Checked = inventoryAllStores;
            rbAggregateSelected.Checked = !inventoryAllStores;
        }

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // The list is cleared first so earlier store ids are not left behind; in all-stores
            // mode it stays empty.
            HQConnectorConfig.Current.InventoryStoreList.Clear();
            HQConnectorConfig.Current.InventoryAllStores = rbAggregateAllStores.Checked;
            if (rbAggregateSelected.Checked)
            {
                foreach (Store store in clbAggregateStores.CheckedItems)
                    HQConnectorConfig.Current.InventoryStoreList.Add((int)store.Id);
            }
            HQConnectorConfig.Current.PriceStoreId = (int)((Store)this.priceComboBox.SelectedItem).Id;
            HQConnectorConfig.Current.TaxStoreId = (int)((Store)this.taxComboBox.SelectedItem).Id;
            HQConnectorConfig.Current.SaveSettings();
        }

        private void ValidateButtonState()
        {
            // OK is allowed only for all stores, or for selected stores with at least one store
            // checked.
            btnOk.Enabled = rbAggregateAllStores.Checked || (rbAggregateSelected.Checked && clbAggregateStores.CheckedItems.Count > 0);
        }

        private void rbAggregateAllStores_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rbAggregateAllStores.Checked)
            {
                clbAggregateStores.Enabled = false;
                ValidateButtonState();
            }
        }

        private void rbAggregateSelected_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rbAggregateSelected.Checked)
            {
                clbAggregateStores.Enabled = true;
                ValidateButtonState();
            }
        }

        /// <summary>
        /// ItemCheck fires before the check state changes, so CheckedIndices still holds the old
        /// state. For example, if stores 0 and 2 are checked and 2 is unchecked, the count is 2 and
        /// OK stays enabled. If only store 2 is checked and it is unchecked, the count is 1 and the
        /// index matches, so OK is disabled.
        /// </summary>
        private void clbAggregateStores_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (e.NewValue == CheckState.Checked)
            {
                btnOk.Enabled = true;
            }
            else
            {
                if ((clbAggregateStores.CheckedIndices.Count == 1) && (clbAggregateStores.CheckedIndices[0] == e.Index))
                    btnOk.Enabled = false;
            }
        }
    }
}
