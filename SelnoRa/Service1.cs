/*
 * Runs as a Windows service that waits for a user login, reads the baseboard manufacturer and
 * stops itself unless that string contains one of two vendor names. On a match, and only while
 * Class_RAMDisk reports Starting, it rebuilds the browser flag set from registry switches, creates
 * per-browser cache folders on the RAM disk drive and reapplies the options. It then replays
 * one-shot restore and backup requests and may point cache paths at the drive. Stopping the
 * service calls StopListen on its Server.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using System.Security.Principal;
using System.Management;
using Microsoft.Win32;
using QUABEVEL;
using System.IO;

namespace SelnoRa
{
    public partial class Service1 : ServiceBase
    {
        private Class_Server Server = new Class_Server();

        public Service1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the Manufacturer of the first Win32_BaseBoard result, or an empty string when
        /// there is no result or the value is null; later results are never read.
        /// </summary>
        private static string getBaseBoardManufacturer()
        {
            WqlObjectQuery winQuery = new WqlObjectQuery("SELECT Manufacturer FROM Win32_BaseBoard");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(winQuery);
            foreach (ManagementObject item in searcher.Get())
            {
                if (item.Properties["Manufacturer"].Value == null) return "";
                return (string)item.Properties["Manufacturer"].Value;
            }
            return "";
        }

        protected override async void OnStart(string[] args)
        {
            // If the login wait is still pending, OnStart returns to the service control manager
            // here and the rest runs later, so startup is not blocked.
            await QUABEVEL.API.WaitForLogin();

            string strCachePath = "";
            bool bool_restoreonboot,bool_autobackup;
            bool PELRAVEL_Data = false;
            QUABEVEL.Class_Log.Print("getBaseBoardManufacturer : " + getBaseBoardManufacturer());

            // The manufacturer is queried again for each check, and the match is case-insensitive
            // through ToUpper and Contains.
            if (getBaseBoardManufacturer().ToUpper().Contains("PELRAVEL") || getBaseBoardManufacturer().ToUpper().Contains("SYVANO")) PELRAVEL_Data = true;
            if (PELRAVEL_Data)
            {
                if (Class_RAMDisk.GetStatus == Class_RAMDisk.Enum_Status.Starting)
                {
                    strCachePath = Class_RAMDisk.GetDriveLetter();
                    try
                    {
                        // flags accumulates the Enum_BrowserName value of each browser enabled in
                        // the registry and is then passed to SetOption.
                        int flags = 0;

                        if (Class_Registry.GetKeyBoolValue("", "Cache_IE") == true)
                        {
                            flags += (int)Enum_BrowserName.IE;
                        }

                        if (Class_Registry.GetKeyBoolValue("", "Cache_Chrome") == true)
                        {
                            flags += (int)Enum_BrowserName.Chrome;
                            // Chrome and Firefox get their own cache folders on the RAM disk
                            // drive; IE gets no folder here.
                            if (!Directory.Exists(strCachePath + @"\Cache-Chrome\"))
                                Directory.CreateDirectory(strCachePath + @"\Cache-Chrome\");
                        }

                        if (Class_Registry.GetKeyBoolValue("", "Cache_Firefox") == true)
                        {
                            flags += (int)Enum_BrowserName.Firefox;
                            if (!Directory.Exists(strCachePath + @"\Cache-Firefox\"))
                                Directory.CreateDirectory(strCachePath + @"\Cache-Firefox\");
                        }

                        // A result other than "0000" is only logged, and exceptions are caught and
                        // logged, so neither stops the service.
                        if (!Class_RAMDisk.SetOption(true, flags).Equals("0000"))
                            Class_Log.Print($"# After reboot SetOption() : {flags.ToString()} >> Error.");
                    }
                    catch (Exception ex)
                    {
                        Class_Log.Print("# After reboot SetOption() >> Error.", ex);
                    }

                    bool_restoreonboot = Class_Registry.GetKeyBoolValue("", "RestoreOnBoot");
                    bool_autobackup = Class_Registry.GetKeyBoolValue("", "AutoBackup");
                    if (bool_restoreonboot || bool_autobackup)
                    {
                        // Both switches are cleared before SetBackup runs, so each request applies
                        // to one boot only, even if SetBackup then fails.
                        Class_Registry.SetKeyValue("", "RestoreOnBoot", "False", RegistryValueKind.String);
                        Class_Registry.SetKeyValue("", "AutoBackup", "False", RegistryValueKind.String);

                        if (!Class_RAMDisk.SetBackup(bool_restoreonboot, bool_autobackup, -1).Equals("0000"))
                            Class_Log.Print("# After reboot SetBackup() >> Error.");
                    }

                    // Cache paths move to the RAM disk when restore-on-boot is off, or when a
                    // restore request was just replayed.
                    if (!Class_RAMDisk.IsRestoreOnBoot || bool_restoreonboot)
                        Class_RAMDisk.SetAdvanceCachePathData(strCachePath);
                }
            }
            else
            {
                // A non-matching board makes the service stop itself, which in turn runs OnStop.
                Stop();
            }
        }

        protected override void OnStop()
        {
            Server.StopListen();
        }
    }
}
