/*
 * Configures a RAM disk driver through its Parameters and ImageFileProcessing registry keys, and
 * drives a DeviceManager.exe helper to list, enable or disable the device. The helper's text
 * output is parsed into Enum_Status. SetOption points browser caches at folders on that drive by
 * editing a per-user registry value, shortcut arguments and prefs.js. SetAdvanceCachePathData
 * copies the files listed in the SQLite advance-cache table onto the drive. The backup methods
 * share one order: stop the backup service, kill the RAMDiskImage process, change settings, then
 * run the program at ProgramPath. Most operations return four-character codes, with "0000" meaning
 * success and catch blocks logging and returning "0099".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using QUABEVEL;

namespace SelnoRa
{
    /// <summary>
    /// Class_RAMDisk
    /// </summary>
    internal static class Class_RAMDisk
    {
        /// <summary>
        /// 加速快取路徑的3個欄位 : UsingType / FullPath / Name
        /// UsingType = File / Folder
        /// </summary>
        internal struct Struct_AdvanceCacheData
        {
            /// <summary>
            /// 資料夾/檔案功能時的類型
            /// </summary>
            internal String UsingType { get; set; }

            /// <summary>
            /// 快取的完整路徑
            /// </summary>
            internal String FullPath { get; set; }

            /// <summary>
            /// 快取路徑的名稱
            /// </summary>
            internal String Name { get; set; }
        }

        /// <summary>
        /// RAMDisk的狀態
        /// </summary>
        internal enum Enum_Status
        {
            /// <summary>
            /// Returned when the helper cannot be run, prints nothing, or its output matches none
            /// of the recognised lines.
            /// </summary>
            UnKnow,        // 無法判斷目前的狀態
            /// <summary>
            /// Despite the name, this is the running state, chosen when an output line reads
            /// exactly "Device_ProblemCode : 0".
            /// </summary>
            Starting,      // 開啟
            /// <summary>
            /// Chosen for a "Device_ProblemCode : 22" line, or when no line contains "DevNodeStatus
            /// :" at all.
            /// </summary>
            Stoped,        // 關閉
            /// <summary>
            /// Chosen when the specific DevNodeStatus line appears. SwitchRAMDiskStatus starts from
            /// this state with a Disable then Enable cycle instead of a plain Enable.
            /// </summary>
            WaitRestart
        }

        /// <summary>
        /// RAMDisk切換狀態
        /// </summary>
        internal enum Enum_SwitchStatus
        {
            /// <summary>
            /// Enables the device. Failures give codes 01xx when starting from Stoped and 02xx when
            /// starting from WaitRestart or UnKnow.
            /// </summary>
            Start,        // 開啟
            /// <summary>
            /// Disables the device from Starting or WaitRestart. Failures give codes 03xx.
            /// </summary>
            Stop          // 關閉
        }

        /// <summary>
        /// 註冊表：RAMDisk參數
        /// </summary>
        private static String Reg_RAMDisk_Parameters = @"SYSTEM\ControlSet001\services\RAMDriv\Parameters\";

        /// <summary>
        /// 註冊表：RAMDisk備份還原相關
        /// </summary>
        private static String Reg_RAMDisk_Processing = @"SYSTEM\ControlSet001\services\RAMDriv\ImageFileProcessing\";

        /// <summary>
        /// 註冊表：IE相關
        /// </summary>
        private static String Reg_IE = @"Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders\";

        /// <summary>
        /// 捷徑類別
        /// </summary>
        private static ShellLink shellLink = new ShellLink();

        /// <summary>
        /// 設定最大可使用RAM大小
        /// </summary>
        internal static void SetMaxAllowRAMSize()
        {
            // Both counts come from the driver's Parameters key. The allowed count is the maximum
            // minus the excluded count, so 8 maximum and 2 excluded writes 6.
            Int32 MaxNPAGEPoolBanks = Class_Registry.GetExternKeyValue_DWord(Reg_RAMDisk_Parameters, "MaxNPAGEPoolBanks");
            Int32 ExcludedNPAGEPoolBanks = Class_Registry.GetExternKeyValue_DWord(Reg_RAMDisk_Parameters, "ExcludedNPAGEPoolBanks");

            // Only a positive maximum leads to a write; otherwise AllowedNPAGEPoolBanks keeps
            // whatever value it already has.
            if (MaxNPAGEPoolBanks > 0)
                Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "AllowedNPAGEPoolBanks", MaxNPAGEPoolBanks - ExcludedNPAGEPoolBanks, RegistryValueKind.DWord);
        }

        /// <summary>
        /// [Function] 設定 RAMDrive
        /// </summary>
        /// <param name="DiskLetter"></param>
        /// <param name="VolumeName"></param>
        /// <param name="DiskSize"></param>
        /// <param name="DiskFormat"></param>
        /// <returns></returns>
        internal static String SetSetting(String DiskLetter, String VolumeName, String DiskSize, String DiskFormat)
        {
            // Each non-empty argument is written in turn, so a caller can change one setting alone
            // by passing empty strings for the rest. The first failed write returns its own code,
            // "0001" to "0004" in argument order, and values written before it stay written.
            try
            {
                // 設定DiskLetter
                if (!String.IsNullOrEmpty(DiskLetter))
                {
                    if (!Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "DriveLetter", DiskLetter, RegistryValueKind.String))
                        return "0001";
                }

                // 設定VolumeName
                if (!String.IsNullOrEmpty(VolumeName))
                {
                    if (!Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "VolumeName", VolumeName, RegistryValueKind.String))
                        return "0002";
                }

                // 設定DiskSize
                if (!String.IsNullOrEmpty(DiskSize))
                {
                    // DiskSize arrives in megabytes and is stored in bytes, so "512" becomes 512 *
                    // 1024 * 1024 = 536870912. Text that is not a non-negative number makes
                    // Convert.ToUInt64 throw, which ends in the catch with "0099".
                    UInt64 DiskSize_Temp = Convert.ToUInt64(DiskSize) * 1024 * 1024;

                    // BitConverter.GetBytes on a UInt64 yields eight bytes in machine byte order,
                    // stored as REG_BINARY. SetOption reads the same eight bytes back with
                    // BitConverter.ToInt64.
                    if (!Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "DiskSize", BitConverter.GetBytes(DiskSize_Temp), RegistryValueKind.Binary))
                        return "0003";
                }

                // 設定DiskFormat
                if (!String.IsNullOrEmpty(DiskFormat))
                {
                    if (!Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "Format", DiskFormat, RegistryValueKind.String))
                        return "0004";
                }

                // Reached only when every non-empty argument was written.
                return "0000";
            }
            catch (Exception ex)
            {
                // The raw arguments are logged ahead of the exception so the input that failed can
                // be seen.
                Class_Log.Print(String.Format("# SetSetting() : {0}, {1}, {2}, {3}", DiskLetter, VolumeName, DiskSize, DiskFormat));
                Class_Log.Print("# SetSetting() >> Error.", ex);
                return "0099";
            }
        }

        /// <summary>
        /// [Function] 設定 相關優化加速設定
        /// </summary>
        /// <param name="WriteRegistry"> 要不要將結果寫入Registry </param>
        /// <param name="Change_Option"> Enum_BrowserName 的值 </param>
        /// <returns></returns>
        internal static String SetOption(Boolean WriteRegistry, Int32 Change_Option)
        {
            // Change_Option is compared against Enum_BrowserName members through GetHashCode,
            // which for an enum returns its underlying integer value. The three browser blocks run
            // independently, each either turning its cache on or undoing it. When IE is off, the
            // per-user Cache value is reset according to the OS version prefix: "6.1.7601" gives
            // the Temporary Internet Files path, "10.0.19045" gives INetCache, and a missing or
            // unmatched version falls back to Temporary Internet Files.
            try
            {
                // 取得Win32_OperatingSystem資訊的Version
                String[] OSVersion = Class_WMI.GetWMIValue("Win32_OperatingSystem", "Version");

                // 取得目前要寫的路徑 (Drive)
                String DiskLetter = Class_Registry.GetExternKeyValue_String(Reg_RAMDisk_Parameters, "DriveLetter");

                // 取得目前要寫的大小 (MB)
                Byte[] bDiskSize = Class_Registry.GetExternKeyValue_ArrayByte(Reg_RAMDisk_Parameters, "DiskSize");
                // The stored byte count is turned back into megabytes, so 536870912 bytes / 1024 /
                // 1024 = 512. A missing value gives 0, which fails the guard below and returns
                // "0100". An array shorter than eight bytes makes ToInt64 throw, which ends in
                // "0099".
                Int32 DiskSize = bDiskSize == null ? 0 : Convert.ToInt32(BitConverter.ToInt64(bDiskSize, 0) / 1024 / 1024);

                // 取得當前使用者的路徑 (使用到是IE)
                String CurrentUserPath = API.CurrentUserPath;

                // 需要做路徑正確性的判斷
                if (!String.IsNullOrEmpty(CurrentUserPath) && !String.IsNullOrEmpty(DiskLetter) && DiskSize > 0)
                {
                    // --------------------------------------------------------------------------------
                    // IE
                    // --------------------------------------------------------------------------------
                    if (Change_Option.Equals(Enum_BrowserName.All_Browser.GetHashCode()) ||
                        Change_Option.Equals(Enum_BrowserName.IE.GetHashCode()) ||
                        Change_Option.Equals(Enum_BrowserName.IE_Chrome.GetHashCode()) ||
                        Change_Option.Equals(Enum_BrowserName.IE_Firefox.GetHashCode()))
                    {
                        // 將 「Cache_IE」 的值設定為 True
                        Class_Registry.SetKeyValue("", "Cache_IE", "True", RegistryValueKind.String);

                        // 則設定該路徑
                        Class_Registry.SetExternKeyValue(Registry.Users, API.CurrentUserSID + @"\" + Reg_IE, "Cache", DiskLetter + @"\Cache-IE", RegistryValueKind.ExpandString);
                    }
                    else
                    {
                        // 是 WriteRegistry 時才寫入false
                        if (WriteRegistry)
                            Class_Registry.SetKeyValue("", "Cache_IE", "False", RegistryValueKind.String);

                        // 如果前面函式傳回來的結果有問題，就用最廣泛使用的方式
                        if (OSVersion == null || (OSVersion != null && OSVersion[0] == null) || (String.IsNullOrEmpty(OSVersion[0])))
                        {
                            // 則將該路徑設定回預設
                            Class_Registry.SetExternKeyValue(Registry.Users, API.CurrentUserSID + @"\" + Reg_IE, "Cache", @"%USERPROFILE%\AppData\Local\Microsoft\Windows\Temporary Internet Files", RegistryValueKind.ExpandString);
                        }
                        else
                        {
                            // 是否為 Windows VISTA 或是 Windows 7 或是 Windows 8 （注意：此處為OSVersion）
                            if ((OSVersion[0].IndexOf("6.0.") == 0) || (OSVersion[0].IndexOf("6.1.") == 0) || (OSVersion[0].IndexOf("6.2.") == 0))
                            {
                                // 則將該路徑設定回預設
                                Class_Registry.SetExternKeyValue(Registry.Users, API.CurrentUserSID + @"\" + Reg_IE, "Cache", @"%USERPROFILE%\AppData\Local\Microsoft\Windows\Temporary Internet Files", RegistryValueKind.ExpandString);
                            }
                            else if ((OSVersion[0].IndexOf("6.3.") == 0) || (OSVersion[0].IndexOf("10.0.") == 0))  // 如果是 Windows 8.1 或 Windows 10
                            {
                                // 則將該路徑設定回微軟新預設
                                Class_Registry.SetExternKeyValue(Registry.Users, API.CurrentUserSID + @"\" + Reg_IE, "Cache", @"%USERPROFILE%\AppData\Local\Microsoft\Windows\INetCache", RegistryValueKind.ExpandString);
                            }
                            else
                            {
                                // 則將該路徑設定回預設
                                Class_Registry.SetExternKeyValue(Registry.Users, API.CurrentUserSID + @"\" + Reg_IE, "Cache", @"%USERPROFILE%\AppData\Local\Microsoft\Windows\Temporary Internet Files", RegistryValueKind.ExpandString);
                            }
                        }

                        // 刪除暫存
                        try
                        {
                            // Deleting the IE cache folder recursively is best effort: a missing
                            // folder or a locked file is swallowed, and the browser blocks that
                            // follow still run.
                            Directory.Delete(DiskLetter + @"\Cache-IE", true);
                        }
                        catch { }
                    }

                    // --------------------------------------------------------------------------------
                    // Chrome
                    // --------------------------------------------------------------------------------
                    if (Class_Registry.IsExternKeyExist(@"Software\Google\Update\ClientState"))
                    {
                        // The Chrome block runs only when IsExternKeyExist finds the ClientState
                        // key. Its cache is enabled for All_Browser, Chrome, Chrome_Firefox and
                        // IE_Chrome.
                        if (Change_Option.Equals(Enum_BrowserName.All_Browser.GetHashCode()) ||
                            Change_Option.Equals(Enum_BrowserName.Chrome.GetHashCode()) ||
                            Change_Option.Equals(Enum_BrowserName.Chrome_Firefox.GetHashCode()) ||
                            Change_Option.Equals(Enum_BrowserName.IE_Chrome.GetHashCode()))
                        {
                            // The cache folder is created before any shortcut is pointed at it.
                            Class_FileIO.CreateFolderName(DiskLetter + @"\Cache-Chrome");

                            // 將 「Cache_Chrome」 的值設定為 True
                            Class_Registry.SetKeyValue("", "Cache_Chrome", "True", RegistryValueKind.String);

                            // 1. Public         : $(Environment.SpecialFolder.Desktop)
                            // 2. Public         : $("%ProgramData%\Microsoft\Windows\Start Menu\Programs")
                            // 3. Quick Launch   : $("%USERPROFILE%\AppData\Roaming\Microsoft\Internet Explorer\Quick Launch")
                            // 4. Task Bar       : $("%USERPROFILE%\AppData\Roaming\Microsoft\Internet Explorer\Quick Launch\User Pinned\TaskBar")
                            // 5. Start Menu     : $("%ProgramData%\Microsoft\Windows\Start Menu\Programs\Google Chrome")
                            // 6. Start Menu     : $("%ProgramData%\Microsoft\Windows\Start Menu\Programs")

                            // 指定所有 Chrome 的捷徑連結到對應RAMDrive
                            ChangeShellLink(Environment.GetEnvironmentVariable("PUBLIC") + @"\Desktop\Google Chrome.lnk", @"--disk-cache-dir=" + DiskLetter + @"\Cache-Chrome");
                            // ChangeShellLink skips any .lnk path that does not exist, so trying
                            // all six candidate locations is harmless. Each shortcut found gets
                            // its arguments set to --disk-cache-dir=<DiskLetter>\Cache-Chrome, for
                            // example --disk-cache-dir=R:\Cache-Chrome.
                            ChangeShellLink(Environment.GetEnvironmentVariable("PUBLIC") + @"\Public Desktop\Google Chrome.lnk", @"--disk-cache-dir=" + DiskLetter + @"\Cache-Chrome");
                            // CurrentUserPath is joined to "AppData\..." with no separator, so it
                            // must end with a backslash. The Firefox path below relies on the same
                            // form.
                            ChangeShellLink(CurrentUserPath + @"AppData\Roaming\Microsoft\Internet Explorer\Quick Launch\Google Chrome.lnk", @"--disk-cache-dir=" + DiskLetter + @"\Cache-Chrome");
                            ChangeShellLink(CurrentUserPath + @"AppData\Roaming\Microsoft\Internet Explorer\Quick Launch\User Pinned\TaskBar\Google Chrome.lnk", @"--disk-cache-dir=" + DiskLetter + @"\Cache-Chrome");
                            ChangeShellLink(Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\Microsoft\Windows\Start Menu\Programs\Google Chrome\Google Chrome.lnk", @"--disk-cache-dir=" + DiskLetter + @"\Cache-Chrome");
                            ChangeShellLink(Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\Microsoft\Windows\Start Menu\Programs\Google Chrome.lnk", @"--disk-cache-dir=" + DiskLetter + @"\Cache-Chrome");
                        }
                        else
                        {
                            // 是 WriteRegistry 時才寫入false
                            if (WriteRegistry)
                                Class_Registry.SetKeyValue("", "Cache_Chrome", "False", RegistryValueKind.String);

                            // 還原 所有 Chrome 的捷徑連結到預設位置
                            ChangeShellLink(Environment.GetEnvironmentVariable("PUBLIC") + @"\Desktop\Google Chrome.lnk", @"");
                            // An empty argument string removes the cache switch, and with it
                            // anything else the shortcut's arguments held.
                            ChangeShellLink(Environment.GetEnvironmentVariable("PUBLIC") + @"\Public Desktop\Google Chrome.lnk", @"");
                            ChangeShellLink(CurrentUserPath + @"AppData\Roaming\Microsoft\Internet Explorer\Quick Launch\Google Chrome.lnk", @"");
                            ChangeShellLink(CurrentUserPath + @"AppData\Roaming\Microsoft\Internet Explorer\Quick Launch\User Pinned\TaskBar\Google Chrome.lnk", @"");
                            ChangeShellLink(Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\Microsoft\Windows\Start Menu\Programs\Google Chrome\Google Chrome.lnk", @"");
                            ChangeShellLink(Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\Microsoft\Windows\Start Menu\Programs\Google Chrome.lnk", @"");

                            // 刪除暫存
                            try
                            {
                                // Best-effort recursive delete of the Chrome cache folder; any
                                // error is ignored.
                                Directory.Delete(DiskLetter + @"\Cache-Chrome", true);
                            }
                            catch { }
                        }
                    }

                    // --------------------------------------------------------------------------------
                    // Firefox
                    // --------------------------------------------------------------------------------
                    if (Class_Registry.IsExternKeyExist(@"Software\Mozilla\Mozilla Firefox"))
                    {
                        // The profile folder is found through profiles.ini under the user's
                        // Roaming Firefox directory.
                        String FirefoxTempPath = CurrentUserPath + @"AppData\Roaming\Mozilla\Firefox\";
                        String FirefoxUserPath = "";
                        List<String> Lines = null;
                        List<String> listNewLines;

                        // 判斷 profiles.ini
                        if (Class_FileIO.ReadFile(FirefoxTempPath + "profiles.ini", out Lines))
                        {
                            foreach (String strLine in Lines)
                            {
                                // Only the first line starting exactly with "Path=Profiles/" is
                                // used. "Path=Profiles/abc.default" gives FirefoxUserPath
                                // "Profiles\abc.default\". A profile stored anywhere else leaves
                                // the path empty.
                                if (strLine.IndexOf("Path=Profiles/") == 0)
                                {
                                    FirefoxUserPath = @"Profiles\" + strLine.Replace("Path=Profiles/", "") + @"\";
                                    break;
                                }
                            }
                        }

                        // With no profile path, prefs.js is left alone, but the Cache_Firefox flag
                        // and the folder delete below still run.
                        if (!String.IsNullOrEmpty(FirefoxUserPath))
                        {
                            listNewLines = new List<String>();

                            // For example
                            // ...\AppData\Roaming\Mozilla\Firefox\Profiles\abc.default\prefs.js.
                            FirefoxTempPath = FirefoxTempPath + FirefoxUserPath + "prefs.js";

                            if (Class_FileIO.ReadFile(FirefoxTempPath, out Lines))
                            {
                                foreach (String strLine in Lines)
                                {
                                    // Every existing line mentioning either preference is dropped,
                                    // so repeated calls do not pile up duplicates. When Firefox is
                                    // not selected, this filtering alone removes the redirect.
                                    if (strLine.IndexOf("browser.cache.disk.parent_directory") == -1 && strLine.IndexOf("browser.cache.disk.capacity") == -1)
                                        listNewLines.Add(strLine);
                                }

                                if (Change_Option.Equals(Enum_BrowserName.All_Browser.GetHashCode()) ||
                                    Change_Option.Equals(Enum_BrowserName.Firefox.GetHashCode()) ||
                                    Change_Option.Equals(Enum_BrowserName.Chrome_Firefox.GetHashCode()) ||
                                    Change_Option.Equals(Enum_BrowserName.IE_Firefox.GetHashCode()))
                                {
                                    Class_FileIO.CreateFolderName(DiskLetter + @"\Cache-Firefox");

                                    // The four backslashes in the C# literal become two in the
                                    // file, the escaped form of one backslash inside the quoted
                                    // value. With DiskLetter "R:" the line reads
                                    // user_pref("browser.cache.disk.parent_directory",
                                    // "R:\\Cache-Firefox");.
                                    listNewLines.Add(string.Format("user_pref(\"browser.cache.disk.parent_directory\", \"{0}\\\\Cache-Firefox\");", DiskLetter));
                                    // The capacity is the megabyte figure derived above, for
                                    // example 512, written as a bare number.
                                    listNewLines.Add(string.Format("user_pref(\"browser.cache.disk.capacity\", {0});", DiskSize));
                                }

                                // The current prefs.js is renamed to prefs.js.bak before the
                                // filtered lines plus any new preferences are written under the
                                // original name.
                                Class_FileIO.PathRename(FirefoxTempPath, FirefoxTempPath + ".bak");
                                Class_FileIO.WriteFile(FirefoxTempPath, listNewLines);
                            }
                        }

                        // This flag is set separately from the prefs.js edit, so it still runs
                        // when no profile path was found.
                        if (Change_Option.Equals(Enum_BrowserName.All_Browser.GetHashCode()) ||
                            Change_Option.Equals(Enum_BrowserName.Firefox.GetHashCode()) ||
                            Change_Option.Equals(Enum_BrowserName.Chrome_Firefox.GetHashCode()) ||
                            Change_Option.Equals(Enum_BrowserName.IE_Firefox.GetHashCode()))
                        {
                            // 將 「Cache_Firefox」 的值設定為 True
                            Class_Registry.SetKeyValue("", "Cache_Firefox", "True", RegistryValueKind.String);
                        }
                        else
                        {
                            // 是 WriteRegistry 時才寫入false
                            if (WriteRegistry)
                                Class_Registry.SetKeyValue("", "Cache_Firefox", "False", RegistryValueKind.String);

                            // 刪除暫存
                            try
                            {
                                // Best-effort recursive delete of the Firefox cache folder; any
                                // error is ignored.
                                Directory.Delete(DiskLetter + @"\Cache-Firefox", true);
                            }
                            catch { }
                        }
                    }

                    // The individual registry, shortcut and file results inside the branches are
                    // not inspected, so reaching this line gives "0000".
                    return "0000";
                }
                else
                {
                    // This runs when the user path is empty, the drive letter is empty, or the
                    // size came out as 0. All three values are logged so the missing one can be
                    // seen.
                    Class_Log.Print(String.Format("# SetOption() : {0} {1} {2} (Can't get.)", CurrentUserPath, DiskLetter, DiskSize));
                    return "0100";
                }
            }
            catch (Exception ex)
            {
                // Only the option value is logged here; the exception itself is logged on the next
                // line.
                Class_Log.Print(String.Format("# SetOption() >> {0}.", Change_Option));
                Class_Log.Print("# SetOption() >> Error.", ex);
                return "0099";
            }
        }

        #region *** 加速快取路徑 ***
        /// <summary>
        /// 遞迴取得指定路徑下的所有子路徑
        /// </summary>
        /// <param name="FullPath"></param>
        private static List<String> ParseAllPath(String FullPath)
        {
            // 子結果
            List<String> result = new List<string>();

            // 取得指定路徑下的 資料夾與檔案
            String[] dirs = Directory.GetDirectories(FullPath);
            // Only file paths are collected, so empty folders produce no entries and are not
            // recreated when copied.
            String[] files = Directory.GetFiles(FullPath);

            // 迴圈處理 遞迴func
            // Depth-first: files of subfolders come before this folder's own files. Any exception,
            // e.g. access denied, goes up to the caller.
            foreach (String dir in dirs)
            {
                foreach (string item in ParseAllPath(dir))
                    result.Add(item);
            }

            // 迴圈處理 檔案
            foreach (String file in files)
            {
                result.Add(file);
            }

            return result;
        }

        /// <summary>
        /// 設定SQLite中的加速快取資料
        /// </summary>
        /// <param name="DiskLetter"></param>
        internal static String SetAdvanceCachePathData(String DiskLetter)
        {
            // Without a drive letter nothing is read or copied.
            if (String.IsNullOrEmpty(DiskLetter))
                return "0001";

            // Collects one "Error:<Name>|" entry per failed item. Two failures give
            // "Error:Game|Error:notes.txt|", which is returned instead of "0000".
            StringBuilder strResult = new StringBuilder();

            try
            {
                String FullPath_Parent;
                String TargetFile;

                // Each item has its own try block, so one failing copy does not stop the items
                // after it.
                foreach (Struct_AdvanceCacheData item in Class_SQLite.ReadSQliteData_AdvanceDB())
                {
                    try
                    {
                        // UsingType is compared case-sensitively. A "File" item is copied to the
                        // drive root under its Name, overwriting any existing file. A value other
                        // than "File" or "Folder" is skipped and counts as success.
                        if ("File".Equals(item.UsingType))
                        {
                            // 檔案
                            File.Copy(item.FullPath, DiskLetter + "\\" + item.Name, true);
                        }
                        else if ("Folder".Equals(item.UsingType))
                        {
                            // 資料夾
                            FullPath_Parent = item.FullPath.Remove(item.FullPath.LastIndexOf(item.Name));

                            // The whole file list is built before copying starts. An access error
                            // while walking the folder fails the whole item before any of its
                            // files are copied.
                            List<String> AllFiles = ParseAllPath(item.FullPath);

                            foreach (String SourceFile in AllFiles)
                            {
                                // Maps a source file onto the drive while keeping the selected
                                // folder's name, e.g. FullPath "D:\Data\Game", Name "Game", file
                                // "D:\Data\Game\a\b.txt" → parent "D:\Data\", target
                                // "R:\Game\a\b.txt". Only the leading parent is replaced, and the
                                // parent ends where the last occurrence of the name begins.
                                TargetFile = DiskLetter + @"\" + SourceFile.Substring(FullPath_Parent.Length);

                                // Create makes every missing level of the target's parent folder,
                                // so deep source trees are rebuilt on the drive.
                                if (!Directory.GetParent(TargetFile).Exists)
                                    Directory.GetParent(TargetFile).Create();

                                // Overwrite is on, so copying the same items again replaces files
                                // already on the drive.
                                File.Copy(SourceFile, TargetFile, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // * 記錄 Logfile
                        Class_Log.Print("SetAdvanceCachePathData() : Error", ex);

                        // * 累積所有的錯誤文字訊息
                        strResult.Append("Error:" + item.Name + "|");
                    }
                }

                // 判斷整個執行的結果 0000 = 結果為成功 / 非 0000 = 結果為失敗
                if (strResult.Length == 0)
                    return "0000";
                else
                    return strResult.ToString();
            }
            catch (Exception ex)
            {
                Class_Log.Print("# SetAdvanceCachePathData() >> Error.", ex);
                return "0099";
            }
        }
        #endregion *** 加速快取路徑 ***

        #region *** 關於Backup ***
        /// <summary>
        /// [Function] 設定 相關備份還原設定
        /// </summary>
        /// <param name="RestoreOnBoot_Status"> 開機時是否還原 </param>
        /// <param name="AutoBackup_Status"> 相關備份還原設定 AutoBackup狀態 </param>
        /// <param name="AutoBackup_TimeIndex"> 相關備份還原設定 AutoBackup 間隔時間的Index </param>
        /// <returns></returns>
        internal static String SetBackup(Boolean RestoreOnBoot_Status, Boolean AutoBackup_Status, Int32 AutoBackup_TimeIndex)
        {
            // If no ImageFile is set, a default one is written first. The service is then stopped
            // and the RAMDiskImage process killed before LoadImage, SaveImage and
            // IntervalBackupActive are changed. With RestoreOnBoot off, all three are set to 0
            // whatever AutoBackup_Status says.
            try
            {
                // 是否有設定ImageFile，如果沒有就設定
                if (String.IsNullOrEmpty(Class_Registry.GetExternKeyValue_String(Reg_RAMDisk_Parameters, "ImageFile")))
                {
                    // The \??\ prefix is the NT object-manager form of a DOS path, so SystemDrive
                    // "C:" gives "\??\C:\RAMDiskImage.img".
                    String ImageFile_FullPath = @"\??\" + Environment.GetEnvironmentVariable("SystemDrive") + @"\RAMDiskImage.img";
                    Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "ImageFile", ImageFile_FullPath, RegistryValueKind.String);
                }

                // 取得「RAMDisk」的程式路徑
                String AutoBackupProgram = Class_Registry.GetExternKeyValue_String(Reg_RAMDisk_Processing, "ProgramPath");

                // 關服務
                Stop_RAMDriveService();

                // 關程式
                Class_CallExternal.Process_Kill("RAMDiskImage");

                // 開啟 RestoreOnBoot
                if (RestoreOnBoot_Status)
                {
                    // 設定 LoadImage
                    Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "LoadImage", 1, RegistryValueKind.DWord);

                    // 設定 SaveImage
                    Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "SaveImage", 1, RegistryValueKind.DWord);

                    // 開啟 AutoBackup
                    if (AutoBackup_Status)
                    {
                        // A negative index leaves AutoBackup_Index and IntervalBackupTime as they
                        // were, but interval backup is still switched on below.
                        if (AutoBackup_TimeIndex > -1)
                        {
                            // 設定目前Index
                            Class_Registry.SetKeyValue("", "AutoBackup_Index", AutoBackup_TimeIndex, RegistryValueKind.DWord);

                            // The index maps to seconds as follows: 0 gives 600, 1 gives 1800, and
                            // n of 2 or more gives (n - 1) hours, so 2 gives 3600 and 25 gives
                            // 86400. The result is written as the four bytes of an Int32 in
                            // REG_BINARY.
                            Int32 AutoBackup_Time = 0;

                            // 10分鐘 (依Index排序)
                            if (AutoBackup_TimeIndex.Equals(0))
                                AutoBackup_Time = 10 * 60;
                            // 30分鐘 (依Index排序)
                            else if (AutoBackup_TimeIndex.Equals(1))
                                AutoBackup_Time = 30 * 60;
                            // 1~24h (依Index排序)
                            else
                                AutoBackup_Time = (AutoBackup_TimeIndex - 1) * 60 * 60;

                            // 設定 IntervalBackupTime
                            Class_Registry.SetExternKeyValue(Reg_RAMDisk_Processing, "IntervalBackupTime", BitConverter.GetBytes(AutoBackup_Time), RegistryValueKind.Binary);
                        }

                        // 設定 IntervalBackupActive
                        Class_Registry.SetExternKeyValue(Reg_RAMDisk_Processing, "IntervalBackupActive", 1, RegistryValueKind.DWord);

                        // 執行「RAMDisk備份」 手「還原」並記錄Log 單純用於初始化sys
                        if (!Class_CallExternal.Process_ExecuteInfo_CMD(AutoBackupProgram, "saveimage", true, false))
                            return "0001";
                    }
                    else
                    {
                        // 設定 IntervalBackupActive
                        Class_Registry.SetExternKeyValue(Reg_RAMDisk_Processing, "IntervalBackupActive", 0, RegistryValueKind.DWord);
                    }
                }
                // 關閉 RestoreOnBoot
                else
                {
                    // 設定 LoadImage
                    Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "LoadImage", 0, RegistryValueKind.DWord);

                    // 設定 SaveImage
                    Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "SaveImage", 0, RegistryValueKind.DWord);

                    // 設定 IntervalBackupActive
                    Class_Registry.SetExternKeyValue(Reg_RAMDisk_Processing, "IntervalBackupActive", 0, RegistryValueKind.DWord);
                }

                // Reaching this line means every branch ran. Only the saveimage launch is checked,
                // and it returns "0001" when it fails.
                return "0000";
            }
            catch (Exception ex)
            {
                // The three inputs are logged so the failing combination can be reproduced.
                Class_Log.Print(String.Format("# SetBackup() >> {0}, {1}, {2}",
                                              RestoreOnBoot_Status.ToString(),
                                              AutoBackup_Status.ToString(),
                                              AutoBackup_TimeIndex.ToString()));
                Class_Log.Print("# SetBackup() >> Error.", ex);
                return "0099";
            }
        }

        /// <summary>
        /// 設定備份路徑
        /// </summary>
        /// <param name="ImageFullPath"></param>
        /// <returns></returns>
        internal static String SetBackupImagePath(String ImageFullPath)
        {
            // 如果是沒有設定就自行判斷
            if (String.IsNullOrEmpty(ImageFullPath))
                ImageFullPath = @"\??\" + Environment.GetEnvironmentVariable("SystemDrive") + @"\RAMDiskImage.img";

            // 設定 ImageFile
            if (Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "ImageFile", ImageFullPath, RegistryValueKind.String))
            {
                // 檢查是否有啟用SaveImage狀態(手動或自動狀態)，啟用才進行檔案複製
                if (Class_Registry.GetExternKeyValue_DWord(Reg_RAMDisk_Parameters, "SaveImage") == 1)
                {
                    // 取得「RAMDisk」的程式路徑
                    String ProgramPath = Class_Registry.GetExternKeyValue_String(Reg_RAMDisk_Processing, "ProgramPath");

                    // 關服務
                    Stop_RAMDriveService();

                    // 關程式
                    Class_CallExternal.Process_Kill("RAMDiskImage");

                    // This branch is reached only when SaveImage is 1, and only after the service
                    // is stopped and the process killed. The save program's result decides "0000"
                    // or "0002". With SaveImage off, the path is simply stored and "0000"
                    // returned. A failed registry write gives "0001". An empty argument falls back
                    // to the same SystemDrive default that SetBackup uses.
                    if (Class_CallExternal.Process_ExecuteInfo_CMD(ProgramPath, "saveimage", true, false))
                        return "0000";
                    else
                        return "0002";
                }
                else
                    return "0000";
            }
            else
                return "0001";
        }
        #endregion *** 關於Backup ***

        #region *** Registry取值 ***
        /// <summary>
        /// RAMDisk 是否啟動 Restore Load From File 功能
        /// </summary>
        internal static Boolean IsRestoreOnBoot
        {
            get
            {
                // Only a LoadImage value of exactly 1 counts as enabled.
                return Class_Registry.GetExternKeyValue_DWord(Reg_RAMDisk_Parameters, "LoadImage") == 1;
            }
        }

        /// <summary>
        /// RAMDisk 是否啟動 Save To File 功能
        /// </summary>
        internal static Boolean IsAutoBackup
        {
            get
            {
                // Both LoadImage and SaveImage must equal 1. SetBackup writes these two values
                // together, so they normally agree.
                return (Class_Registry.GetExternKeyValue_DWord(Reg_RAMDisk_Parameters, "LoadImage") == 1) &
                       (Class_Registry.GetExternKeyValue_DWord(Reg_RAMDisk_Parameters, "SaveImage") == 1);
            }
        }

        /// <summary>
        /// RAMDisk 的磁碟代號
        /// </summary>
        /// <returns></returns>
        internal static String GetDriveLetter()
        {
            // Returns the stored DriveLetter string unchanged; SetOption builds cache folder paths
            // by appending to this value.
            return Class_Registry.GetExternKeyValue_String(Reg_RAMDisk_Parameters, "DriveLetter");
        }

        /// <summary>
        /// RAMDisk 實際程式的位置
        /// </summary>
        /// <returns></returns>
        internal static String GetRAMDisk_ProgramPath()
        {
            // Returns the program path that the backup methods launch with "saveimage" and that
            // Stop_RAMDriveService falls back to.
            return Class_Registry.GetExternKeyValue_String(Reg_RAMDisk_Processing, "ProgramPath");
        }
        #endregion *** Registry取值 ***

        /// <summary>
        /// RAMDisk - 現在備份
        /// </summary>
        internal static String BackupNow()
        {
            try
            {
                // Both path prefixes are stripped so File APIs can use the path, so
                // "\??\C:\RAMDiskImage.img" becomes "C:\RAMDiskImage.img".
                String ImageFile_FullPath = Class_Registry.GetExternKeyValue_String(Reg_RAMDisk_Parameters, "ImageFile").Replace(@"\??\", "").Replace(@"\#?\", "");

                // 如果拿不到路徑(或是被刪除)，就自行建立
                if (String.IsNullOrEmpty(ImageFile_FullPath))
                {
                    // When the registry value is empty, the default with its \??\ prefix is stored
                    // back so later runs find an ImageFile again.
                    ImageFile_FullPath = @"\??\" + Environment.GetEnvironmentVariable("SystemDrive") + @"\RAMDiskImage.img";
                    Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "ImageFile", ImageFile_FullPath, RegistryValueKind.String);
                }

                Class_Log.Print("# BackupNow() - ImageFile_FullPath : " + ImageFile_FullPath);

                // The existence of this program gates both the delete of the old image and the
                // whole save below.
                String ProgramPath = Class_Registry.GetExternKeyValue_String(Reg_RAMDisk_Processing, "ProgramPath");

                // 刪除目前備份的Image檔案
                try
                {
                    // The old image is deleted first, only when the save program is there to
                    // write a new one. A failure here is logged, and the backup still goes ahead.
                    if (File.Exists(ImageFile_FullPath) && Class_FileIO.FileExist(ProgramPath))
                        File.Delete(ImageFile_FullPath);
                }
                catch (Exception ex)
                {
                    // A failed delete is only logged; the save still runs and writes over whatever
                    // file is left.
                    Class_Log.Print("# BackupNow() - Delete ImageFile_FullPath >> Error.", ex);
                }

                // The current switches are remembered so they can be put back after the one-off
                // save changes them.
                Int32 AutoBackup_Enabled = Class_Registry.GetExternKeyValue_DWord(Reg_RAMDisk_Parameters, "SaveImage");
                Int32 Interval_Enabled = Class_Registry.GetExternKeyValue_DWord(Reg_RAMDisk_Processing, "IntervalBackupActive");

                // 如果可以，就執行「RAMDisk備份」
                if (Class_FileIO.FileExist(ProgramPath))
                {
                    // 關服務
                    Stop_RAMDriveService();

                    // 關程式
                    Class_CallExternal.Process_Kill("RAMDiskImage");

                    // 先打開再複寫，否則會失敗
                    Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "SaveImage", 1, RegistryValueKind.DWord);
                    // Interval backup is turned off for the length of the forced save, and its
                    // saved value is restored afterwards.
                    Class_Registry.SetExternKeyValue(Reg_RAMDisk_Processing, "IntervalBackupActive", 0, RegistryValueKind.DWord);

                    // 這邊要執行一次「還原」並記錄Log
                    Boolean Saved = Class_CallExternal.Process_ExecuteInfo_CMD(ProgramPath, "saveimage", true, true);

                    // 關程式
                    Stop_RAMDriveService();
                    // The service is stopped and the process killed again after the save, so the
                    // restored settings are written with nothing running.
                    Class_CallExternal.Process_Kill("RAMDiskImage");

                    // 還原原本的設置
                    Class_Registry.SetExternKeyValue(Reg_RAMDisk_Parameters, "SaveImage", AutoBackup_Enabled, RegistryValueKind.DWord);
                    // The remembered values are written back. If interval backup was on, the
                    // program is launched once more with "saveimage", without waiting for a
                    // result, to resume it.
                    Class_Registry.SetExternKeyValue(Reg_RAMDisk_Processing, "IntervalBackupActive", Interval_Enabled, RegistryValueKind.DWord);

                    // AutoBackup開啟時「重啟」；沒有開啟的話就不用再次執行
                    if (Interval_Enabled == 1)
                        Class_CallExternal.Process_ExecuteInfo_CMD(ProgramPath, "saveimage", true, false);

                    // The settings are restored either way; "0002" reports that the save program
                    // could not be run.
                    return Saved ? "0000" : "0002";
                }
                else
                {
                    // The save program is missing, so nothing was stopped, changed or deleted.
                    return "0001";
                }
            }
            catch (Exception ex)
            {
                Class_Log.Print("# BackupNow() >> Error.", ex);
                return "0099";
            }
        }

        /// <summary>
        /// RAMDisk - 安裝虛擬磁碟
        /// </summary>
        internal static String Install_RAMDisk()
        {
            // The installer from CurrentWorkPath runs with quiet and hidden switches. Its success
            // gives "0000" and its failure "0001"; this method has no exception handling of its
            // own.
            String strCommand = "/quiet /hidden";
            if (Class_CallExternal.Process_ExecuteInfo_CMD(Class_DataCenter.CurrentWorkPath + "PELRAVEL_RAMDrive_Installer.exe", strCommand, true, true))
                return "0000";
            else
                return "0001";
        }

        /// <summary>
        /// 取得 RAMDisk狀態
        /// </summary>
        internal static Enum_Status GetStatus
        {
            get
            {
                // Each read of this property runs the helper process again, so the status is never
                // cached.
                return RAMDisk_Status;
            }
        }

        /// <summary>
        /// RAMDisk狀態
        /// </summary>
        private static Enum_Status RAMDisk_Status
        {
            get
            {
                // Lists only the device with this exact name; the same command is reused after
                // each switch to confirm the result.
                String strCommand = @"List NAME ""PELRAVEL RAMDrive""";
                String strMessage;

                // The helper separates lines with "\r\r\n", which is replaced by "|" before
                // splitting. So "A\r\r\nDevice_ProblemCode : 0\r\r\n" becomes ["A",
                // "Device_ProblemCode : 0", ""].
                if (Class_CallExternal.Process_ExecuteInfo(Class_DataCenter.CurrentWorkPath + "DeviceManager.exe", strCommand, true, out strMessage))
                {
                    // 如果是抓到空值, 則回傳 UnKnow
                    if (String.IsNullOrEmpty(strMessage))
                        return Enum_Status.UnKnow;

                    // 其他:  為可用狀態 或 停止狀態 或 關閉後等下次開機啟動或按「移除」功能
                    strMessage = strMessage.Replace("\r\r\n", "|");
                    // Contains on a string[] matches whole lines only, so each marker must be an
                    // entire output line; only the DevNodeStatus check below looks inside each line.
                    // The checks run in order, so a WaitRestart line wins even if
                    // "Device_ProblemCode : 0" is also present.
                    String[] strLine = strMessage.Split('|');

                    // 重啟狀態
                    if (strLine.Contains("Device_DevNodeStatus : 25174283"))
                        return Enum_Status.WaitRestart;

                    // 運作中狀態
                    if (strLine.Contains("Device_ProblemCode : 0"))
                        return Enum_Status.Starting;

                    // 停止狀態
                    if (strLine.Contains("Device_ProblemCode : 22"))
                        return Enum_Status.Stoped;

                    // 其他狀態
                    if ((!strLine.Any(x => x.Contains("DevNodeStatus :"))) &&
                        (!strLine.Contains("Device_DevNodeStatus : 25174283")))
                        return Enum_Status.Stoped;

                    // 找不到, 回傳 UnKnow
                    return Enum_Status.UnKnow;
                }
                else
                    return Enum_Status.UnKnow;
            }
        }

        /// <summary>
        /// 切換RAMDisk狀態
        /// </summary>
        internal static String SwitchStatus(Enum_SwitchStatus In_SwitchStatus)
        {
            // Passing an empty drive letter skips the wait for the volume to become ready after
            // enabling.
            return SwitchRAMDiskStatus(In_SwitchStatus, "");
        }

        /// <summary>
        /// 切換RAMDisk狀態 - 等待指定的DiskLetter讀取完畢
        /// </summary>
        internal static String SwitchStatus(Enum_SwitchStatus In_SwitchStatus, String DiskLetter)
        {
            // DiskLetter is handed to DriveInfo, so it must be a form DriveInfo accepts, such as
            // "R" or "R:". An invalid value throws out of this method uncaught.
            return SwitchRAMDiskStatus(In_SwitchStatus, DiskLetter);
        }

        /// <summary>
        /// 切換RAMDisk狀態
        /// </summary>
        private static String SwitchRAMDiskStatus(Enum_SwitchStatus In_SwitchStatus, String DiskLetter)
        {
            // Codes start with 01 for Start from Stoped, 02 for Start from any other non-running
            // state, and 03 for Stop. The trailing digits mark the step that failed, and 99 means
            // the helper printed nothing.
            String strCommand = "";
            String CMD_Result;
            // The status is read once, and every branch below acts on this snapshot.
            Enum_Status CurrentStatus = RAMDisk_Status;

            if (In_SwitchStatus.Equals(Enum_SwitchStatus.Start))
            {
                // Starting from UnKnow falls into the WaitRestart check below and returns "0201".
                if (CurrentStatus == Enum_Status.Starting)
                    // 正在運作中
                    return "0000";
                else if (CurrentStatus == Enum_Status.Stoped)
                {
                    // 目前為停止狀態，要改為啟動狀態
                    strCommand = @"Enable NAME ""PELRAVEL RAMDrive""";

                    // 啟用狀態
                    if (Class_CallExternal.Process_ExecuteInfo(Class_DataCenter.CurrentWorkPath + "DeviceManager.exe", strCommand, true, true))
                    {
                        // 讓Process跑一下
                        Thread.Sleep(1000);

                        // 檢查狀態
                        strCommand = @"List NAME ""PELRAVEL RAMDrive""";

                        // 檢查RAMDisk狀態
                        if (Class_CallExternal.Process_ExecuteInfo(Class_DataCenter.CurrentWorkPath + "DeviceManager.exe", strCommand, true, out CMD_Result))
                        {
                            // 如果是抓到空值, 則回傳 "0199"
                            if (String.IsNullOrEmpty(CMD_Result))
                                return "0199";

                            // 其他:  為可用狀態 或 停止狀態 或 關閉後等下次開機啟動或按「移除」功能
                            CMD_Result = CMD_Result.Replace("\r\r\n", "|");
                            // Only an exact "Device_ProblemCode : 0" line counts as started. When
                            // the List call itself cannot run, this branch has no else, so
                            // execution falls to the final "0001".
                            String[] strLine = CMD_Result.Split('|');

                            // 現在是運作中
                            if (strLine.Contains("Device_ProblemCode : 0"))
                            {
                                // 用for迴圈，讓他等三秒鐘來判斷是否讀取中
                                for (Int32 i = 0; i < 6; i++)
                                {
                                    // Polls up to 6 times at 500 ms each, about 3 seconds in
                                    // total, and leaves early once the drive reports ready.
                                    Thread.Sleep(500);

                                    // 切換完成後，有傳入DiskLetter則檢查一下該磁碟是否存在，否則會產生UAC隨著程式啟動關閉，偶有殭屍UAC產生
                                    if (String.IsNullOrEmpty(DiskLetter) || new DriveInfo(DiskLetter).IsReady)
                                        break;
                                }

                                // Readiness is checked once more after the loop, so a drive that
                                // becomes ready on the last poll still returns "0000" rather than
                                // "0103".
                                if (String.IsNullOrEmpty(DiskLetter) || new DriveInfo(DiskLetter).IsReady)
                                    return "0000";
                                else
                                    return "0103";
                            }
                            else
                                return "0102";
                        }
                    }
                    else
                        return "0101";
                }
                else
                {
                    // 如果被殺掉等建立磁碟時，需要特殊啟動方式
                    if (CurrentStatus == Enum_Status.WaitRestart)
                    {
                        // 開啟前，先等停止指令下完
                        strCommand = @"Disable NAME ""PELRAVEL RAMDrive""";

                        // From WaitRestart the device is first disabled, then after 1 second
                        // enabled, then after another second listed. Each step that fails returns
                        // its own code, 0202 to 0205.
                        if (Class_CallExternal.Process_ExecuteInfo(Class_DataCenter.CurrentWorkPath + "DeviceManager.exe", strCommand, true, true))
                        {
                            // 待讓Process跑一下
                            Thread.Sleep(1000);

                            // 啟用狀態
                            strCommand = @"Enable NAME ""PELRAVEL RAMDrive""";

                            // Enable runs only after the Disable call succeeded and the 1 second
                            // pause has passed.
                            if (Class_CallExternal.Process_ExecuteInfo(Class_DataCenter.CurrentWorkPath + "DeviceManager.exe", strCommand, true, true))
                            {
                                // 待讓Process跑一下
                                Thread.Sleep(1000);

                                // 檢查狀態
                                strCommand = @"List NAME ""PELRAVEL RAMDrive""";

                                // Same List check as the Stoped path, but with 02xx codes.
                                if (Class_CallExternal.Process_ExecuteInfo(Class_DataCenter.CurrentWorkPath + "DeviceManager.exe", strCommand, true, out CMD_Result))
                                {
                                    // 如果是抓到空值, 則回傳 "0299"
                                    if (String.IsNullOrEmpty(CMD_Result))
                                        return "0299";

                                    // 其他:  為可用狀態 或 停止狀態 或 關閉後等下次開機啟動
                                    CMD_Result = CMD_Result.Replace("\r\r\n", "|");
                                    // Same "\r\r\n" to "|" split as in RAMDisk_Status.
                                    String[] strLine = CMD_Result.Split('|');

                                    // Only an exact "Device_ProblemCode : 0" line counts as
                                    // running.
                                    if (strLine.Contains("Device_ProblemCode : 0"))
                                    {
                                        // 用for迴圈，讓他等三秒鐘來判斷是否讀取中
                                        for (Int32 i = 0; i < 6; i++)
                                        {
                                            // Same 6 polls of 500 ms as the Stoped path.
                                            Thread.Sleep(500);

                                            // 切換完成後，有傳入DiskLetter則檢查一下該磁碟是否存在，否則會產生UAC隨著程式啟動關閉，偶有殭屍UAC產生
                                            if (String.IsNullOrEmpty(DiskLetter) || new DriveInfo(DiskLetter).IsReady)
                                                break;
                                        }

                                        // A drive still not ready after the wait gives "0206".
                                        if (String.IsNullOrEmpty(DiskLetter) || new DriveInfo(DiskLetter).IsReady)
                                            return "0000";
                                        else
                                            return "0206";
                                    }
                                    else
                                        return "0205";
                                }
                                else
                                    return "0204";
                            }
                            else
                                return "0203";
                        }
                        else
                            return "0202";
                    }
                    else
                    {
                        // 狀態初始中..還不能關閉
                        return "0201";
                    }
                }
            }
            else if (In_SwitchStatus.Equals(Enum_SwitchStatus.Stop))
            {
                // An UnKnow snapshot reaches neither branch and returns "0301" without calling the
                // helper.
                if (CurrentStatus == Enum_Status.Stoped)
                    // 已經是停止中
                    return "0000";
                else if (CurrentStatus == Enum_Status.Starting || CurrentStatus == Enum_Status.WaitRestart)
                {
                    // 目前為啟動狀態，要改為停止狀態
                    strCommand = @"Disable NAME ""PELRAVEL RAMDrive""";

                    // 立刻停用狀態
                    if (Class_CallExternal.Process_ExecuteInfo(Class_DataCenter.CurrentWorkPath + "DeviceManager.exe", strCommand, true, true))
                    {
                        // 讓Process跑一下
                        Thread.Sleep(1000);

                        // 檢查狀態
                        strCommand = @"List NAME ""PELRAVEL RAMDrive""";

                        // 檢查RAMDisk狀態
                        if (Class_CallExternal.Process_ExecuteInfo(Class_DataCenter.CurrentWorkPath + "DeviceManager.exe", strCommand, true, out CMD_Result))
                        {
                            // 如果是抓到空值, 則回傳 "0399"
                            if (String.IsNullOrEmpty(CMD_Result))
                                return "0399";

                            // 其他:  為可用狀態 或 停止狀態 或 關閉後等下次開機啟動或按「移除」功能
                            CMD_Result = CMD_Result.Replace("\r\r\n", "|");
                            // Only an exact "Device_ProblemCode : 22" line confirms the stop; any
                            // other output gives "0304".
                            String[] strLine = CMD_Result.Split('|');

                            // 停止中
                            if (strLine.Contains("Device_ProblemCode : 22"))
                                return "0000";
                            else
                                return "0304";
                        }
                        else
                            return "0303";
                    }
                    else
                        return "0302";
                }
                else
                    return "0301";
            }

            // Reached for an In_SwitchStatus outside the two enum values, and for the
            // Start-from-Stoped path when the List call after Enable could not be run.
            return "0001";
        }

        #region *** 處理「RAMDisk備份還原服務」狀態 ***
        /// <summary>
        /// Stop RAMDrivService
        /// </summary>
        private static void Stop_RAMDriveService()
        {
            // Scans all installed services for the exact, case-sensitive name "RAMDrivService".
            ServiceController[] scm = ServiceController.GetServices();

            // 找到「RAMDrivService」服務並停止
            if (scm != null && scm.Length > 0)
            {
                foreach (ServiceController item in scm)
                {
                    if (item.ServiceName.Equals("RAMDrivService"))
                    {
                        // 只有當執行狀態才進行
                        if (item.Status == ServiceControllerStatus.Running)
                        {
                            // WaitForStatus without a timeout blocks until the service reports
                            // Stopped.
                            item.Stop();
                            item.WaitForStatus(ServiceControllerStatus.Stopped);
                        }

                        // Returns after the first match whether or not the service was running, so
                        // the program fallback below runs only when no service with that name
                        // exists.
                        return;
                    }
                }
            }

            // 沒有的話，就直接關閉
            String ProgramPath = Class_Registry.GetExternKeyValue_String(Reg_RAMDisk_Processing, "ProgramPath");
            // With no service found, the program at ProgramPath is launched with an empty argument
            // string and its result is not checked.
            Class_CallExternal.Process_ExecuteInfo_CMD(ProgramPath, "", true, false);
        }
        #endregion *** 處理「RAMDisk備份還原服務」狀態 ***

        #region *** 處理IE/Chrome/Firefox快捷列 ***
        /// <summary>
        /// 修改指定路徑的快捷列
        /// </summary>
        /// <param name="In_ShellLink"></param>
        /// <param name="In_Argument"></param>
        private static void ChangeShellLink(String In_ShellLink, String In_Argument)
        {
            // Errors are logged, not thrown, so one bad shortcut does not stop the other
            // ChangeShellLink calls in SetOption.
            try
            {
                // A path with no shortcut file is skipped silently.
                if (File.Exists(In_ShellLink))
                {
                    // The single static ShellLink is loaded with this file before its arguments
                    // are set, so Save writes the change back to the same shortcut.
                    if (shellLink.Load(In_ShellLink))
                    {
                        shellLink.ExecuteArguments = In_Argument;
                        shellLink.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                // The path and the intended arguments are logged with the exception so the failing
                // shortcut can be found.
                Class_Log.Print("# ChangeShellLink (" + In_ShellLink + ", " + In_Argument + ") >> ", ex);
            }
        }
        #endregion *** 處理IE/Chrome/Firefox快捷列 ***
    }
}
