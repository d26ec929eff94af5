/*
 * A desktop window that watches and controls a broker service running on this machine, talking to
 * it over .NET Remoting on the loopback address. The constructor opens a TCP channel with a server
 * side so the broker can call back into this process. A five-second timer polls the service status
 * and refreshes the labels and menus only when that status changes or a refresh is forced. Every
 * broker command goes through GetServiceBroker, which caches one proxy, subscribes to its events
 * and shows its own message when it returns null. Event callbacks arrive on remoting threads and
 * are moved to the UI thread before they touch any control.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.ServiceProcess;
using System.Timers;
using System.Windows.Forms;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.StoreConnector.Admin
{
	/// <summary>
	/// Status labels and menu enablement are set only by RefreshStatus, SetStoppedState and
	/// SetUnknownState. The designer leaves both toolbar buttons and every broker command except
	/// Options disabled until a refresh enables them.
	/// </summary>
	public class BrokerStatus : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem mnuFileExit;
		private System.Windows.Forms.MenuItem mnuBrokerStartService;
		private System.Windows.Forms.MenuItem mnuBrokerStopService;
		private System.Windows.Forms.MenuItem mnuBrokerInitialize;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBarButton tbStartService;
		private System.Windows.Forms.ToolBarButton tbStopService;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label tbBrokerId;
		private System.Windows.Forms.Label tbBrokerState;
		private System.Windows.Forms.Label tbSiteKey;
		private System.Windows.Forms.Label tbHeartbeat;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.ListView notificationList;
		private System.Windows.Forms.ColumnHeader Class;
		private System.Windows.Forms.ColumnHeader Time;
		private System.Windows.Forms.ColumnHeader Event;
		private System.Windows.Forms.Label tbLastCheckin;
		private System.Windows.Forms.Label label7;
		private System.Timers.Timer timer1;
		private System.ServiceProcess.ServiceController serviceController;
		private System.Windows.Forms.MenuItem mnuBrokerConnectNow;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem mnuInitializeEntity;
		private System.Windows.Forms.MenuItem menuCustomerInitialize;
		private System.Windows.Forms.MenuItem menuDiscountInitialize;
		private System.Windows.Forms.MenuItem menuMembershipInitialize;
		private System.Windows.Forms.MenuItem menuProductInitialize;
		private System.Windows.Forms.MenuItem menuSalesOrderInitialize;
		private System.Windows.Forms.MenuItem menuShippingServices;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuSettings;
		private System.Windows.Forms.MenuItem mnuSleepMode;
		private System.Windows.Forms.MenuItem mnuEnterSleepMode;
		private System.Windows.Forms.MenuItem mnuExitSleepMode;
		private System.Windows.Forms.MenuItem menuInventory;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem mnuBrokerOptions;
		private System.Windows.Forms.MenuItem mnuBrokerStatus;
		private System.Windows.Forms.MenuItem mnuSyncCounters;
		private System.Windows.Forms.MenuItem mnuEntityCounts;
		private System.Windows.Forms.MenuItem mnuSyncStatus;
		private System.Windows.Forms.MenuItem menuCategoriesInitialize;

		/// <summary>
		/// Loopback remoting address of the broker; both GetServiceBroker and the fallback probe in
		/// QueryServiceStatus connect here.
		/// </summary>
		const string BrokerUrl = "tcp://127.0.0.1:4000/ServiceBroker";
		/// <summary>
		/// Service status seen on the last timer tick. Because it starts at Stopped, a service that
		/// is already running counts as a change on the first tick.
		/// </summary>
		ServiceControllerStatus serviceStatus = ServiceControllerStatus.Stopped;
		/// <summary>
		/// Makes the next timer tick refresh even when the status has not changed; it starts true,
		/// is set again on Load, and is cleared by the tick that uses it.
		/// </summary>
		bool forceRefresh = true;
		/// <summary>
		/// Callback channel registered in the constructor and unregistered when the form closes.
		/// </summary>
		TcpChannel listenChannel;
		/// <summary>
		/// Cached proxy with this form's event subscriptions attached. It is null whenever the
		/// service is not known to be running, so the next GetServiceBroker call builds a fresh
		/// proxy and subscribes it again.
		/// </summary>
		IServiceBroker serviceBroker;

		/// <summary>
		/// The designer container owns the image list, main menu and other components created with
		/// it, so disposing it releases them.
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

		/// <summary>
		/// The timer is enabled here with the form as its synchronizing object, so each Elapsed
		/// handler runs on the UI thread every 5000 ms. The toolbar image indexes 4 and 5 and the
		/// notification icons chosen in monitor_EventNotification all index into imageList1.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrokerStatus));
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.tbStartService = new System.Windows.Forms.ToolBarButton();
			this.tbStopService = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuFileExit = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mnuBrokerConnectNow = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mnuBrokerStartService = new System.Windows.Forms.MenuItem();
			this.mnuBrokerStopService = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.mnuSleepMode = new System.Windows.Forms.MenuItem();
			this.mnuEnterSleepMode = new System.Windows.Forms.MenuItem();
			this.mnuExitSleepMode = new System.Windows.Forms.MenuItem();
			this.mnuBrokerInitialize = new System.Windows.Forms.MenuItem();
			this.mnuInitializeEntity = new System.Windows.Forms.MenuItem();
			this.menuCustomerInitialize = new System.Windows.Forms.MenuItem();
			this.menuDiscountInitialize = new System.Windows.Forms.MenuItem();
			this.menuMembershipInitialize = new System.Windows.Forms.MenuItem();
			this.menuInventory = new System.Windows.Forms.MenuItem();
			this.menuProductInitialize = new System.Windows.Forms.MenuItem();
			this.menuSalesOrderInitialize = new System.Windows.Forms.MenuItem();
			this.menuShippingServices = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuSettings = new System.Windows.Forms.MenuItem();
			this.mnuBrokerStatus = new System.Windows.Forms.MenuItem();
			this.mnuSyncCounters = new System.Windows.Forms.MenuItem();
			this.mnuEntityCounts = new System.Windows.Forms.MenuItem();
			this.mnuSyncStatus = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mnuBrokerOptions = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tbHeartbeat = new System.Windows.Forms.Label();
			this.tbSiteKey = new System.Windows.Forms.Label();
			this.tbLastCheckin = new System.Windows.Forms.Label();
			this.tbBrokerState = new System.Windows.Forms.Label();
			this.tbBrokerId = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.notificationList = new System.Windows.Forms.ListView();
			this.Class = new System.Windows.Forms.ColumnHeader();
			this.Time = new System.Windows.Forms.ColumnHeader();
			this.Event = new System.Windows.Forms.ColumnHeader();
			this.serviceController = new System.ServiceProcess.ServiceController();
			this.timer1 = new System.Timers.Timer();
			this.menuCategoriesInitialize = new System.Windows.Forms.MenuItem();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbStartService,
            this.tbStopService});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(584, 28);
			this.toolBar1.TabIndex = 15;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// tbStartService
			// 
			this.tbStartService.Enabled = false;
			this.tbStartService.ImageIndex = 4;
			this.tbStartService.Name = "tbStartService";
			// 
			// tbStopService
			// 
			this.tbStopService.Enabled = false;
			this.tbStopService.ImageIndex = 5;
			this.tbStopService.Name = "tbStopService";
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			this.imageList1.Images.SetKeyName(4, "");
			this.imageList1.Images.SetKeyName(5, "");
			this.imageList1.Images.SetKeyName(6, "");
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem3});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuFileExit});
			this.menuItem1.Text = "&File";
			// 
			// mnuFileExit
			// 
			this.mnuFileExit.Index = 0;
			this.mnuFileExit.Text = "E&xit";
			this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuBrokerConnectNow,
            this.menuItem5,
            this.mnuBrokerStartService,
            this.mnuBrokerStopService,
            this.menuItem7,
            this.mnuSleepMode,
            this.mnuBrokerInitialize,
            this.mnuInitializeEntity,
            this.mnuBrokerStatus,
            this.menuItem4,
            this.mnuBrokerOptions});
			this.menuItem3.Text = "&Broker";
			// 
			// mnuBrokerConnectNow
			// 
			this.mnuBrokerConnectNow.Enabled = false;
			this.mnuBrokerConnectNow.Index = 0;
			this.mnuBrokerConnectNow.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.mnuBrokerConnectNow.Text = "&Connect Now";
			this.mnuBrokerConnectNow.Click += new System.EventHandler(this.mnuBrokerConnectNow_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.Text = "-";
			// 
			// mnuBrokerStartService
			// 
			this.mnuBrokerStartService.Enabled = false;
			this.mnuBrokerStartService.Index = 2;
			this.mnuBrokerStartService.Text = "&Start Service";
			this.mnuBrokerStartService.Click += new System.EventHandler(this.mnuBrokerStartService_Click);
			// 
			// mnuBrokerStopService
			// 
			this.mnuBrokerStopService.Enabled = false;
			this.mnuBrokerStopService.Index = 3;
			this.mnuBrokerStopService.Text = "S&top Service";
			this.mnuBrokerStopService.Click += new System.EventHandler(this.mnuBrokerStopService_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 4;
			this.menuItem7.Text = "-";
			// 
			// mnuSleepMode
			// 
			this.mnuSleepMode.Enabled = false;
			this.mnuSleepMode.Index = 5;
			this.mnuSleepMode.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuEnterSleepMode,
            this.mnuExitSleepMode});
			this.mnuSleepMode.Text = "&Sleep Mode";
			// 
			// mnuEnterSleepMode
			// 
			this.mnuEnterSleepMode.Index = 0;
			this.mnuEnterSleepMode.Text = "&Enter Sleep Mode";
			this.mnuEnterSleepMode.Click += new System.EventHandler(this.mnuEnterSleepMode_Click);
			// 
			// mnuExitSleepMode
			// 
			this.mnuExitSleepMode.Index = 1;
			this.mnuExitSleepMode.Text = "E&xit Sleep Mode";
			this.mnuExitSleepMode.Click += new System.EventHandler(this.mnuExitSleepMode_Click);
			// 
			// mnuBrokerInitialize
			// 
			this.mnuBrokerInitialize.Enabled = false;
			this.mnuBrokerInitialize.Index = 6;
			this.mnuBrokerInitialize.Text = "&Initialize All";
			this.mnuBrokerInitialize.Click += new System.EventHandler(this.mnuBrokerInitialize_Click);
			// 
			// mnuInitializeEntity
			// 
			this.mnuInitializeEntity.Enabled = false;
			this.mnuInitializeEntity.Index = 7;
			this.mnuInitializeEntity.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuCustomerInitialize,
            this.menuDiscountInitialize,
            this.menuMembershipInitialize,
            this.menuCategoriesInitialize,
            this.menuInventory,
            this.menuProductInitialize,
            this.menuSalesOrderInitialize,
            this.menuShippingServices,
            this.menuItem2,
            this.menuSettings});
			this.mnuInitializeEntity.Text = "Initialize &Entity";
			// 
			// menuCustomerInitialize
			// 
			this.menuCustomerInitialize.Index = 0;
			this.menuCustomerInitialize.Text = "&Customers";
			this.menuCustomerInitialize.Click += new System.EventHandler(this.menuCustomerInitialize_Click);
			// 
			// menuDiscountInitialize
			// 
			this.menuDiscountInitialize.Index = 1;
			this.menuDiscountInitialize.Text = "&Discount Rules";
			this.menuDiscountInitialize.Click += new System.EventHandler(this.menuDiscountInitialize_Click);
			// 
			// menuMembershipInitialize
			// 
			this.menuMembershipInitialize.Index = 2;
			this.menuMembershipInitialize.Text = "Loyalty &Memberships";
			this.menuMembershipInitialize.Click += new System.EventHandler(this.menuMembershipInitialize_Click);
			// 
			// menuInventory
			// 
			this.menuInventory.Index = 4;
			this.menuInventory.Text = "Product &Inventory";
			this.menuInventory.Click += new System.EventHandler(this.menuInventory_Click);
			// 
			// menuProductInitialize
			// 
			this.menuProductInitialize.Index = 5;
			this.menuProductInitialize.Text = "&Products";
			this.menuProductInitialize.Click += new System.EventHandler(this.menuProductInitialize_Click);
			// 
			// menuSalesOrderInitialize
			// 
			this.menuSalesOrderInitialize.Index = 6;
			this.menuSalesOrderInitialize.Text = "&Sales Orders";
			this.menuSalesOrderInitialize.Click += new System.EventHandler(this.menuSalesOrderInitialize_Click);
			// 
			// menuShippingServices
			// 
			this.menuShippingServices.Index = 7;
			this.menuShippingServices.Text = "S&hipping Services";
			this.menuShippingServices.Click += new System.EventHandler(this.menuShippingServices_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 8;
			this.menuItem2.Text = "-";
			// 
			// menuSettings
			// 
			this.menuSettings.Index = 9;
			this.menuSettings.Text = "Se&ttings";
			this.menuSettings.Click += new System.EventHandler(this.menuSettings_Click);
			// 
			// mnuBrokerStatus
			// 
			this.mnuBrokerStatus.Enabled = false;
			this.mnuBrokerStatus.Index = 8;
			this.mnuBrokerStatus.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSyncCounters,
            this.mnuEntityCounts,
            this.mnuSyncStatus});
			this.mnuBrokerStatus.Text = "Stat&us";
			// 
			// mnuSyncCounters
			// 
			this.mnuSyncCounters.Index = 0;
			this.mnuSyncCounters.Text = "&Sync Counters...";
			this.mnuSyncCounters.Click += new System.EventHandler(this.mnuSyncCounters_Click);
			// 
			// mnuEntityCounts
			// 
			this.mnuEntityCounts.Index = 1;
			this.mnuEntityCounts.Text = "&Entity Counts...";
			this.mnuEntityCounts.Click += new System.EventHandler(this.mnuEntityCounts_Click);
			// 
			// mnuSyncStatus
			// 
			this.mnuSyncStatus.Index = 2;
			this.mnuSyncStatus.Text = "Sync Status...";
			this.mnuSyncStatus.Click += new System.EventHandler(this.mnuSyncStatus_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 9;
			this.menuItem4.Text = "-";
			// 
			// mnuBrokerOptions
			// 
			this.mnuBrokerOptions.Index = 10;
			this.mnuBrokerOptions.Text = "&Options...";
			this.mnuBrokerOptions.Click += new System.EventHandler(this.mnuBrokerOptions_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.tbHeartbeat);
			this.panel1.Controls.Add(this.tbSiteKey);
			this.panel1.Controls.Add(this.tbLastCheckin);
			this.panel1.Controls.Add(this.tbBrokerState);
			this.panel1.Controls.Add(this.tbBrokerId);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.label8);
			this.panel1.Controls.Add(this.label7);
			this.panel1.Controls.Add(this.label6);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 28);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(584, 60);
			this.panel1.TabIndex = 17;
			// 
			// tbHeartbeat
			// 
			this.tbHeartbeat.Location = new System.Drawing.Point(296, 40);
			this.tbHeartbeat.Name = "tbHeartbeat";
			this.tbHeartbeat.Size = new System.Drawing.Size(120, 16);
			this.tbHeartbeat.TabIndex = 37;
			this.tbHeartbeat.Text = "--";
			// 
			// tbSiteKey
			// 
			this.tbSiteKey.Location = new System.Drawing.Point(72, 24);
			this.tbSiteKey.Name = "tbSiteKey";
			this.tbSiteKey.Size = new System.Drawing.Size(120, 16);
			this.tbSiteKey.TabIndex = 35;
			this.tbSiteKey.Text = "--";
			// 
			// tbLastCheckin
			// 
			this.tbLastCheckin.BackColor = System.Drawing.Color.White;
			this.tbLastCheckin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbLastCheckin.Location = new System.Drawing.Point(296, 8);
			this.tbLastCheckin.Name = "tbLastCheckin";
			this.tbLastCheckin.Size = new System.Drawing.Size(120, 16);
			this.tbLastCheckin.TabIndex = 34;
			this.tbLastCheckin.Text = "--";
			// 
			// tbBrokerState
			// 
			this.tbBrokerState.Location = new System.Drawing.Point(296, 24);
			this.tbBrokerState.Name = "tbBrokerState";
			this.tbBrokerState.Size = new System.Drawing.Size(120, 16);
			this.tbBrokerState.TabIndex = 33;
			this.tbBrokerState.Text = "Connecting...";
			// 
			// tbBrokerId
			// 
			this.tbBrokerId.Location = new System.Drawing.Point(72, 8);
			this.tbBrokerId.Name = "tbBrokerId";
			this.tbBrokerId.Size = new System.Drawing.Size(112, 16);
			this.tbBrokerId.TabIndex = 32;
			this.tbBrokerId.Text = "--";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(200, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 16);
			this.label3.TabIndex = 30;
			this.label3.Text = "Current State:";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(8, 8);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(64, 16);
			this.label5.TabIndex = 27;
			this.label5.Text = "Broker Id:";
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label8.Location = new System.Drawing.Point(200, 40);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(88, 16);
			this.label8.TabIndex = 25;
			this.label8.Text = "Current Wait:";
			// 
			// label7
			// 
			this.label7.BackColor = System.Drawing.Color.White;
			this.label7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label7.Location = new System.Drawing.Point(200, 8);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(88, 16);
			this.label7.TabIndex = 23;
			this.label7.Text = "Last Checkin:";
			// 
			// label6
			// 
			this.label6.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label6.Location = new System.Drawing.Point(8, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(56, 16);
			this.label6.TabIndex = 22;
			this.label6.Text = "Site Key:";
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 283);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(584, 22);
			this.statusBar1.TabIndex = 20;
			// 
			// notificationList
			// 
			this.notificationList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Class,
            this.Time,
            this.Event});
			this.notificationList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.notificationList.Location = new System.Drawing.Point(0, 88);
			this.notificationList.Name = "notificationList";
			this.notificationList.Size = new System.Drawing.Size(584, 195);
			this.notificationList.SmallImageList = this.imageList1;
			this.notificationList.TabIndex = 21;
			this.notificationList.UseCompatibleStateImageBehavior = false;
			this.notificationList.View = System.Windows.Forms.View.Details;
			// 
			// Class
			// 
			this.Class.Text = "Class";
			this.Class.Width = 38;
			// 
			// Time
			// 
			this.Time.Text = "Time";
			this.Time.Width = 154;
			// 
			// Event
			// 
			this.Event.Text = "Event";
			this.Event.Width = 378;
			// 
			// serviceController
			// 
			// Mono's ServiceController has no service control manager behind it and throws
			// NotImplementedException; QueryServiceStatus then asks the broker itself.
			try { this.serviceController.ServiceName = "VSFServiceBroker"; } catch (NotImplementedException) { }
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 5000;
			this.timer1.SynchronizingObject = this;
			this.timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
			// 
			// menuCategoriesInitialize
			// 
			this.menuCategoriesInitialize.Index = 3;
			this.menuCategoriesInitialize.Text = "Cate&gories";
			this.menuCategoriesInitialize.Click += new System.EventHandler(this.menuCategoriesInitialize_Click);
			// 
			// BrokerStatus
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(584, 305);
			this.Controls.Add(this.notificationList);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.toolBar1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(400, 250);
			this.Name = "BrokerStatus";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "VSF Broker Monitor";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BrokerStatus_FormClosed);
			this.Load += new System.EventHandler(this.BrokerStatus_Load);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Builds the controls, then sets up the remoting plumbing that the broker proxy needs
		/// before the first call to GetServiceBroker.
		/// </summary>
		public BrokerStatus()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			BinaryClientFormatterSinkProvider clientProv = new BinaryClientFormatterSinkProvider();
			BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
			// Full filtering on the server sink lets incoming callbacks carry object references
			// and delegates, which the Low level rejects.
			serverProv.TypeFilterLevel = TypeFilterLevel.Full;
			IDictionary props = new Hashtable();
			// Port 0 lets the operating system pick a free port. This channel only receives the
			// broker's event callbacks and does not need a fixed address.
			props["port"] = 0;
			// A fresh Guid as the channel name keeps each registration unique, because the
			// remoting runtime rejects a second channel with a name already in use.
			props["name"] = Guid.NewGuid().ToString();
			props["typeFilterLevel"] = TypeFilterLevel.Full;
			props["bindTo"] = "127.0.0.1";
			props["rejectRemoteRequests"] = true;

			listenChannel = new TcpChannel(props, clientProv, serverProv);

			// Registration must come before the first Activator.GetObject so that proxies and
			// callbacks use this channel; false leaves channel security off.
			ChannelServices.RegisterChannel(listenChannel, false);
			WellKnownClientTypeEntry wellKnownEntry = 
				new WellKnownClientTypeEntry(typeof(GARLAVEX.StoreConnector.IServiceBroker),
				"ServiceBroker");

			// The interface is registered as a well-known client type only once per process, so
			// building the form again does not register it a second time.
			if (RemotingConfiguration.IsWellKnownClientType(typeof(IServiceBroker)) == null)
			{
				RemotingConfiguration.RegisterWellKnownClientType(wellKnownEntry);
			}
		}

		/// <summary>
		/// Forces the next timer tick to refresh the labels even when the service status equals the
		/// cached one.
		/// </summary>
		private void BrokerStatus_Load(object sender, System.EventArgs e)
		{
			forceRefresh = true;
		}

		/// <summary>
		/// Updates the header labels and command enablement from the status cached by the last
		/// timer tick, not from a fresh query. Any exception, including one from an unreachable
		/// broker, only marks the state Unknown and leaves the menus as the last refresh set them.
		/// </summary>
		private void RefreshStatus()
		{
			try
			{
				VSFStatus vsfStatus = VSFStatus.GetCurrent();
				// The site id is zero-padded to five digits, so SiteId 42 with key ABC shows as
				// 00042-ABC.
				tbSiteKey.Text = String.Format("{0:D5}-{1}", vsfStatus.SiteId, vsfStatus.SiteKey);
				if (serviceStatus == ServiceControllerStatus.Running)
				{
					IServiceBroker broker = GetServiceBroker();
					// A BrokerId of -1 is shown as --, the same placeholder the designer puts in
					// the label.
					if (broker.BrokerId == -1)
					{
						tbBrokerId.Text = "--";
					}
					else
					{
						tbBrokerId.Text = broker.BrokerId.ToString();
					}
					// Timeline.NullDate marks a broker that has never checked in.
					if (broker.LastCheckin == Timeline.NullDate)
					{
						tbLastCheckin.Text = "Never";
					}
					else
					{
						tbLastCheckin.Text = broker.LastCheckin.ToString("MM/dd/yy hh:mm:ss");
					}
					tbHeartbeat.Text = broker.CheckinThrottle.ToString();

					// With the service running, Stop is offered instead of Start and all broker
					// commands are enabled.
					tbStartService.Enabled = false;
					mnuBrokerStartService.Enabled = false;
					tbStopService.Enabled = true;
					mnuBrokerStopService.Enabled = true;
					mnuBrokerInitialize.Enabled = true;
					mnuInitializeEntity.Enabled = true;
					mnuSleepMode.Enabled = true;
					mnuBrokerStatus.Enabled = true;

					// The service saves the sleep flag in MachineConfig.xml: read the file, not this
					// process's cached copy.
					if (MachineConfig.CreateSettings().SleepMode)
					{
						// Exactly one of Enter and Exit is enabled, depending on the saved flag.
						mnuEnterSleepMode.Enabled = false;
						mnuExitSleepMode.Enabled = true;
					}
					else
					{
						mnuEnterSleepMode.Enabled = true;
						mnuExitSleepMode.Enabled = false;
					}
                    // The state is read once into a local, so the enablement, text and colour all
                    // come from the same remote value.
                    BrokerState brokerState = broker.BrokerState;
					// Connect Now is offered only in the pending, offline and idle states. During
					// Processing, NormalProcessing or Initializing it stays disabled.
					mnuBrokerConnectNow.Enabled = (brokerState == BrokerState.AccessPending ||
						brokerState == BrokerState.OfflineState ||
						brokerState == BrokerState.NormalIdle ||
						brokerState == BrokerState.ActiveIdle);
					tbBrokerState.Text = brokerState.ToString();
					// Any state not listed here falls to the red default. Unknown shares the light
					// blue of the idle states.
					switch (brokerState)
					{
						case BrokerState.AccessPending:
						case BrokerState.OfflineState:
							tbBrokerState.ForeColor = Color.Black;
							tbBrokerState.BackColor = Color.LightGreen;
							break;
						case BrokerState.Processing:
						case BrokerState.NormalProcessing:
							tbBrokerState.BackColor = Color.DarkGreen;
							tbBrokerState.ForeColor = Color.White;
							break;
						case BrokerState.Initializing:
							tbBrokerState.ForeColor = Color.Black;
							tbBrokerState.BackColor = Color.Yellow;
							break;
						case BrokerState.NormalIdle:
						case BrokerState.ActiveIdle:
						case BrokerState.Unknown:
							tbBrokerState.ForeColor = Color.Black;
							tbBrokerState.BackColor = Color.LightBlue;
							break;
						default:
							tbBrokerState.ForeColor = Color.White;
							tbBrokerState.BackColor = Color.Red;
							break;
					}
				}
				else
				{
					// The service is not running, so the proxy is dropped and its subscriptions
					// are rebuilt once the service comes back.
					SetStoppedState();
					serviceBroker = null;
				}
			}
			catch
			{
				SetUnknownState();
			}

		}

		/// <summary>
		/// Offers Start only and disables every broker command except Options, the reverse of the
		/// running branch of RefreshStatus.
		/// </summary>
		private void SetStoppedState()
		{
			tbStartService.Enabled = true;
			mnuBrokerStartService.Enabled = true;
			tbStopService.Enabled = false;
			mnuBrokerStopService.Enabled = false;
			tbBrokerState.Text = "Stopped";
			tbBrokerState.BackColor = Color.Red;
			tbBrokerState.ForeColor = Color.White;
			mnuBrokerInitialize.Enabled = false;
			mnuBrokerConnectNow.Enabled = false;
			mnuInitializeEntity.Enabled = false;
			mnuSleepMode.Enabled = false;
			mnuBrokerStatus.Enabled = false;
		}

		/// <summary>
		/// Changes only the state label. Button and menu enablement stay as the last successful
		/// refresh left them.
		/// </summary>
		private void SetUnknownState()
		{
			tbBrokerState.Text = "Unknown";
			tbBrokerState.BackColor = Color.Orange;
			tbBrokerState.ForeColor = Color.Black;
		}

		/// <summary>
		/// Asks for confirmation before the full initialization. GetServiceBroker already reports
		/// when no broker is reachable, so the message here appears only when the remote call
		/// itself fails.
		/// </summary>
		private void SendInitializeCommand()
		{
			DialogResult result = MessageBox.Show("This will force the Service Broker to go into the InitializingState sequence and could take some time.  Are you sure you want to continue?",
					 this.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
			if (result != DialogResult.Yes) return;
			IServiceBroker broker = GetServiceBroker();
			if (broker != null)
			{
				try
				{
					broker.Initialize();
				}
				catch (Exception x)
				{
					MessageBox.Show(String.Format("Unable to initialize the broker at this time." + Environment.NewLine + Environment.NewLine + "Reason: {0}", x.Message), "BeldaVex Broker Service", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// Returns the cached proxy, creating and subscribing it on first use while the service
		/// runs. Activator.GetObject only builds the proxy, so the event subscriptions are the
		/// first remote calls. An unreachable broker therefore fails there and leaves the field
		/// null. Callers only need to check for null, because this method shows the message itself.
		/// </summary>
		private IServiceBroker GetServiceBroker()
		{
			if (QueryServiceStatus() == ServiceControllerStatus.Running)
			{
				if (serviceBroker == null)
				{
					try
					{
						serviceBroker = (IServiceBroker) Activator.GetObject(
							typeof(IServiceBroker), BrokerUrl);
						// The proxy's events are wired to this BrokerMontor instance, and that
						// instance's events to this form's handlers, so notifications reach the
						// form through it.
						BrokerMontor monitor = new BrokerMontor();
						monitor.BrokerStateChange += new EventHandler(broker_BrokerChange);
						monitor.EventNotification += new BrokerEventHandler(monitor_EventNotification);
						serviceBroker.BrokerStateChange += new EventHandler(monitor.ProcessStateChangeEvent);
						serviceBroker.EventNotification += new BrokerEventHandler(monitor.ProcessNotificationEvent);
					}
					catch (Exception)
					{
						serviceBroker = null;
					}
				}
			}
			else
			{
				// Any status other than Running discards the cached proxy.
				serviceBroker = null;
			}
			if (serviceBroker == null)
			{
				MessageBox.Show(this, "Unable to contact the BeldaVex Service Broker at this time.",
					"BeldaVex Service Broker", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			return serviceBroker;
		}

		/// <summary>
		/// Warns first, then asks the service control manager to stop the service and waits up to
		/// 30 seconds. A wait that runs out throws and is reported by the general handler. The
		/// refresh at the end works from the status cached by the timer.
		/// </summary>
		private void StopService()
		{
			MessageBox.Show("The Broker Service is stopping. Please wait 30-60 seconds for operation to complete",
				this.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			try
			{
				serviceController.Refresh();
				serviceController.Stop();
				serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
			}
			catch (NotImplementedException)
			{
				// Reached under Mono, where the controller cannot stop the service.
				MessageBox.Show(this, "There is no service control manager here: stop the service with kill `cat <its mono-service lock file>`.", "BeldaVex Broker Service", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			catch (Exception x)
			{
				MessageBox.Show(this, String.Format("Unable to stop the service." + Environment.NewLine + "Reason: {0}", x.Message), "BeldaVex Broker Service", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			RefreshStatus();
		}

		/// <summary>
		/// The Start button is disabled while the start is pending and re-enabled on each failure
		/// path. No refresh happens here; the next timer tick sees Running and refreshes the form.
		/// </summary>
		private void StartService()
		{
			tbStartService.Enabled = false;
			try
			{
				serviceController.Refresh();
				serviceController.Start();
				serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));
			}
			catch (NotImplementedException)
			{
				tbStartService.Enabled = true;
				MessageBox.Show(this, "There is no service control manager here: start the service with mono-service.", "BeldaVex Broker Service", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			catch (Exception x)
			{
				tbStartService.Enabled = true;
				MessageBox.Show(this, String.Format("Unable to start the service." + Environment.NewLine + "Reason: {0}", x.Message), "BeldaVex Broker Service", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// The service's status from the service control manager. Where there is none (Mono's
		/// ServiceController does not implement it), the service is running when the broker
		/// answers at its remoting address.
		/// </summary>
		private ServiceControllerStatus QueryServiceStatus()
		{
			try
			{
				// Refresh is needed because ServiceController keeps the Status it read on its last
				// query.
				serviceController.Refresh();
				return serviceController.Status;
			}
			catch (NotImplementedException)
			{
				try
				{
					// The fallback builds a new proxy on each call, and reading BrokerId is the
					// actual remote call. A failure to connect returns Stopped, and a BrokerId of
					// int.MinValue is also treated as Stopped.
					IServiceBroker probe = (IServiceBroker)Activator.GetObject(typeof(IServiceBroker), BrokerUrl);
					return probe.BrokerId == int.MinValue ? ServiceControllerStatus.Stopped : ServiceControllerStatus.Running;
				}
				catch (Exception)
				{
					return ServiceControllerStatus.Stopped;
				}
			}
		}
		#region Event Handlers

		// The broker calls these on a remoting thread: the form's controls are used on its own.
		public void broker_BrokerChange(object sender, System.EventArgs e)
		{
			// Off the UI thread, the handler re-posts itself through BeginInvoke, so the broker's
			// remoting thread does not wait for the UI.
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler(broker_BrokerChange), sender, e);
				return;
			}
			RefreshStatus();
		}

		/// <summary>
		/// Adds one row for each event whose type passes BrokerOptions.Check and keeps the list at
		/// no more than 200 rows.
		/// </summary>
		public void monitor_EventNotification(object sender, BrokerEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new BrokerEventHandler(monitor_EventNotification), sender, e);
				return;
			}
			if (!BrokerOptions.Check(e.EventType)) return;
			// At 200 rows the oldest row is dropped before the new one is added, so the list stays
			// at 200. This cap holds because rows are added only here.
			if (notificationList.Items.Count == 200)
			{
				notificationList.Items.RemoveAt(0);
			}
			// Image index into imageList1; event types not listed keep icon 0.
			int icon = 0;
			switch (e.EventType)
			{
				case BrokerEventType.Client:
					icon = 0; break;
				case BrokerEventType.Device:
					icon = 1; break;
				case BrokerEventType.Entity:
					icon = 2; break;
				case BrokerEventType.Program:
					icon = 6; break;
			}
			ListViewItem item = new ListViewItem("", icon);
			item.SubItems.Add(e.EventTime.ToString());
			item.SubItems.Add(e.Message);
			notificationList.Items.Add(item);
			// Scrolls the list to the newest row.
			notificationList.EnsureVisible(item.Index);
		}
		#endregion

		#region Menu Handlers

		private void mnuFileExit_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void mnuBrokerStartService_Click(object sender, System.EventArgs e)
		{
			StartService();
		}

		private void mnuBrokerInitialize_Click(object sender, System.EventArgs e)
		{
			SendInitializeCommand();
		}

		#endregion

		/// <summary>
		/// Dispatches by position in toolBar1.Buttons: 0 is the start button and 1 is the stop
		/// button, in the order added in InitializeComponent. Reordering the buttons would change
		/// which action runs.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			switch (toolBar1.Buttons.IndexOf(e.Button))
			{
				case 0: // Start Service
					StartService();
					break;
				case 1: // Stop Service
					StopService();
					break;
			}
		}

		private void mnuBrokerStopService_Click(object sender, System.EventArgs e)
		{
			StopService();
		}

		/// <summary>
		/// Refreshes only on a change or a forced refresh. Stopped to Running refreshes, while
		/// Running to Running does not, because broker state changes between ticks arrive through
		/// broker_BrokerChange instead.
		/// </summary>
		private void timer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			ServiceControllerStatus status = QueryServiceStatus();
			if (status != serviceStatus || forceRefresh)
			{
				serviceStatus = status;
				forceRefresh = false;
				RefreshStatus();
			}
		}

		private void BrokerStatus_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// Releases the callback listener registered in the constructor.
			ChannelServices.UnregisterChannel(listenChannel);
		}

		#region Broker Commands

		/// <summary>
		/// Asks the broker to initialize one entity, identified by the type's short Name, so
		/// typeof(Customer) sends Customer. A failure is reported for that entity alone, and the
		/// calling handler goes on to the next entity.
		/// </summary>
		private void DeleteEntitySyncStatus(Type entityType)
		{
			IServiceBroker broker = GetServiceBroker();
			if (broker != null)
			{
				try
				{
					broker.InitializeEntity(entityType.Name);
				}
				catch (Exception x)
				{
					MessageBox.Show(String.Format("Unable to initialize the entity {0} at this time." + Environment.NewLine + Environment.NewLine + "Reason: {1}", entityType.Name, x.Message), "BeldaVex Broker Service", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// Works only on the cached proxy, which GetServiceBroker has filled during the preceding
		/// entity calls. When the proxy is null, nothing happens and no message is shown.
		/// </summary>
		private void SetConnectNow()
		{
			if (serviceBroker != null)
			{
				serviceBroker.WakeOnNextExecute = true;
			}
		}
		#endregion

		#region Menu Handlers
		private void mnuBrokerConnectNow_Click(object sender, System.EventArgs e)
		{
			SetConnectNow();
		}

		private void mnuBrokerSelfTest_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Each resync handler confirms first, resets its group of entities one at a time, then
		/// sets the broker to connect on its next run. Here customers and their payment methods are
		/// reset together.
		/// </summary>
		private void menuCustomerInitialize_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will force a full re-synchronization of your Customers.  Are you sure you want to continue?",
					 this.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
			if (result != DialogResult.Yes) return;
			DeleteEntitySyncStatus(typeof(Customer));
			DeleteEntitySyncStatus(typeof(PaymentMethod));
			SetConnectNow();
		}

		private void menuDiscountInitialize_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will force a full re-synchronization of your Loyalty programs and Discount Rules.  Are you sure you want to continue?",
					 this.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
			if (result != DialogResult.Yes) return;
			DeleteEntitySyncStatus(typeof(DiscountRule));
			DeleteEntitySyncStatus(typeof(Coupon));
			DeleteEntitySyncStatus(typeof(LoyaltyProgram));
			DeleteEntitySyncStatus(typeof(LoyaltyDiscountAssoc));
			DeleteEntitySyncStatus(typeof(CustomerRuleAssoc));
			SetConnectNow();
		}

		private void menuMembershipInitialize_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will force a full re-synchronization of your Group, Event, Club and Loyalty memberships.  Are you sure you want to continue?",
					 this.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
			if (result != DialogResult.Yes) return;
			DeleteEntitySyncStatus(typeof(SubscriberGroup));
			DeleteEntitySyncStatus(typeof(GroupMembership));
			DeleteEntitySyncStatus(typeof(GARLAVEX.RetailFramework.Entities.Event));
			DeleteEntitySyncStatus(typeof(EventRSVP));
			DeleteEntitySyncStatus(typeof(Club));
			DeleteEntitySyncStatus(typeof(ClubMembership));
			DeleteEntitySyncStatus(typeof(LoyaltyMembership));
			SetConnectNow();
		}

		/// <summary>
		/// The product resync also resets ProductInventory, which the inventory menu resets on its
		/// own.
		/// </summary>
		private void menuProductInitialize_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will force a full re-synchronization of your Product data.  Are you sure you want to continue?",
					 this.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
			if (result != DialogResult.Yes) return;
			DeleteEntitySyncStatus(typeof(ProductClass));
			DeleteEntitySyncStatus(typeof(Product));
			DeleteEntitySyncStatus(typeof(ProductVariant));
			DeleteEntitySyncStatus(typeof(ProductInventory));
			SetConnectNow();
		}

		private void menuCategoriesInitialize_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will force a full re-synchronization of your Category data.  Are you sure you want to continue?",
					 this.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
			if (result != DialogResult.Yes) return;
			DeleteEntitySyncStatus(typeof(Category));
			SetConnectNow();
		}

		private void menuInventory_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will force a full re-synchronization of your Product inventory quantities.  Are you sure you want to continue?",
					 this.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
			if (result != DialogResult.Yes) return;
			DeleteEntitySyncStatus(typeof(ProductInventory));
			SetConnectNow();
		}

		private void menuSalesOrderInitialize_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will force a full re-synchronization of your Sales Order data from Director.  Are you sure you want to continue?",
					 this.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
			if (result != DialogResult.Yes) return;
			DeleteEntitySyncStatus(typeof(SalesOrder));
			SetConnectNow();
		}

		private void menuShippingServices_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will force a full re-synchronization of your Shipping Carriers and Shipping Services.  Are you sure you want to continue?",
					 this.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
			if (result != DialogResult.Yes) return;
			DeleteEntitySyncStatus(typeof(ShippingCarrier));
			SetConnectNow();
		}

		private void menuSettings_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will force a full re-synchronization of the Director Site, Devices, Tender types and other settings.  Are you sure you want to continue?",
					 this.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
			if (result != DialogResult.Yes) return;
			DeleteEntitySyncStatus(typeof(Site));
			DeleteEntitySyncStatus(typeof(ClientProfile));
			DeleteEntitySyncStatus(typeof(SiteDevice));
			DeleteEntitySyncStatus(typeof(ReasonCode));
			DeleteEntitySyncStatus(typeof(Tender));
            DeleteEntitySyncStatus(typeof(TaxGroup));
			SetConnectNow();
		}

		/// <summary>
		/// After the remote call, RefreshStatus re-reads the saved sleep flag and swaps which of
		/// Enter and Exit is enabled.
		/// </summary>
		private void mnuEnterSleepMode_Click(object sender, System.EventArgs e)
		{
			IServiceBroker broker = GetServiceBroker();
			if (broker != null)
			{
				try
				{
					broker.SetSleepMode(true);
					RefreshStatus();
				}
				catch (Exception x)
				{
					MessageBox.Show(String.Format("Unable to enter sleep mode at this time." + Environment.NewLine + "Reason: {0}", x.Message), "BeldaVex Broker Service", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// Same flow as entering sleep mode, with the flag cleared.
		/// </summary>
		private void mnuExitSleepMode_Click(object sender, System.EventArgs e)
		{
			IServiceBroker broker = GetServiceBroker();
			if (broker != null)
			{
				try
				{
					broker.SetSleepMode(false);
					RefreshStatus();
				}
				catch (Exception x)
				{
					MessageBox.Show(String.Format("Unable to exit sleep mode at this time." + Environment.NewLine + "Reason: {0}", x.Message), "BeldaVex Broker Service", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// Opens the options dialog modally. This is the only broker command that needs no
		/// connection, and it stays enabled in every state.
		/// </summary>
		private void mnuBrokerOptions_Click(object sender, System.EventArgs e)
		{
			Form options = new BrokerOptions();
			options.ShowDialog();
		}

		/// <summary>
		/// SyncCounts is read from the broker before the window is shown, so a failing remote read
		/// shows the message instead of an empty window.
		/// </summary>
		private void mnuSyncCounters_Click(object sender, System.EventArgs e)
		{
			IServiceBroker broker = GetServiceBroker();
			if (broker != null)
			{
				try
				{
					BrokerSyncCounts form = new BrokerSyncCounts();
					form.LoadCounts(broker.SyncCounts);
					form.Show(this);
				}
				catch (Exception x)
				{
					MessageBox.Show(String.Format("Unable to display sync counters at this time." + Environment.NewLine + "Reason: {0}", x.Message), "BeldaVex Broker Service", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// The proxy is handed to the window's LoadCounts, and any exception raised before Show is
		/// reported here.
		/// </summary>
		private void mnuEntityCounts_Click(object sender, System.EventArgs e)
		{
			IServiceBroker broker = GetServiceBroker();
			if (broker != null)
			{
				try
				{
					BrokerEntityCounts form = new BrokerEntityCounts();
					form.LoadCounts(broker);
					form.Show(this);
				}
				catch (Exception x)
				{
					MessageBox.Show(String.Format("Unable to display entity counts at this time." + Environment.NewLine + "Reason: {0}", x.Message), "BeldaVex Broker Service", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// Same pattern as the entity counts window, using LoadStatus instead.
		/// </summary>
		private void mnuSyncStatus_Click(object sender, System.EventArgs e)
		{
			IServiceBroker broker = GetServiceBroker();
			if (broker != null)
			{
				try
				{
					BrokerEntityStatus form = new BrokerEntityStatus();
					form.LoadStatus(broker);
					form.Show(this);
				}
				catch (Exception x)
				{
					MessageBox.Show(String.Format("Unable to display entity status at this time." + Environment.NewLine + "Reason: {0}", x.Message), "BeldaVex Broker Service", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}
		#endregion

	}
}
