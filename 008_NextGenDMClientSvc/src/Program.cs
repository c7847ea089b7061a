using System.ServiceProcess;

using RENTADEX.Logging;

namespace NextGenDMClientSvc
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
                new NextGen_ClientService()
            };
            // Blocks and hands this thread to the service control manager until the service stops.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
