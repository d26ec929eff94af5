/*
 * Sets visual styles and GDI text rendering before any window exists, then runs a LogViewer form
 * as the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace GARLAVEX.LogViewer
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new LogViewer());
        }
    }
}
