namespace GARLAVEX.LogViewer
{
    partial class OptionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.hierarchyLabel = new System.Windows.Forms.Label();
            this.order1ComboBox = new System.Windows.Forms.ComboBox();
            this.order2ComboBox = new System.Windows.Forms.ComboBox();
            this.order3ComboBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // hierarchyLabel
            // 
            this.hierarchyLabel.AutoSize = true;
            this.hierarchyLabel.Location = new System.Drawing.Point(12, 9);
            this.hierarchyLabel.Name = "hierarchyLabel";
            this.hierarchyLabel.Size = new System.Drawing.Size(52, 13);
            this.hierarchyLabel.TabIndex = 0;
            this.hierarchyLabel.Text = "Hierarchy";
            // 
            // order1ComboBox
            // 
            this.order1ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.order1ComboBox.FormattingEnabled = true;
            this.order1ComboBox.Location = new System.Drawing.Point(28, 25);
            this.order1ComboBox.Name = "order1ComboBox";
            this.order1ComboBox.Size = new System.Drawing.Size(121, 21);
            this.order1ComboBox.TabIndex = 1;
            this.order1ComboBox.SelectedIndexChanged += new System.EventHandler(this.order1ComboBox_SelectedIndexChanged);
            // 
            // order2ComboBox
            // 
            this.order2ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.order2ComboBox.FormattingEnabled = true;
            this.order2ComboBox.Location = new System.Drawing.Point(47, 52);
            this.order2ComboBox.Name = "order2ComboBox";
            this.order2ComboBox.Size = new System.Drawing.Size(121, 21);
            this.order2ComboBox.TabIndex = 2;
            this.order2ComboBox.SelectedIndexChanged += new System.EventHandler(this.order2ComboBox_SelectedIndexChanged);
            // 
            // order3ComboBox
            // 
            this.order3ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.order3ComboBox.FormattingEnabled = true;
            this.order3ComboBox.Location = new System.Drawing.Point(65, 79);
            this.order3ComboBox.Name = "order3ComboBox";
            this.order3ComboBox.Size = new System.Drawing.Size(121, 21);
            this.order3ComboBox.TabIndex = 3;
            this.order3ComboBox.SelectedIndexChanged += new System.EventHandler(this.order3ComboBox_SelectedIndexChanged);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(47, 154);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(128, 154);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(258, 199);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.order3ComboBox);
            this.Controls.Add(this.order2ComboBox);
            this.Controls.Add(this.order1ComboBox);
            this.Controls.Add(this.hierarchyLabel);
            this.Name = "OptionsForm";
            this.Text = "Options";
            this.Load += new System.EventHandler(this.OptionsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label hierarchyLabel;
        private System.Windows.Forms.ComboBox order1ComboBox;
        private System.Windows.Forms.ComboBox order2ComboBox;
        private System.Windows.Forms.ComboBox order3ComboBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
