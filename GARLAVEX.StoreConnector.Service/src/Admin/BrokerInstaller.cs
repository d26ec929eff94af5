/*
 * Registers a Windows service that runs as LocalSystem and starts automatically, and adds the
 * broker admin module's own setup around the base installer steps. Install runs the base install,
 * then installs the module with the context parameters and shows its configuration dialog. If that
 * dialog is not confirmed, Install throws, so the installer framework rolls back. Commit tries to
 * start the service and then shows a readme dialog. Rollback and Uninstall remove the module while
 * ignoring errors, and Uninstall also deletes the broker registry key under LocalMachine.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Windows.Forms;

using Microsoft.Win32;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector.Admin
{
	[RunInstaller(true)]
	public class BrokerInstaller : Installer
	{
		private const string ServiceBrokerRegHive = @"Software\BeldaVex\ServiceBroker";
		/// <summary>
		/// The service installer and the ServiceController in Commit both use this name, so they
		/// must match.
		/// </summary>
		private const string BrokerServiceName = @"VSFServiceBroker";

		[ServiceProcessDescription("BeldaVex Service Broker Installer")]
		private ServiceProcessInstaller serviceProcessInstaller1;
		private ServiceInstaller serviceInstaller1;
		private Container components;
	
		public BrokerInstaller()
		{
			InitializeComponent();
		}

		public override void Install(System.Collections.IDictionary stateSaver)
		{
			base.Install(stateSaver);

			// Mono's installutil runs the installer without an InstallContext: install with no parameters.
			StringDictionary dict = (this.Context != null) ? this.Context.Parameters : new StringDictionary();

			try
			{
				if (dict != null)
				{
					Logger.LogNotice(LogCategory.Install, "Installing Broker Admin Module");
					BrokerAdmin _brokerAdmin = new BrokerAdmin();
					// The parameters come from the install context, or are empty when there is no
					// context.
					_brokerAdmin.InstallModule("VSFServiceBroker_update*", dict);

					// Any result other than OK, including cancel, becomes an exception, so the
					// install fails instead of leaving the broker unconfigured.
					if (_brokerAdmin.ShowConfigUI(null) != DialogResult.OK)
					{
						string warnMsg = "Unable to complete installation.  User cancelled the BeldaVex Service Broker configuration.";
						Logger.LogWarning(LogCategory.Install, "BrokerInstaller.Install", warnMsg);

						throw new Exception(warnMsg);
					}

					Logger.LogNotice(LogCategory.Install, "Broker Admin Module Installed");
				}

			}
			catch (Exception ex)
			{
				GARLAVEX.RetailFramework.Logging.Logger.LogException(LogCategory.Install, ex, "BrokerInstaller.Install");
				// Rethrowing after logging lets the installer framework see the failure and run
				// Rollback.
				throw;
			}
		}

		public override void Commit(System.Collections.IDictionary savedState)
		{
			base.Commit(savedState);

			try
			{
				// If the service fails to start, only a warning is logged; Commit still succeeds
				// and the readme is shown.
				using (ServiceController sc = new ServiceController(BrokerServiceName))
				{
					sc.Start();
				}
			}
			catch (Exception ex)
			{
				Logger.LogWarning(LogCategory.Install, "ServiceInstaller.Commimt", "Unable to start VSFServiceBroker.  Error={0}", ex.Message);
			}

			using (StoreConnectorReadMe dlg = new StoreConnectorReadMe())
			{
				dlg.ShowDialog();
			}
		}

		public override void Rollback(System.Collections.IDictionary mySavedState)
		{
			base.Rollback(mySavedState);

			try
			{
				BrokerAdmin _brokerAdmin = new BrokerAdmin();
				// Errors are ignored so that a module which was only partly installed does not
				// break the rollback.
				_brokerAdmin.UnInstallModule();
			}
			catch { }
		}

		public override void Uninstall(System.Collections.IDictionary mySavedState)
		{
			base.Uninstall(mySavedState);

			try
			{
				BrokerAdmin _brokerAdmin = new BrokerAdmin();
				_brokerAdmin.UnInstallModule();
			}
			catch (Exception) { }
	

			try
			{
				// Deletes the key with all its subkeys; errors such as a missing key are ignored.
				Registry.LocalMachine.DeleteSubKeyTree(ServiceBrokerRegHive);
			}
			catch { }
		}
	

	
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
			this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
			// 
			// serviceProcessInstaller1
			// 
			this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			this.serviceProcessInstaller1.Password = null;
			this.serviceProcessInstaller1.Username = null;
			// 
			// serviceInstaller1
			// 
			this.serviceInstaller1.DisplayName = "BeldaVex Service Broker";
			this.serviceInstaller1.ServiceName = BrokerServiceName;
			this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
																				   this.serviceProcessInstaller1,
																				   this.serviceInstaller1});

		}
		#endregion
	}


}
