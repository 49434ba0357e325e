/*
 * Runs ServiceControl.exe under Mono as a user would, each test in its own machine folder set up
 * by machine/machine.sh. The service's effects are checked through files and registry values in
 * that folder. Tests that install the service uninstall it in a finally block.
 */
using System.IO;
using QUABEVEL;
using Xunit;

namespace SelnoRa.Tests
{
    /// <summary>
    /// The programs as a user runs them: ServiceControl in the output folder, on a stand-in machine
    /// of its own.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Registry paths are prefixed with their hive, the form Machine.RegistryValue reads.
        /// </summary>
        private const string UserShellFolders = @"Users\" + Machine.SID + @"\Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders";
        private const string Parameters = @"LocalMachine\SYSTEM\ControlSet001\services\RAMDriv\Parameters";
        private const string Processing = @"LocalMachine\SYSTEM\ControlSet001\services\RAMDriv\ImageFileProcessing";

        private static string ServiceControl(string Folder, string Arguments)
        {
            // Sourcing machine.sh with the folder sets up that machine before mono starts. The
            // tests search the returned output for messages.
            return Machine.Bash($". machine/machine.sh '{Folder}' && mono ServiceControl.exe {Arguments}");
        }

        [Fact]
        public void UsageIsPrinted()
        {
            Assert.Contains("使用方法 : Servicecontrol [ install / uninstall ] [ Service Name ] [ AutoStart ]", ServiceControl(Machine.NewFolder("usage"), "/?"));
        }

        [Fact]
        public void InstallWithAutostartRunsTheLogonJob()
        {
            string Folder = Machine.NewFolder("install"), Drive = Folder + "/R";
            string Firefox = Folder + "/Users/alice/AppData/Roaming/Mozilla/Firefox/Profiles/abc.default/prefs.js";
            try
            {
                // Installing with autostart starts the service, which runs its logon job: filling
                // the drive and setting browser caches and backup settings.
                Assert.Contains("Service 安裝成功.", ServiceControl(Folder, "install SelnoRa autostart"));

                // Mono writes each registry key out within seconds, in the order the service changed them.
                Assert.True(Machine.Eventually(() => Machine.RegistryValue(Folder, Processing, "IntervalBackupActive") == "1"
                    && File.Exists(Drive + "/Game/save/slot1.dat")));
                Assert.Equal("Running", File.ReadAllText(Folder + "/services/SelnoRa.status"));
                Assert.Equal(Drive + @"\Cache-IE", Machine.RegistryValue(Folder, UserShellFolders, "Cache"));
                ShellLink Chrome = new ShellLink();
                Assert.True(Chrome.Load(Folder + "/Users/Public/Desktop/Google Chrome.lnk"));
                Assert.Equal(@"--disk-cache-dir=" + Drive + @"\Cache-Chrome", Chrome.ExecuteArguments);
                // The new cache directory and a capacity of 512 are written into the preferences,
                // with carriage returns dropped before matching. The old capacity of 1024 survives
                // in the .bak copy.
                Assert.Contains("user_pref(\"browser.cache.disk.parent_directory\", \"" + Drive + "\\\\Cache-Firefox\");\n"
                    + "user_pref(\"browser.cache.disk.capacity\", 512);", File.ReadAllText(Firefox).Replace("\r", ""));
                Assert.Contains("user_pref(\"browser.cache.disk.capacity\", 1024);", File.ReadAllText(Firefox + ".bak"));
                // Restore on boot and auto backup are recorded as False, while the driver's
                // LoadImage and SaveImage flags are both 1.
                Assert.Equal("False", Machine.RegistryValue(Folder, @"LocalMachine\SOFTWARE\PELRAVEL\RAMDisk", "RestoreOnBoot"));
                Assert.Equal("False", Machine.RegistryValue(Folder, @"LocalMachine\SOFTWARE\PELRAVEL\RAMDisk", "AutoBackup"));
                Assert.Equal("1", Machine.RegistryValue(Folder, Parameters, "LoadImage"));
                Assert.Equal("1", Machine.RegistryValue(Folder, Parameters, "SaveImage"));
                Assert.Equal("notes\n", File.ReadAllText(Drive + "/notes.txt"));
            }
            finally
            {
                ServiceControl(Folder, "uninstall SelnoRa");
            }
        }

        [Fact]
        public void UninstallRemovesTheServiceAndResetsTheIECache()
        {
            string Folder = Machine.NewFolder("uninstall");
            ServiceControl(Folder, "install SelnoRa autostart");
            // Waits until the service has set the cache folder, so the uninstall below does not
            // race the install.
            Assert.True(Machine.Eventually(() => Machine.RegistryValue(Folder, UserShellFolders, "Cache") == Folder + @"/R\Cache-IE"));
            // An unrelated service whose display name is part of this one's name.
            File.WriteAllText(Folder + "/services/Sel.service", "DisplayName=Sel\n");

            Assert.Contains("Service 移除成功.", ServiceControl(Folder, "uninstall SelnoRa"));
            Assert.False(File.Exists(Folder + "/services/SelnoRa.service"));
            Assert.Empty(System.Diagnostics.Process.GetProcessesByName("SelnoRa"));
            // After uninstall, the cache folder is back at the INetCache default.
            Assert.Equal(@"%USERPROFILE%\AppData\Local\Microsoft\Windows\INetCache", Machine.RegistryValue(Folder, UserShellFolders, "Cache"));
        }

        [Fact]
        public void ServiceStopsItselfOnAnotherBoard()
        {
            string Folder = Machine.NewFolder("otherboard");
            // The WMI file sits beside the machine folder, and WMI_REPOSITORY is exported so the
            // service reads a board of another maker.
            Directory.CreateDirectory(Folder + "-wmi");
            File.WriteAllText(Folder + "-wmi/wmi.txt", "Win32_BaseBoard\nManufacturer = OTHERBOARD\n");
            try
            {
                Machine.Bash($"export WMI_REPOSITORY='{Folder}-wmi/wmi.txt' && . machine/machine.sh '{Folder}' && mono ServiceControl.exe install SelnoRa autostart");
                // On that board the service stops itself, and its status file reads Stopped.
                Assert.True(Machine.Eventually(() => File.ReadAllText(Folder + "/services/SelnoRa.status") == "Stopped"));
                Assert.Equal(@"%USERPROFILE%\AppData\Local\Microsoft\Windows\INetCache", Machine.RegistryValue(Folder, UserShellFolders, "Cache"));
            }
            finally
            {
                ServiceControl(Folder, "uninstall SelnoRa");
            }
        }
    }
}
