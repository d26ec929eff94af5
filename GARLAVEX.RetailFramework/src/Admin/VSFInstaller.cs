using System.Collections;
using System.Collections.Specialized;
using System.Configuration.Install;
using System.Diagnostics;

namespace GARLAVEX.RetailFramework.Admin
{
	/// <summary>
	/// Provides plugin installer functionality for the CS.
	/// </summary>
    [System.ComponentModel.RunInstaller(true)]
	public class VSFInstaller : System.Configuration.Install.Installer
	{
        private System.ComponentModel.Container components = null;

		public VSFInstaller()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

        public override void Install(IDictionary stateSaver)
        {
            base.Install (stateSaver);

            // Do our custom module installation steps
            VSFAdmin moduleAdmin = new VSFAdmin();
            // An installer tool that calls Install directly (Mono's installutil) sets no Context.
            moduleAdmin.InstallModule("VSFPlatform_update*", Context != null ? Context.Parameters : new StringDictionary());
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            try
            {
                VSFAdmin moduleAdmin = new VSFAdmin();
                moduleAdmin.UnInstallModule();
            }
            catch
            { } // Swollow the exceptions, the uninstall will report the error
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall (savedState);
            try
            {
                // Do our custom module installation steps
                VSFAdmin moduleAdmin = new VSFAdmin();
                moduleAdmin.UnInstallModule();

                Process[] prcList = Process.GetProcessesByName("AdminApp");
                foreach (Process prc in prcList)
                {
                    prc.Kill();
                }
            }
            catch
            { } // Swollow the exceptions, the uninstall will report the error
        }
        #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
	}
}
