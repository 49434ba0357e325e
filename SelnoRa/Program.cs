/*
 * Hosts a single Service1 instance in the service control manager; ServiceBase.Run blocks until
 * the service stops.
 */
using System.ServiceProcess;

namespace SelnoRa
{
    static class Program
    {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new Service1()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
