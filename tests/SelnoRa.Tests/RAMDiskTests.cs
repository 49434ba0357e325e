/*
 * Exercises Class_RAMDisk against the files and registry keys of a prepared machine folder. It
 * covers device status read from Devices.txt, backup settings and image saving, copying Advance
 * database entries onto the drive, and resetting browser caches. Tests that alter shared state
 * restore it in finally blocks so later tests see the default machine. That state includes
 * Devices.txt, registry values, WMI_REPOSITORY and a running image program.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Win32;
using QUABEVEL;
using Xunit;

namespace SelnoRa.Tests
{
    /// <summary>
    /// Class_RAMDisk's rules, run in this process on its stand-in machine.
    /// </summary>
    public class RAMDiskTests
    {
        /// <summary>
        /// These LocalMachine subkeys hold the drive driver's settings, which the tests read back
        /// after each call.
        /// </summary>
        private const string Parameters = @"SYSTEM\ControlSet001\services\RAMDriv\Parameters\";
        private const string Processing = @"SYSTEM\ControlSet001\services\RAMDriv\ImageFileProcessing\";
        private readonly string Folder = Machine.Folder;

        [Fact]
        public void StatusIsReadFromTheDevice()
        {
            try
            {
                // Each case is a "device name=state" line. Only the named device's state counts,
                // so another device reporting Running yields UnKnow. Running maps to Starting and
                // Disabled to Stoped.
                foreach (var Case in new[] { ("PELRAVEL RAMDrive=Running", Class_RAMDisk.Enum_Status.Starting), ("PELRAVEL RAMDrive=Disabled", Class_RAMDisk.Enum_Status.Stoped),
                                             ("PELRAVEL RAMDrive=WaitRestart", Class_RAMDisk.Enum_Status.WaitRestart), ("Other Drive=Running", Class_RAMDisk.Enum_Status.UnKnow) })
                {
                    File.WriteAllText(Machine.Output + "Devices.txt", Case.Item1);
                    Assert.Equal(Case.Item2, Class_RAMDisk.GetStatus);
                }
            }
            finally
            {
                File.WriteAllText(Machine.Output + "Devices.txt", "PELRAVEL RAMDrive=Running");
            }
        }

        [Fact]
        public void BackupSettingsAreWrittenAndAnImageIsSaved()
        {
            string Image = Folder + "/C/RAMDiskImage.img";
            File.WriteAllText(Folder + "/R/image.txt", "on the drive");
            try
            {
                // Each pair is an interval choice and the number SetBackup stores for it: 0 gives
                // 600, 1 gives 1800 and 3 gives 7200.
                foreach (var Case in new[] { (0, 600), (1, 1800), (3, 7200) })
                {
                    File.Delete(Image);
                    Assert.Equal("0000", Class_RAMDisk.SetBackup(true, true, Case.Item1));
                    // The interval is stored as a 4-byte binary value, so it is read back with
                    // BitConverter.
                    Assert.Equal(Case.Item2, BitConverter.ToInt32((byte[])Registry.LocalMachine.OpenSubKey(Processing).GetValue("IntervalBackupTime"), 0));
                }
                Assert.Equal(1, Registry.LocalMachine.OpenSubKey(Parameters).GetValue("LoadImage"));
                Assert.Equal(1, Registry.LocalMachine.OpenSubKey(Parameters).GetValue("SaveImage"));
                Assert.Equal(1, Registry.LocalMachine.OpenSubKey(Processing).GetValue("IntervalBackupActive"));
                // Saving runs in a separate image program. The test waits until the image opens as
                // a zip archive that lists image.txt.
                Assert.True(Machine.Eventually(() =>
                {
                    using (ZipArchive Zip = ZipFile.OpenRead(Image)) return Zip.Entries.Any(x => x.FullName == "image.txt");
                }));
            }
            finally
            {
                // Stops the image program so it cannot overwrite the image while a later test uses
                // it.
                Class_CallExternal.Process_Kill("RAMDiskImage");
                File.Delete(Folder + "/R/image.txt");
            }
        }

        [Fact]
        public void BackupNowKeepsTheImageAndReportsAFailedSave()
        {
            string Image = Folder + "/C/RAMDiskImage.img", NotAProgram = Folder + "/C/NotAProgram.exe";
            RegistryKey Key = Registry.LocalMachine.OpenSubKey(Processing, true);
            object ProgramPath = Key.GetValue("ProgramPath");
            // An image program still saving from another test would replace the image.
            Class_CallExternal.Process_Kill("RAMDiskImage");
            File.WriteAllText(Image, "last image");
            File.WriteAllText(NotAProgram, "not a program");
            try
            {
                Key.SetValue("ProgramPath", Folder + "/C/Missing.exe");
                // A missing program gives "0001" and leaves the earlier image untouched.
                Assert.Equal("0001", Class_RAMDisk.BackupNow());
                Assert.Equal("last image", File.ReadAllText(Image));

                Key.SetValue("ProgramPath", NotAProgram);
                // A file that exists but cannot run gives "0002".
                Assert.Equal("0002", Class_RAMDisk.BackupNow());
            }
            finally
            {
                Key.SetValue("ProgramPath", ProgramPath);
            }
        }

        [Fact]
        public void AdvanceEntriesAreCopiedOntoTheDrive()
        {
            string Drive = Machine.NewFolder("advance");
            Directory.CreateDirectory(Drive);
            using (SQLiteConnection Connection = new SQLiteConnection("Data source=" + Folder + "/C/PELRAVEL/RAMDisk/AdvanceDB.db"))
            {
                Connection.Open();
                // Adds an entry whose file does not exist.
                SQLiteCommand Insert = new SQLiteCommand("INSERT INTO Advance (UsingType, Name, FullPath) VALUES ('File', @Name, @FullPath)", Connection);
                Insert.Parameters.AddWithValue("@Name", "gone.txt");
                Insert.Parameters.AddWithValue("@FullPath", Folder + "/Data/gone.txt");
                Insert.ExecuteNonQuery();
            }

            // The failed entry is reported as "Error:", its name and a pipe. The next two asserts
            // show that the other entries are still copied.
            Assert.Equal("Error:gone.txt|", Class_RAMDisk.SetAdvanceCachePathData(Drive));
            Assert.Equal("notes\n", File.ReadAllText(Drive + "/notes.txt"));
            Assert.Equal("slot1\n", File.ReadAllText(Drive + "/Game/save/slot1.dat"));
        }

        [Fact]
        public void DeselectedBrowsersAreReset()
        {
            string UserShellFolders = Machine.SID + @"\Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders";
            string Prefs = Folder + "/Users/alice/AppData/Roaming/Mozilla/Firefox/Profiles/abc.default/prefs.js";
            string Repository = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            try
            {
                // Each case pairs an OS version as WMI reports it with the folder the default
                // cache path ends in. Version 10.0 gets INetCache, while 6.1, 5.1 and an empty
                // version get Temporary Internet Files.
                foreach (var Case in new[] { ("6.1.7601", "Temporary Internet Files"), ("10.0.19045", "INetCache"), ("5.1.2600", "Temporary Internet Files"), ("", "Temporary Internet Files") })
                {
                    File.WriteAllText(Folder + "/wmi.txt", "Win32_OperatingSystem\nVersion = " + Case.Item1 + "\n");
                    Environment.SetEnvironmentVariable("WMI_REPOSITORY", Folder + "/wmi.txt");
                    // Option 0 selects no browser, so the cache settings checked below are reset.
                    Assert.Equal("0000", Class_RAMDisk.SetOption(true, 0));
                    // DoNotExpandEnvironmentNames keeps %USERPROFILE% unexpanded, so the stored
                    // string itself is compared.
                    Assert.Equal(@"%USERPROFILE%\AppData\Local\Microsoft\Windows\" + Case.Item2, Registry.Users.OpenSubKey(UserShellFolders + @"\").GetValue("Cache", null, RegistryValueOptions.DoNotExpandEnvironmentNames));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("WMI_REPOSITORY", Repository);
            }
            ShellLink Chrome = new ShellLink();
            Assert.True(Chrome.Load(Folder + "/Users/Public/Desktop/Google Chrome.lnk"));
            Assert.Equal("", Chrome.ExecuteArguments);
            // Only the cache lines leave the preferences file, and the other preferences stay.
            Assert.DoesNotContain("browser.cache.disk", File.ReadAllText(Prefs));
            Assert.Contains("browser.startup.homepage", File.ReadAllText(Prefs));
            Assert.Equal("False", Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PELRAVEL\RAMDisk\").GetValue("Cache_Firefox"));
        }

        [Fact]
        public void NothingIsChangedWithoutDriveSizeOrUser()
        {
            string ProfileList = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\" + Machine.SID;
            // Each case removes one value SetOption needs. Without it, SetOption returns "0100".
            foreach (var Case in new[] { (Parameters, "DriveLetter"), (Parameters, "DiskSize"), (ProfileList, "ProfileImagePath") })
            {
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(Case.Item1, true);
                object Value = Key.GetValue(Case.Item2);
                Key.DeleteValue(Case.Item2);
                try
                {
                    Assert.Equal("0100", Class_RAMDisk.SetOption(true, 7));
                }
                finally
                {
                    // DiskSize is written back as binary and the others as strings.
                    Key.SetValue(Case.Item2, Value, Case.Item2 == "DiskSize" ? RegistryValueKind.Binary : RegistryValueKind.String);
                }
            }
        }
    }
}
