/*
 * Installs the service to run as LocalSystem with automatic start. On uninstall, it first resets
 * the current user's Cache shell-folder value to a default path, chosen from the Windows version
 * reported by WMI, and then calls base.Uninstall. When the saved state is null, uninstall does
 * nothing at all, and the base uninstall is skipped as well.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using Microsoft.Win32;
using QUABEVEL;

namespace SelnoRa
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        public override void Uninstall(System.Collections.IDictionary mySavedState)
        {
            if (mySavedState != null)
            {
                string strPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders\";
                string[] strWMI = QUABEVEL.Class_WMI.GetWMIValue("Win32_OperatingSystem", "Version");
                // With no WMI version value available, the older Temporary Internet Files path is
                // written.
                if(strWMI == null || (strWMI != null && strWMI[0] == null && string.IsNullOrEmpty(strWMI[0])) )
                {
                    Class_Registry.SetExternKeyValue(Registry.Users, $@"{API.CurrentUserSID}\{strPath}", "Cache", @"%USERPROFILE%\AppData\Local\Microsoft\Windows\Temporary Internet Files", RegistryValueKind.ExpandString);
                } else
                {
                    // Versions are matched by prefix: 6.0 to 6.2 get Temporary Internet Files, 6.3
                    // and 10.0 get INetCache, and anything else falls back to Temporary Internet
                    // Files. For example, "10.0.19045" starts with "10.0." so INetCache is
                    // written.
                    if (strWMI[0].IndexOf("6.0.") == 0 || strWMI[0].IndexOf("6.1.") == 0 || strWMI[0].IndexOf("6.2.") == 0)
                        Class_Registry.SetExternKeyValue(Registry.Users, $@"{API.CurrentUserSID}\{strPath}", "Cache", @"%USERPROFILE%\AppData\Local\Microsoft\Windows\Temporary Internet Files", RegistryValueKind.ExpandString);
                    else if (strWMI[0].IndexOf("6.3.") == 0 || strWMI[0].IndexOf("10.0.") == 0)
                        Class_Registry.SetExternKeyValue(Registry.Users, $@"{API.CurrentUserSID}\{strPath}", "Cache", @"%USERPROFILE%\AppData\Local\Microsoft\Windows\INetCache", RegistryValueKind.ExpandString);
                    else
                        Class_Registry.SetExternKeyValue(Registry.Users, $@"{API.CurrentUserSID}\{strPath}", "Cache", @"%USERPROFILE%\AppData\Local\Microsoft\Windows\Temporary Internet Files", RegistryValueKind.ExpandString);
                }
                base.Uninstall(mySavedState);
            }
        }
    }
}
