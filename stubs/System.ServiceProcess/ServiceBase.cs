// Stand-in for .NET's ServiceBase (System.ServiceProcess), the service side of Windows' service
// control manager, which Mono does not implement. Run reports Running, calls OnStart and, once a
// ServiceController asks for a stop (or the service calls Stop), calls OnStop, reports Stopped and
// returns. State lives in the folder that ServiceController describes.
using System.ComponentModel;
using System.Threading;

namespace System.ServiceProcess
{
    public class ServiceBase : Component
    {
        private readonly ManualResetEvent StopRequested = new ManualResetEvent(false);

        public string ServiceName { get; set; }

        protected virtual void OnStart(string[] args)
        {
        }

        protected virtual void OnStop()
        {
        }

        public void Stop()
        {
            StopRequested.Set();
        }

        /// <summary>
        /// Hosts the first service. As on Windows for a service in its own process, it runs as the
        /// service that the control manager started, whatever its ServiceName says.
        /// </summary>
        public static void Run(ServiceBase[] ServicesToRun)
        {
            ServiceBase Service = ServicesToRun[0];
            string Name = Environment.GetEnvironmentVariable("SCM_SERVICE_NAME") ?? Service.ServiceName;

            ServiceController.WriteStatus(Name, ServiceControllerStatus.Running);
            Service.OnStart(new string[0]);
            while (!Service.StopRequested.WaitOne(250) && ServiceController.ReadStatus(Name) != ServiceControllerStatus.StopPending)
            {
            }
            Service.OnStop();
            ServiceController.WriteStatus(Name, ServiceControllerStatus.Stopped);
        }
    }
}
