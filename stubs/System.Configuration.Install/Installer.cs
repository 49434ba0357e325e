// Stand-in for .NET Framework's System.Configuration.Install (installutil's part), which Mono does
// not implement. Only the members the project calls, plus the Context that hands the installed
// assembly's path to the installers.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace System.Configuration.Install
{
    public class Installer : Component
    {
        public InstallerCollection Installers { get; } = new InstallerCollection();

        public InstallContext Context { get; set; }

        /// <summary>Installs the nested installers in order.</summary>
        public virtual void Install(IDictionary stateSaver)
        {
            foreach (Installer item in Installers)
            {
                item.Context = Context;
                item.Install(stateSaver);
            }
        }

        /// <summary>Uninstalls the nested installers in reverse order.</summary>
        public virtual void Uninstall(IDictionary savedState)
        {
            for (int i = Installers.Count - 1; i >= 0; i--)
            {
                Installers[i].Context = Context;
                Installers[i].Uninstall(savedState);
            }
        }
    }

    public class InstallerCollection : List<Installer>
    {
    }

    public class InstallContext
    {
        /// <summary>The command line's parameters; "assemblypath" names the installed assembly.</summary>
        public StringDictionary Parameters { get; } = new StringDictionary();
    }
}
