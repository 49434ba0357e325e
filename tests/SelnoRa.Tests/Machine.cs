using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelnoRa.Tests
{
    /// <summary>
    /// Stand-in PELRAVEL machines laid out by stubs/machine/machine.sh in the tests' output folder,
    /// which holds the programs as bin/ does. This process runs on its own machine, whose variables
    /// are set before the first registry use.
    /// </summary>
    internal static class Machine
    {
        internal const string SID = "S-1-5-21-1004336348-1177238915-682003330-1001";
        /// <summary>
        /// xunit's AppDomain gives its base folder without the trailing separator that a
        /// program's has, and that CurrentWorkPath is joined with.
        /// </summary>
        internal static readonly string Output = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "selnora-tests-" + Process.GetCurrentProcess().Id);
        internal static readonly string Folder = Path.Combine(Root, "inprocess");

        static Machine()
        {
            foreach (string Variable in Bash($". machine/machine.sh '{Folder}' && env -0").Split('\0').Where(x => x.Contains("=")))
                Environment.SetEnvironmentVariable(Variable.Substring(0, Variable.IndexOf('=')), Variable.Substring(Variable.IndexOf('=') + 1));
            UseOutputAsWorkPath();
        }

        /// <summary>
        /// Apart, since Mono sets up Class_DataCenter (AdvanceDB from SystemDrive) when it compiles
        /// a method that uses it: this one is compiled once the variables are set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UseOutputAsWorkPath()
        {
            Class_DataCenter.CurrentWorkPath = Output;
        }

        internal static string NewFolder(string Name)
        {
            return Path.Combine(Root, Name);
        }

        /// <summary>Runs a command in the output folder and returns what it printed.</summary>
        internal static string Bash(string Command)
        {
            ProcessStartInfo Info = new ProcessStartInfo("bash")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Output
            };
            using (Process process = Process.Start(Info))
            {
                process.StandardInput.Write(Command);
                process.StandardInput.Close();
                string Printed = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return Printed;
            }
        }

        /// <summary>A value as Mono stored it in another process's registry, or null.</summary>
        internal static string RegistryValue(string MachineFolder, string Key, string Name)
        {
            string Hive = Key.Substring(0, Key.IndexOf('\\'));
            string File = Path.Combine(MachineFolder, "registry", Hive, Key.Substring(Hive.Length + 1).ToLower().Replace('\\', '/'), "values.xml");
            return System.IO.File.Exists(File) ? XDocument.Load(File).Root.Elements("value").Where(x => (string)x.Attribute("name") == Name).Select(x => x.Value).FirstOrDefault() : null;
        }

        /// <summary>Waits up to a minute for what another process does; false if it never holds.</summary>
        internal static bool Eventually(Func<bool> Condition)
        {
            for (int i = 0; i < 240; i++, Thread.Sleep(250))
            {
                try
                {
                    if (Condition()) return true;
                }
                catch (Exception ex) when (ex is IOException || ex is System.Xml.XmlException || ex is InvalidDataException)
                {
                }
            }
            return false;
        }
    }
}
