// Stand-in for the installers of System.ServiceProcess, which Mono does not implement.
// ServiceInstaller registers the service in the service control manager stand-in's folder (see
// ServiceController) and removes it again; ServiceProcessInstaller only holds the account.
using System.Collections;
using System.Configuration.Install;
using System.IO;

namespace System.ServiceProcess
{
    public enum ServiceAccount
    {
        LocalSystem = 2
    }

    public enum ServiceStartMode
    {
        Automatic = 2
    }

    public class ServiceProcessInstaller : Installer
    {
        public ServiceAccount Account { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }

    public class ServiceInstaller : Installer
    {
        public string ServiceName { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public ServiceStartMode StartType { get; set; }

        public override void Install(IDictionary stateSaver)
        {
            Directory.CreateDirectory(ServiceController.StateFolder);
            File.WriteAllLines(Path.Combine(ServiceController.StateFolder, ServiceName + ".service"), new string[] {
                "DisplayName=" + DisplayName,
                "ImagePath=" + Context.Parameters["assemblypath"],
                "StartType=" + StartType,
                "Description=" + Description });
            base.Install(stateSaver);
        }

        /// <summary>Stops the service if it runs, then removes it.</summary>
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            using (ServiceController Controller = new ServiceController { ServiceName = ServiceName })
            {
                if (Controller.Status != ServiceControllerStatus.Stopped)
                {
                    Controller.Stop();
                    Controller.WaitForStatus(ServiceControllerStatus.Stopped);
                }
            }
            foreach (string Extension in new string[] { ".service", ".status", ".pid" })
                File.Delete(Path.Combine(ServiceController.StateFolder, ServiceName + Extension));
        }
    }
}
