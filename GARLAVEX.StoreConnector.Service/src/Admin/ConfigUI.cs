/*
 * Loads this machine's order-import settings into a grid of seven channel rows, each with a
 * register list, a cashier list and a stock-depletion check box, and writes them back when OK is
 * pressed. On load, ConfigUI_Load first copies the depletion flags. It then fills every register
 * and cashier list from the entity mapper and preselects the ids stored in MachineConfig.Current,
 * falling back to the first entry. OK stays disabled unless both loads succeed and every combo has
 * a selection. okButton_Click copies all seven rows into MachineConfig.Current and calls
 * SaveSettings, and each check box handler asks for confirmation whenever its box is cleared.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework;

namespace GARLAVEX.StoreConnector.Admin
{
    /// <summary>
    /// Used as a dialog: OK and Cancel carry DialogResult values and are the form's AcceptButton
    /// and CancelButton, so Enter and Esc close it with the matching result once any Click handler
    /// has run.
    /// </summary>
    public class ConfigUI : System.Windows.Forms.Form
    {
        /// <summary>
        /// InitializeComponent never assigns this container, so the null check in Dispose is what
        /// keeps that call from running on null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The header labels channelLabel, registerLabel and cashierLabel sit in columns 0 to 2 of
        /// the grid's top row.
        /// </summary>
        private System.Windows.Forms.Label registerLabel;
        /// <summary>
        /// Every register and cashier combo uses DropDownList style, so the user can only pick one
        /// of the loaded entities and cannot type text.
        /// </summary>
        private System.Windows.Forms.ComboBox posRegisterComboBox;
        private System.Windows.Forms.Label cashierLabel;
        private System.Windows.Forms.ComboBox posCashierComboBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        /// <summary>
        /// Channel labels fill column 0 of rows 1 to 7 in the order POS, Web Store, Phone, Kiosk,
        /// Club, Event, Other, which matches slot indexes 0 to 6 in LoadRegister and LoadCashier.
        /// </summary>
        private System.Windows.Forms.Label posLabel;
        private System.Windows.Forms.Label webStoreLabel;
        private System.Windows.Forms.ComboBox webStoreCashierComboBox;
        private System.Windows.Forms.ComboBox webStoreRegisterComboBox;
        private System.Windows.Forms.ComboBox phoneCashierComboBox;
        private System.Windows.Forms.ComboBox phoneRegisterComboBox;
        private System.Windows.Forms.Label phoneLabel;
        private System.Windows.Forms.Label kioskLabel;
        private System.Windows.Forms.ComboBox kioskCashierComboBox;
        private System.Windows.Forms.ComboBox kioskRegisterComboBox;
        private System.Windows.Forms.Label clubLabel;
        private System.Windows.Forms.ComboBox clubCashierComboBox;
        private System.Windows.Forms.ComboBox clubRegisterComboBox;
        private System.Windows.Forms.Label eventLabel;
        private System.Windows.Forms.ComboBox eventCashierComboBox;
        private System.Windows.Forms.ComboBox eventRegisterComboBox;
        private System.Windows.Forms.Label otherLabel;
        private System.Windows.Forms.ComboBox otherCashierComboBox;
        private System.Windows.Forms.ComboBox otherRegisterComboBox;
        /// <summary>
        /// The deplete check boxes sit in column 3, and each is wired to its own CheckedChanged
        /// handler that confirms when the box is cleared.
        /// </summary>
        private System.Windows.Forms.CheckBox posDepleteCheckBox;
        private System.Windows.Forms.CheckBox webStoreDepleteCheckBox;
        private System.Windows.Forms.CheckBox phoneDepleteCheckBox;
        private System.Windows.Forms.CheckBox kioskDepleteCheckBox;
        private System.Windows.Forms.CheckBox clubDepleteCheckBox;
        private System.Windows.Forms.CheckBox eventDepleteCheckBox;
        private System.Windows.Forms.CheckBox otherDepleteCheckBox;
        private System.Windows.Forms.Label channelLabel;
        /// <summary>
        /// This read-only multiline box above the grid takes its text from the form's resource
        /// file.
        /// </summary>
        private System.Windows.Forms.TextBox infoTextBox;
        /// <summary>
        /// This four-column, eight-row grid places every per-channel control by cell, so the column
        /// and row passed to Controls.Add decide where a control appears, not its Location value.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;


        /// <summary>
        /// Releases the designer container when disposing explicitly; base.Dispose then disposes
        /// the form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, wires the OK click, the seven CheckedChanged handlers and the Load
        /// handler, and places every channel control into tableLayoutPanel1 by column and row.
        /// Layout is suspended during setup so positions are computed once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigUI));
            this.registerLabel = new System.Windows.Forms.Label();
            this.posRegisterComboBox = new System.Windows.Forms.ComboBox();
            this.cashierLabel = new System.Windows.Forms.Label();
            this.posCashierComboBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.posLabel = new System.Windows.Forms.Label();
            this.webStoreLabel = new System.Windows.Forms.Label();
            this.webStoreCashierComboBox = new System.Windows.Forms.ComboBox();
            this.webStoreRegisterComboBox = new System.Windows.Forms.ComboBox();
            this.phoneCashierComboBox = new System.Windows.Forms.ComboBox();
            this.phoneRegisterComboBox = new System.Windows.Forms.ComboBox();
            this.phoneLabel = new System.Windows.Forms.Label();
            this.kioskLabel = new System.Windows.Forms.Label();
            this.kioskCashierComboBox = new System.Windows.Forms.ComboBox();
            this.kioskRegisterComboBox = new System.Windows.Forms.ComboBox();
            this.clubLabel = new System.Windows.Forms.Label();
            this.clubCashierComboBox = new System.Windows.Forms.ComboBox();
            this.clubRegisterComboBox = new System.Windows.Forms.ComboBox();
            this.eventLabel = new System.Windows.Forms.Label();
            this.eventCashierComboBox = new System.Windows.Forms.ComboBox();
            this.eventRegisterComboBox = new System.Windows.Forms.ComboBox();
            this.otherLabel = new System.Windows.Forms.Label();
            this.otherCashierComboBox = new System.Windows.Forms.ComboBox();
            this.otherRegisterComboBox = new System.Windows.Forms.ComboBox();
            this.posDepleteCheckBox = new System.Windows.Forms.CheckBox();
            this.webStoreDepleteCheckBox = new System.Windows.Forms.CheckBox();
            this.phoneDepleteCheckBox = new System.Windows.Forms.CheckBox();
            this.kioskDepleteCheckBox = new System.Windows.Forms.CheckBox();
            this.clubDepleteCheckBox = new System.Windows.Forms.CheckBox();
            this.eventDepleteCheckBox = new System.Windows.Forms.CheckBox();
            this.otherDepleteCheckBox = new System.Windows.Forms.CheckBox();
            this.channelLabel = new System.Windows.Forms.Label();
            this.infoTextBox = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // registerLabel
            // 
            this.registerLabel.AutoSize = true;
            this.registerLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.registerLabel.Location = new System.Drawing.Point(84, 3);
            this.registerLabel.Name = "registerLabel";
            this.registerLabel.Size = new System.Drawing.Size(63, 16);
            this.registerLabel.TabIndex = 0;
            this.registerLabel.Text = "Register";
            // 
            // posRegisterComboBox
            // 
            this.posRegisterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.posRegisterComboBox.FormattingEnabled = true;
            this.posRegisterComboBox.Location = new System.Drawing.Point(84, 26);
            this.posRegisterComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.posRegisterComboBox.Name = "posRegisterComboBox";
            this.posRegisterComboBox.Size = new System.Drawing.Size(200, 24);
            this.posRegisterComboBox.TabIndex = 3;
            // 
            // cashierLabel
            // 
            this.cashierLabel.AutoSize = true;
            this.cashierLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cashierLabel.Location = new System.Drawing.Point(293, 3);
            this.cashierLabel.Name = "cashierLabel";
            this.cashierLabel.Size = new System.Drawing.Size(56, 16);
            this.cashierLabel.TabIndex = 1;
            this.cashierLabel.Text = "Cashier";
            // 
            // posCashierComboBox
            // 
            this.posCashierComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.posCashierComboBox.FormattingEnabled = true;
            this.posCashierComboBox.Location = new System.Drawing.Point(293, 26);
            this.posCashierComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.posCashierComboBox.Name = "posCashierComboBox";
            this.posCashierComboBox.Size = new System.Drawing.Size(200, 24);
            this.posCashierComboBox.TabIndex = 4;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(477, 358);
            this.okButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(87, 28);
            this.okButton.TabIndex = 30;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(570, 358);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(87, 28);
            this.cancelButton.TabIndex = 31;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // posLabel
            // 
            this.posLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.posLabel.AutoSize = true;
            this.posLabel.Location = new System.Drawing.Point(6, 22);
            this.posLabel.Name = "posLabel";
            this.posLabel.Size = new System.Drawing.Size(32, 32);
            this.posLabel.TabIndex = 2;
            this.posLabel.Text = "POS";
            this.posLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // webStoreLabel
            // 
            this.webStoreLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.webStoreLabel.AutoSize = true;
            this.webStoreLabel.Location = new System.Drawing.Point(6, 57);
            this.webStoreLabel.Name = "webStoreLabel";
            this.webStoreLabel.Size = new System.Drawing.Size(69, 32);
            this.webStoreLabel.TabIndex = 6;
            this.webStoreLabel.Text = "Web Store";
            this.webStoreLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // webStoreCashierComboBox
            // 
            this.webStoreCashierComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.webStoreCashierComboBox.FormattingEnabled = true;
            this.webStoreCashierComboBox.Location = new System.Drawing.Point(293, 61);
            this.webStoreCashierComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.webStoreCashierComboBox.Name = "webStoreCashierComboBox";
            this.webStoreCashierComboBox.Size = new System.Drawing.Size(200, 24);
            this.webStoreCashierComboBox.TabIndex = 8;
            // 
            // webStoreRegisterComboBox
            // 
            this.webStoreRegisterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.webStoreRegisterComboBox.FormattingEnabled = true;
            this.webStoreRegisterComboBox.Location = new System.Drawing.Point(84, 61);
            this.webStoreRegisterComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.webStoreRegisterComboBox.Name = "webStoreRegisterComboBox";
            this.webStoreRegisterComboBox.Size = new System.Drawing.Size(200, 24);
            this.webStoreRegisterComboBox.TabIndex = 7;
            // 
            // phoneCashierComboBox
            // 
            this.phoneCashierComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.phoneCashierComboBox.FormattingEnabled = true;
            this.phoneCashierComboBox.Location = new System.Drawing.Point(293, 96);
            this.phoneCashierComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.phoneCashierComboBox.Name = "phoneCashierComboBox";
            this.phoneCashierComboBox.Size = new System.Drawing.Size(200, 24);
            this.phoneCashierComboBox.TabIndex = 12;
            // 
            // phoneRegisterComboBox
            // 
            this.phoneRegisterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.phoneRegisterComboBox.FormattingEnabled = true;
            this.phoneRegisterComboBox.Location = new System.Drawing.Point(84, 96);
            this.phoneRegisterComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.phoneRegisterComboBox.Name = "phoneRegisterComboBox";
            this.phoneRegisterComboBox.Size = new System.Drawing.Size(200, 24);
            this.phoneRegisterComboBox.TabIndex = 11;
            // 
            // phoneLabel
            // 
            this.phoneLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.phoneLabel.AutoSize = true;
            this.phoneLabel.Location = new System.Drawing.Point(6, 92);
            this.phoneLabel.Name = "phoneLabel";
            this.phoneLabel.Size = new System.Drawing.Size(43, 32);
            this.phoneLabel.TabIndex = 10;
            this.phoneLabel.Text = "Phone";
            this.phoneLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // kioskLabel
            // 
            this.kioskLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.kioskLabel.AutoSize = true;
            this.kioskLabel.Location = new System.Drawing.Point(6, 127);
            this.kioskLabel.Name = "kioskLabel";
            this.kioskLabel.Size = new System.Drawing.Size(37, 29);
            this.kioskLabel.TabIndex = 14;
            this.kioskLabel.Text = "Kiosk";
            this.kioskLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // kioskCashierComboBox
            // 
            this.kioskCashierComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.kioskCashierComboBox.FormattingEnabled = true;
            this.kioskCashierComboBox.Location = new System.Drawing.Point(293, 131);
            this.kioskCashierComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.kioskCashierComboBox.Name = "kioskCashierComboBox";
            this.kioskCashierComboBox.Size = new System.Drawing.Size(200, 24);
            this.kioskCashierComboBox.TabIndex = 16;
            // 
            // kioskRegisterComboBox
            // 
            this.kioskRegisterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.kioskRegisterComboBox.FormattingEnabled = true;
            this.kioskRegisterComboBox.Location = new System.Drawing.Point(84, 131);
            this.kioskRegisterComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.kioskRegisterComboBox.Name = "kioskRegisterComboBox";
            this.kioskRegisterComboBox.Size = new System.Drawing.Size(200, 24);
            this.kioskRegisterComboBox.TabIndex = 15;
            // 
            // clubLabel
            // 
            this.clubLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.clubLabel.AutoSize = true;
            this.clubLabel.Location = new System.Drawing.Point(6, 159);
            this.clubLabel.Name = "clubLabel";
            this.clubLabel.Size = new System.Drawing.Size(33, 29);
            this.clubLabel.TabIndex = 18;
            this.clubLabel.Text = "Club";
            this.clubLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // clubCashierComboBox
            // 
            this.clubCashierComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.clubCashierComboBox.FormattingEnabled = true;
            this.clubCashierComboBox.Location = new System.Drawing.Point(293, 163);
            this.clubCashierComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.clubCashierComboBox.Name = "clubCashierComboBox";
            this.clubCashierComboBox.Size = new System.Drawing.Size(200, 24);
            this.clubCashierComboBox.TabIndex = 20;
            // 
            // clubRegisterComboBox
            // 
            this.clubRegisterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.clubRegisterComboBox.FormattingEnabled = true;
            this.clubRegisterComboBox.Location = new System.Drawing.Point(84, 163);
            this.clubRegisterComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.clubRegisterComboBox.Name = "clubRegisterComboBox";
            this.clubRegisterComboBox.Size = new System.Drawing.Size(200, 24);
            this.clubRegisterComboBox.TabIndex = 19;
            // 
            // eventLabel
            // 
            this.eventLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.eventLabel.AutoSize = true;
            this.eventLabel.Location = new System.Drawing.Point(6, 191);
            this.eventLabel.Name = "eventLabel";
            this.eventLabel.Size = new System.Drawing.Size(39, 29);
            this.eventLabel.TabIndex = 22;
            this.eventLabel.Text = "Event";
            this.eventLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // eventCashierComboBox
            // 
            this.eventCashierComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eventCashierComboBox.FormattingEnabled = true;
            this.eventCashierComboBox.Location = new System.Drawing.Point(293, 195);
            this.eventCashierComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.eventCashierComboBox.Name = "eventCashierComboBox";
            this.eventCashierComboBox.Size = new System.Drawing.Size(200, 24);
            this.eventCashierComboBox.TabIndex = 24;
            // 
            // eventRegisterComboBox
            // 
            this.eventRegisterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eventRegisterComboBox.FormattingEnabled = true;
            this.eventRegisterComboBox.Location = new System.Drawing.Point(84, 195);
            this.eventRegisterComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.eventRegisterComboBox.Name = "eventRegisterComboBox";
            this.eventRegisterComboBox.Size = new System.Drawing.Size(200, 24);
            this.eventRegisterComboBox.TabIndex = 23;
            // 
            // otherLabel
            // 
            this.otherLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.otherLabel.AutoSize = true;
            this.otherLabel.Location = new System.Drawing.Point(6, 223);
            this.otherLabel.Name = "otherLabel";
            this.otherLabel.Size = new System.Drawing.Size(40, 41);
            this.otherLabel.TabIndex = 26;
            this.otherLabel.Text = "Other";
            this.otherLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // otherCashierComboBox
            // 
            this.otherCashierComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.otherCashierComboBox.FormattingEnabled = true;
            this.otherCashierComboBox.Location = new System.Drawing.Point(293, 227);
            this.otherCashierComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.otherCashierComboBox.Name = "otherCashierComboBox";
            this.otherCashierComboBox.Size = new System.Drawing.Size(200, 24);
            this.otherCashierComboBox.TabIndex = 28;
            // 
            // otherRegisterComboBox
            // 
            this.otherRegisterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.otherRegisterComboBox.FormattingEnabled = true;
            this.otherRegisterComboBox.Location = new System.Drawing.Point(84, 227);
            this.otherRegisterComboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.otherRegisterComboBox.Name = "otherRegisterComboBox";
            this.otherRegisterComboBox.Size = new System.Drawing.Size(200, 24);
            this.otherRegisterComboBox.TabIndex = 27;
            // 
            // posDepleteCheckBox
            // 
            this.posDepleteCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.posDepleteCheckBox.AutoSize = true;
            this.posDepleteCheckBox.Location = new System.Drawing.Point(502, 25);
            this.posDepleteCheckBox.Name = "posDepleteCheckBox";
            this.posDepleteCheckBox.Size = new System.Drawing.Size(133, 26);
            this.posDepleteCheckBox.TabIndex = 5;
            this.posDepleteCheckBox.Text = "Deplete Inventory?";
            this.posDepleteCheckBox.UseVisualStyleBackColor = true;
            this.posDepleteCheckBox.CheckedChanged += new System.EventHandler(this.posDepleteCheckBox_CheckedChanged);
            // 
            // webStoreDepleteCheckBox
            // 
            this.webStoreDepleteCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.webStoreDepleteCheckBox.AutoSize = true;
            this.webStoreDepleteCheckBox.Location = new System.Drawing.Point(502, 60);
            this.webStoreDepleteCheckBox.Name = "webStoreDepleteCheckBox";
            this.webStoreDepleteCheckBox.Size = new System.Drawing.Size(133, 26);
            this.webStoreDepleteCheckBox.TabIndex = 9;
            this.webStoreDepleteCheckBox.Text = "Deplete Inventory?";
            this.webStoreDepleteCheckBox.UseVisualStyleBackColor = true;
            this.webStoreDepleteCheckBox.CheckedChanged += new System.EventHandler(this.webStoreDepleteCheckBox_CheckedChanged);
            // 
            // phoneDepleteCheckBox
            // 
            this.phoneDepleteCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.phoneDepleteCheckBox.AutoSize = true;
            this.phoneDepleteCheckBox.Location = new System.Drawing.Point(502, 95);
            this.phoneDepleteCheckBox.Name = "phoneDepleteCheckBox";
            this.phoneDepleteCheckBox.Size = new System.Drawing.Size(133, 26);
            this.phoneDepleteCheckBox.TabIndex = 13;
            this.phoneDepleteCheckBox.Text = "Deplete Inventory?";
            this.phoneDepleteCheckBox.UseVisualStyleBackColor = true;
            this.phoneDepleteCheckBox.CheckedChanged += new System.EventHandler(this.phoneDepleteCheckBox_CheckedChanged);
            // 
            // kioskDepleteCheckBox
            // 
            this.kioskDepleteCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.kioskDepleteCheckBox.AutoSize = true;
            this.kioskDepleteCheckBox.Location = new System.Drawing.Point(502, 130);
            this.kioskDepleteCheckBox.Name = "kioskDepleteCheckBox";
            this.kioskDepleteCheckBox.Size = new System.Drawing.Size(133, 23);
            this.kioskDepleteCheckBox.TabIndex = 17;
            this.kioskDepleteCheckBox.Text = "Deplete Inventory?";
            this.kioskDepleteCheckBox.UseVisualStyleBackColor = true;
            this.kioskDepleteCheckBox.CheckedChanged += new System.EventHandler(this.kioskDepleteCheckBox_CheckedChanged);
            // 
            // clubDepleteCheckBox
            // 
            this.clubDepleteCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.clubDepleteCheckBox.AutoSize = true;
            this.clubDepleteCheckBox.Location = new System.Drawing.Point(502, 162);
            this.clubDepleteCheckBox.Name = "clubDepleteCheckBox";
            this.clubDepleteCheckBox.Size = new System.Drawing.Size(133, 23);
            this.clubDepleteCheckBox.TabIndex = 21;
            this.clubDepleteCheckBox.Text = "Deplete Inventory?";
            this.clubDepleteCheckBox.UseVisualStyleBackColor = true;
            this.clubDepleteCheckBox.CheckedChanged += new System.EventHandler(this.clubDepleteCheckBox_CheckedChanged);
            // 
            // eventDepleteCheckBox
            // 
            this.eventDepleteCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.eventDepleteCheckBox.AutoSize = true;
            this.eventDepleteCheckBox.Location = new System.Drawing.Point(502, 194);
            this.eventDepleteCheckBox.Name = "eventDepleteCheckBox";
            this.eventDepleteCheckBox.Size = new System.Drawing.Size(133, 23);
            this.eventDepleteCheckBox.TabIndex = 25;
            this.eventDepleteCheckBox.Text = "Deplete Inventory?";
            this.eventDepleteCheckBox.UseVisualStyleBackColor = true;
            this.eventDepleteCheckBox.CheckedChanged += new System.EventHandler(this.eventDepleteCheckBox_CheckedChanged);
            // 
            // otherDepleteCheckBox
            // 
            this.otherDepleteCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.otherDepleteCheckBox.AutoSize = true;
            this.otherDepleteCheckBox.Location = new System.Drawing.Point(502, 226);
            this.otherDepleteCheckBox.Name = "otherDepleteCheckBox";
            this.otherDepleteCheckBox.Size = new System.Drawing.Size(133, 35);
            this.otherDepleteCheckBox.TabIndex = 29;
            this.otherDepleteCheckBox.Text = "Deplete Inventory?";
            this.otherDepleteCheckBox.UseVisualStyleBackColor = true;
            this.otherDepleteCheckBox.CheckedChanged += new System.EventHandler(this.otherDepleteCheckBox_CheckedChanged);
            // 
            // channelLabel
            // 
            this.channelLabel.AutoSize = true;
            this.channelLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.channelLabel.Location = new System.Drawing.Point(6, 3);
            this.channelLabel.Name = "channelLabel";
            this.channelLabel.Size = new System.Drawing.Size(59, 16);
            this.channelLabel.TabIndex = 32;
            this.channelLabel.Text = "Channel";
            // 
            // infoTextBox
            // 
            this.infoTextBox.Location = new System.Drawing.Point(12, 12);
            this.infoTextBox.Multiline = true;
            this.infoTextBox.Name = "infoTextBox";
            this.infoTextBox.ReadOnly = true;
            this.infoTextBox.Size = new System.Drawing.Size(644, 59);
            this.infoTextBox.TabIndex = 33;
            this.infoTextBox.Text = resources.GetString("infoTextBox.Text");
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.OutsetPartial;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.posLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.posRegisterComboBox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.channelLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.posCashierComboBox, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.cashierLabel, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.otherDepleteCheckBox, 3, 7);
            this.tableLayoutPanel1.Controls.Add(this.registerLabel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.posDepleteCheckBox, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.otherCashierComboBox, 2, 7);
            this.tableLayoutPanel1.Controls.Add(this.otherLabel, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.otherRegisterComboBox, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.eventDepleteCheckBox, 3, 6);
            this.tableLayoutPanel1.Controls.Add(this.webStoreDepleteCheckBox, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.clubDepleteCheckBox, 3, 5);
            this.tableLayoutPanel1.Controls.Add(this.webStoreCashierComboBox, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.kioskDepleteCheckBox, 3, 4);
            this.tableLayoutPanel1.Controls.Add(this.eventCashierComboBox, 2, 6);
            this.tableLayoutPanel1.Controls.Add(this.eventLabel, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.eventRegisterComboBox, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.webStoreRegisterComboBox, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.phoneLabel, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.phoneRegisterComboBox, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.phoneCashierComboBox, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.clubCashierComboBox, 2, 5);
            this.tableLayoutPanel1.Controls.Add(this.clubLabel, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.clubRegisterComboBox, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.phoneDepleteCheckBox, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.kioskLabel, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.kioskRegisterComboBox, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.kioskCashierComboBox, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.webStoreLabel, 0, 2);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(15, 77);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 8;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(641, 267);
            this.tableLayoutPanel1.TabIndex = 34;
            // 
            // ConfigUI
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(669, 399);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.infoTextBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Font = new System.Drawing.Font("Tahoma", 9.75F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ConfigUI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Order Import Settings";
            this.Load += new System.EventHandler(this.ConfigUI_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Only builds the controls; ConfigUI_Load does the data loading, so nothing reads
        /// MachineConfig or the entity mapper until the form loads.
        /// </summary>
        public ConfigUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills all seven register combos with the same Register objects and preselects each
        /// channel's stored register. Returns false when the list is null, when a combo is left
        /// without a selection, or when loading throws, in which case an error box is shown first.
        /// </summary>
        private bool LoadRegister()
        {
            bool loaded = true;
            try
            {
                // Slot i holds the register whose Id equals MachineConfig.Current.RegisterId[i];
                // the selection code below maps slots 0 to 6 to POS, Web Store, Phone, Kiosk,
                // Club, Event and Other.
                Register[] selectedRegisters = new Register[7];
                // Fetches every register through the entity mapper, passing "Number" to GetAll;
                // the order of this list is the order shown in every register combo.
                ArrayList list = ((VSFFactory)BusinessRegistry.Factory).CreateEntity<Register>().EntityMapper.GetAll("Number");
                // A null list ends the method without the error box the catch block shows, leaving
                // all register combos empty.
                if (list == null)
                {
                    return false;
                }

                int i, j;
                foreach (Register reg in list)
                {
                    // Each register is tested against all seven stored ids, so one register can
                    // fill several slots, and if two registers shared an Id the later one in the
                    // list would win. Example: stored ids 3, 3, 5 for the first three slots, with
                    // registers 3 and 5 in the list, put register 3 in slots 0 and 1 and register
                    // 5 in slot 2.
                    for (i = 0; i < 7; i++)
                    {
                        j = MachineConfig.Current.RegisterId[i];
                        if (reg.Id == j) selectedRegisters[i] = reg;
                    }

                    // The same object goes into all seven combos, so setting SelectedItem to a
                    // slot's instance below finds it in whichever list it is assigned to.
                    posRegisterComboBox.Items.Add(reg);
                    webStoreRegisterComboBox.Items.Add(reg);
                    phoneRegisterComboBox.Items.Add(reg);
                    kioskRegisterComboBox.Items.Add(reg);
                    clubRegisterComboBox.Items.Add(reg);
                    eventRegisterComboBox.Items.Add(reg);
                    otherRegisterComboBox.Items.Add(reg);
                }

                // Each channel takes its stored register, falls back to the first list entry when
                // the stored id matched nothing, and clears loaded only when the list is empty;
                // the six blocks below follow the same rule.
                if (selectedRegisters[0] != null)
                {
                    posRegisterComboBox.SelectedItem = selectedRegisters[0];
                }
                else if (posRegisterComboBox.Items.Count > 0)
                {
                    posRegisterComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedRegisters[1] != null)
                {
                    webStoreRegisterComboBox.SelectedItem = selectedRegisters[1];
                }
                else if (webStoreRegisterComboBox.Items.Count > 0)
                {
                    webStoreRegisterComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedRegisters[2] != null)
                {
                    phoneRegisterComboBox.SelectedItem = selectedRegisters[2];
                }
                else if (phoneRegisterComboBox.Items.Count > 0)
                {
                    phoneRegisterComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedRegisters[3] != null)
                {
                    kioskRegisterComboBox.SelectedItem = selectedRegisters[3];
                }
                else if (kioskRegisterComboBox.Items.Count > 0)
                {
                    kioskRegisterComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedRegisters[4] != null)
                {
                    clubRegisterComboBox.SelectedItem = selectedRegisters[4];
                }
                else if (clubRegisterComboBox.Items.Count > 0)
                {
                    clubRegisterComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedRegisters[5] != null)
                {
                    eventRegisterComboBox.SelectedItem = selectedRegisters[5];
                }
                else if (eventRegisterComboBox.Items.Count > 0)
                {
                    eventRegisterComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedRegisters[6] != null)
                {
                    otherRegisterComboBox.SelectedItem = selectedRegisters[6];
                }
                else if (otherRegisterComboBox.Items.Count > 0)
                {
                    otherRegisterComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the mapper or the config lands here and turns OK off through
                // the false result; the combos may be left partly filled.
                MessageBox.Show(this, string.Format("Error loading register list: {0}", ex.Message), "Store Connector", MessageBoxButtons.OK, MessageBoxIcon.Error);
                loaded = false;
            }

            return loaded;

        }

        /// <summary>
        /// Does for cashiers what LoadRegister does for registers, reading
        /// MachineConfig.Current.CashierId and calling GetAll with no argument, and returns false
        /// in the same cases.
        /// </summary>
        private bool LoadCashier()
        {
            bool loaded = true;
            try
            {
                // Slots follow the same channel order as in LoadRegister, from POS at 0 to Other
                // at 6.
                Cashier[] selectedCashiers = new Cashier[7];
                ArrayList list = ((VSFFactory)BusinessRegistry.Factory).CreateEntity<Cashier>().EntityMapper.GetAll();
                if (list == null)
                {
                    return false;
                }

                int i, j;
                foreach (Cashier cashier in list)
                {
                    // As with registers, every cashier is matched against all seven stored ids,
                    // and a later cashier with an equal Id replaces an earlier match.
                    for (i = 0; i < 7; i++)
                    {
                        j = MachineConfig.Current.CashierId[i];
                        if (cashier.Id == j) selectedCashiers[i] = cashier;
                    }

                    posCashierComboBox.Items.Add(cashier);
                    webStoreCashierComboBox.Items.Add(cashier);
                    phoneCashierComboBox.Items.Add(cashier);
                    kioskCashierComboBox.Items.Add(cashier);
                    clubCashierComboBox.Items.Add(cashier);
                    eventCashierComboBox.Items.Add(cashier);
                    otherCashierComboBox.Items.Add(cashier);
                }

                // Same fallback as for registers: the stored cashier, else the first entry, else
                // loaded becomes false because the list is empty.
                if (selectedCashiers[0] != null)
                {
                    posCashierComboBox.SelectedItem = selectedCashiers[0];
                }
                else if (posCashierComboBox.Items.Count > 0)
                {
                    posCashierComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedCashiers[1] != null)
                {
                    webStoreCashierComboBox.SelectedItem = selectedCashiers[1];
                }
                else if (webStoreCashierComboBox.Items.Count > 0)
                {
                    webStoreCashierComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedCashiers[2] != null)
                {
                    phoneCashierComboBox.SelectedItem = selectedCashiers[2];
                }
                else if (phoneCashierComboBox.Items.Count > 0)
                {
                    phoneCashierComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedCashiers[3] != null)
                {
                    kioskCashierComboBox.SelectedItem = selectedCashiers[3];
                }
                else if (kioskCashierComboBox.Items.Count > 0)
                {
                    kioskCashierComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedCashiers[4] != null)
                {
                    clubCashierComboBox.SelectedItem = selectedCashiers[4];
                }
                else if (clubCashierComboBox.Items.Count > 0)
                {
                    clubCashierComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedCashiers[5] != null)
                {
                    eventCashierComboBox.SelectedItem = selectedCashiers[5];
                }
                else if (eventCashierComboBox.Items.Count > 0)
                {
                    eventCashierComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }

                if (selectedCashiers[6] != null)
                {
                    otherCashierComboBox.SelectedItem = selectedCashiers[6];
                }
                else if (otherCashierComboBox.Items.Count > 0)
                {
                    otherCashierComboBox.SelectedIndex = 0;
                }
                else
                {
                    loaded = false;
                }
            }
            catch (System.Exception ex)
            {
                // Reports the failure and returns false, which keeps OK disabled.
                MessageBox.Show(this, string.Format("Error loading cashier list: {0}", ex.Message), "Store Connector", MessageBoxButtons.OK, MessageBoxIcon.Error);
                loaded = false;
            }

            return loaded;
        }
        /// <summary>
        /// Copies the seven depletion flags into the check boxes. A box raises CheckedChanged only
        /// when its value changes. A box starts unchecked, so a stored false raises nothing, and a
        /// stored true raises the event with Checked true, which the handlers ignore; loading
        /// therefore never prompts.
        /// </summary>
        private void LoadDepletion()
        {
            posDepleteCheckBox.Checked = MachineConfig.Current.PosDepleteInventory;
            webStoreDepleteCheckBox.Checked = MachineConfig.Current.WebStoreDepleteInventory;
            phoneDepleteCheckBox.Checked = MachineConfig.Current.PhoneDepleteInventory;
            kioskDepleteCheckBox.Checked = MachineConfig.Current.KioskDepleteInventory;
            clubDepleteCheckBox.Checked = MachineConfig.Current.ClubDepleteInventory;
            eventDepleteCheckBox.Checked = MachineConfig.Current.EventDepleteInventory;
            otherDepleteCheckBox.Checked = MachineConfig.Current.OtherDepleteInventory;
        }

        /// <summary>
        /// Depletion flags are set first, then the register and cashier lists are loaded, and OK is
        /// enabled only if both loads succeed.
        /// </summary>
        private void ConfigUI_Load(object sender, System.EventArgs e)
        {
            LoadDepletion();

            bool loaded = LoadRegister();
            // LoadCashier runs even when LoadRegister failed, so both lists are filled as far as
            // possible; loaded stays true only when both calls return true.
            loaded = (!LoadCashier()) ? false : loaded;
            // Keeping OK disabled unless every combo has a selection stops okButton_Click from
            // reading Id from an empty SelectedItem.
            okButton.Enabled = loaded;
            // Starts keyboard focus on the first channel's register list.
            posRegisterComboBox.Focus();
        }

        /// <summary>
        /// Writes each channel's register Id, cashier Id and depletion flag into the per-channel
        /// properties of MachineConfig.Current, then calls SaveSettings. The button's DialogResult
        /// of OK closes the form after this returns. Each combo must have a selection here, which
        /// ConfigUI_Load ensures by enabling OK only after both loads succeed.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            //save the pos config
            MachineConfig.Current.PosRegisterId = (int)((Register)posRegisterComboBox.SelectedItem).Id;
            MachineConfig.Current.PosCashierId = (int)((Cashier)posCashierComboBox.SelectedItem).Id;
            MachineConfig.Current.PosDepleteInventory = posDepleteCheckBox.Checked;

            //save webStore
            MachineConfig.Current.WebStoreRegisterId = (int)((Register)webStoreRegisterComboBox.SelectedItem).Id;
            MachineConfig.Current.WebStoreCashierId = (int)((Cashier)webStoreCashierComboBox.SelectedItem).Id;
            MachineConfig.Current.WebStoreDepleteInventory = webStoreDepleteCheckBox.Checked;

            //save Phone
            MachineConfig.Current.PhoneRegisterId = (int)((Register)phoneRegisterComboBox.SelectedItem).Id;
            MachineConfig.Current.PhoneCashierId = (int)((Cashier)phoneCashierComboBox.SelectedItem).Id;
            MachineConfig.Current.PhoneDepleteInventory = phoneDepleteCheckBox.Checked;

            //save Kiosk
            MachineConfig.Current.KioskRegisterId = (int)((Register)kioskRegisterComboBox.SelectedItem).Id;
            MachineConfig.Current.KioskCashierId = (int)((Cashier)kioskCashierComboBox.SelectedItem).Id;
            MachineConfig.Current.KioskDepleteInventory = kioskDepleteCheckBox.Checked;

            //save Club
            MachineConfig.Current.ClubRegisterId = (int)((Register)clubRegisterComboBox.SelectedItem).Id;
            MachineConfig.Current.ClubCashierId = (int)((Cashier)clubCashierComboBox.SelectedItem).Id;
            MachineConfig.Current.ClubDepleteInventory = clubDepleteCheckBox.Checked;

            //save Event
            MachineConfig.Current.EventRegisterId = (int)((Register)eventRegisterComboBox.SelectedItem).Id;
            MachineConfig.Current.EventCashierId = (int)((Cashier)eventCashierComboBox.SelectedItem).Id;
            MachineConfig.Current.EventDepleteInventory = eventDepleteCheckBox.Checked;

            //save Other
            MachineConfig.Current.OtherRegisterId = (int)((Register)otherRegisterComboBox.SelectedItem).Id;
            MachineConfig.Current.OtherCashierId = (int)((Cashier)otherCashierComboBox.SelectedItem).Id;
            MachineConfig.Current.OtherDepleteInventory = otherDepleteCheckBox.Checked;

           // Cancel never reaches this handler, so nothing is written to MachineConfig.Current and
           // nothing is saved.
           MachineConfig.Current.SaveSettings();
        }

        /// <summary>
        /// Prompts only when the box becomes unchecked. Answering No re-checks the box, which
        /// raises CheckedChanged again with Checked true, so the handler exits without a second
        /// prompt. Checking the box never prompts.
        /// </summary>
        private void posDepleteCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if(!posDepleteCheckBox.Checked)
            {
                DialogResult result;
                result = MessageBox.Show(this, "This will prevent BeldaVex from depleting inventory when processing sales orders for the POS channel." + Environment.NewLine + Environment.NewLine + "Are you sure you do not want to deplete inventory?", "BeldaVex Sales Order Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                // Only an explicit No restores the check; Yes leaves the box cleared for
                // okButton_Click to save.
                if(result == DialogResult.No) posDepleteCheckBox.Checked = true;
            }
        }

        /// <summary>
        /// Same confirm-on-clear rule as the POS handler, applied to the Web Store row.
        /// </summary>
        private void webStoreDepleteCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if(!webStoreDepleteCheckBox.Checked)
            {
                DialogResult result;
                result = MessageBox.Show(this, "This will prevent BeldaVex from depleting inventory when processing sales orders for the Web Store channel." + Environment.NewLine + Environment.NewLine + "Are you sure you do not want to deplete inventory?", "BeldaVex Sales Order Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if(result == DialogResult.No) webStoreDepleteCheckBox.Checked = true;
            }
        }

        /// <summary>
        /// Same confirm-on-clear rule, applied to the Phone row.
        /// </summary>
        private void phoneDepleteCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if(!phoneDepleteCheckBox.Checked)
            {
                DialogResult result;
                result = MessageBox.Show(this, "This will prevent BeldaVex from depleting inventory when processing sales orders for the Phone channel." + Environment.NewLine + Environment.NewLine + "Are you sure you do not want to deplete inventory?", "BeldaVex Sales Order Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if(result == DialogResult.No) phoneDepleteCheckBox.Checked = true;
            }
        }

        /// <summary>
        /// Same confirm-on-clear rule, applied to the Kiosk row.
        /// </summary>
        private void kioskDepleteCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if(!kioskDepleteCheckBox.Checked)
            {
                DialogResult result;
                result = MessageBox.Show(this, "This will prevent BeldaVex from depleting inventory when processing sales orders for the Kiosk channel." + Environment.NewLine + Environment.NewLine + "Are you sure you do not want to deplete inventory?", "BeldaVex Sales Order Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if(result == DialogResult.No) kioskDepleteCheckBox.Checked = true;
            }
        }

        /// <summary>
        /// Same confirm-on-clear rule, applied to the Club row.
        /// </summary>
        private void clubDepleteCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if(!clubDepleteCheckBox.Checked)
            {
                DialogResult result;
                result = MessageBox.Show(this, "This will prevent BeldaVex from depleting inventory when processing sales orders for the Club channel." + Environment.NewLine + Environment.NewLine + "Are you sure you do not want to deplete inventory?", "BeldaVex Sales Order Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if(result == DialogResult.No) clubDepleteCheckBox.Checked = true;
            }
        }

        /// <summary>
        /// Same confirm-on-clear rule, applied to the Event row.
        /// </summary>
        private void eventDepleteCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if(!eventDepleteCheckBox.Checked)
            {
                DialogResult result;
                result = MessageBox.Show(this, "This will prevent BeldaVex from depleting inventory when processing sales orders for the Event channel." + Environment.NewLine + Environment.NewLine + "Are you sure you do not want to deplete inventory?", "BeldaVex Sales Order Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if(result == DialogResult.No) eventDepleteCheckBox.Checked = true;
            }
        }

        /// <summary>
        /// Same confirm-on-clear rule, applied to the Other row; the seven handlers differ only in
        /// the check box and the channel name in the message.
        /// </summary>
        private void otherDepleteCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if(!otherDepleteCheckBox.Checked)
            {
                DialogResult result;
                result = MessageBox.Show(this, "This will prevent BeldaVex from depleting inventory when processing sales orders for the Other channel." + Environment.NewLine + Environment.NewLine + "Are you sure you do not want to deplete inventory?", "BeldaVex Sales Order Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if(result == DialogResult.No) otherDepleteCheckBox.Checked = true;
            }
        }
    }
}
