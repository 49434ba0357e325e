/*
 * Holds shared static settings: the ServiceStatus flag Class_Log checks before writing, the base
 * directory, and the AdvanceDB SQLite path under the system drive.
 */
using System;
using Microsoft.Win32;
using QUABEVEL;

namespace SelnoRa
{
    class Class_DataCenter
    {
        public Class_DataCenter() { }

        internal static bool ServiceStatus = true;
        internal static string Key = "YOUR_KEY_HERE";
        internal static string CurrentWorkPath = AppDomain.CurrentDomain.BaseDirectory;
        internal static string AdvanceDB = Environment.GetEnvironmentVariable("SystemDrive") + @"\PELRAVEL\RAMDisk\AdvanceDB.db";      
    }
}
