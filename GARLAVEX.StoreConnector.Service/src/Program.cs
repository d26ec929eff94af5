using System.Windows.Forms;
using System.ServiceProcess;

namespace GARLAVEX.StoreConnector
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new BrokerService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
