// Stands in for the admin tray program that loads ModuleAdmin plug-ins (not in this tree). It does
// that host's part and no more: loads a module assembly through
// SolutionManifest.GetModuleAdminFromAssembly, shows the admin's context menu (right-click the
// window; it opens once at start) and calls ShowConfigUI from its Configure item.
// Usage: mono GARLAVEX.Stubs.AdminHost.exe <module assembly path>
using System;
using System.Drawing;
using System.Windows.Forms;

using GARLAVEX.RetailFramework;

namespace GARLAVEX.Stubs.AdminHost
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: GARLAVEX.Stubs.AdminHost.exe <module assembly>");
				return 2;
			}
			Application.EnableVisualStyles();
			ModuleAdmin admin = SolutionManifest.GetModuleAdminFromAssembly(System.IO.Path.GetFullPath(args[0]));
			if (admin == null)
			{
				Console.Error.WriteLine("no ModuleAdmin in " + args[0]);
				return 1;
			}

			Form host = new Form();
			host.Text = "BeldaVex Administration - " + admin.ModuleName;
			host.ClientSize = new Size(360, 60);
			Label hint = new Label();
			hint.Dock = DockStyle.Fill;
			hint.TextAlign = ContentAlignment.MiddleCenter;
			hint.Text = "Right-click for the " + admin.ModuleName + " menu";
			host.Controls.Add(hint);

			ContextMenu menu = new ContextMenu();
			MenuItem root = admin.GetAdminContextMenu();
			if (root != null)
			{
				menu.MenuItems.Add(root);
			}
			menu.MenuItems.Add(new MenuItem("Configure " + admin.ModuleName + "...", delegate
			{
				MessageBox.Show(host, "ShowConfigUI returned " + admin.ShowConfigUI(host), host.Text);
			}));
			menu.MenuItems.Add(new MenuItem("Exit", delegate { host.Close(); }));
			host.ContextMenu = menu;
			hint.ContextMenu = menu;
			host.Shown += delegate { menu.Show(hint, new Point(20, 20)); };

			Application.Run(host);
			return 0;
		}
	}
}
