// Stand-in for installutil's ManagedInstallerClass (System.Configuration.Install), which Mono does
// not implement: it runs the [RunInstaller(true)] installers of an assembly, saving their state in
// <assembly>.InstallState at install and handing it back at uninstall.
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace System.Configuration.Install
{
    public static class ManagedInstallerClass
    {
        /// <summary>
        /// Arguments as installutil takes them: "/u" to uninstall, "/LogFile=" (no log is written
        /// here) and the assembly's path. A missing assembly or a failing installer throws.
        /// </summary>
        public static void InstallHelper(string[] args)
        {
            bool Uninstall = args.Any(x => x.Equals("/u", StringComparison.OrdinalIgnoreCase) || x.Equals("/uninstall", StringComparison.OrdinalIgnoreCase));
            string AssemblyPath = Path.GetFullPath(args.Last(x => !x.StartsWith("/") && !x.StartsWith("-")));
            string StatePath = Path.ChangeExtension(AssemblyPath, ".InstallState");
            Assembly Target = Assembly.LoadFrom(AssemblyPath);

            foreach (Type item in Target.GetTypes().Where(x => typeof(Installer).IsAssignableFrom(x) && x.GetCustomAttributes<RunInstallerAttribute>().Any(a => a.RunInstaller)))
            {
                Installer installer = (Installer)Activator.CreateInstance(item);
                installer.Context = new InstallContext();
                installer.Context.Parameters["assemblypath"] = AssemblyPath;

                if (Uninstall)
                {
                    IDictionary SavedState = null;
                    if (File.Exists(StatePath))
                        using (FileStream fs = File.OpenRead(StatePath))
                            SavedState = (IDictionary)new BinaryFormatter().Deserialize(fs);
                    installer.Uninstall(SavedState);
                    File.Delete(StatePath);
                }
                else
                {
                    IDictionary StateSaver = new Hashtable();
                    installer.Install(StateSaver);
                    using (FileStream fs = File.Create(StatePath))
                        new BinaryFormatter().Serialize(fs, StateSaver);
                }
            }
        }
    }
}
