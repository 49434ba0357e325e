using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.ServiceProcess;

namespace QUABEVEL {
    /// <summary>
    /// Unless a Base is passed in, every member opens keys relative to HKEY_LOCAL_MACHINE, so
    /// writes need rights to that hive. Project paths sit under SOFTWARE\PELRAVEL\RAMDisk.
    /// </summary>
    internal static class Class_Registry {
        /// <summary>
        /// 呼叫指定使用者內容之 Token 以模擬身分。
        /// </summary>
        /// <param name="hToken">[輸入] 代表登入使用者的 Token，該 Token 從呼叫 LogonUser 或 SSPI 函數時返回。</param>
        /// <returns></returns>
        [DllImport("Advapi32.dll", SetLastError = true, EntryPoint = "ImpersonateLoggedOnUser")]
        private static extern bool ImpersonateLoggedOnUser(IntPtr hToken);

        /// <summary>
        /// 終止呼叫執行緒上由呼叫 ImpersonateLoggedOnUser 所建立的模擬身分。
        /// <para> 如果函數成功，則返回非零值；否則返回零。如果函數失敗，您可以呼叫 GetLastError 取得擴充的錯誤資訊。</para>
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true, EntryPoint = "RevertToSelf")]
        private static extern bool RevertToSelf();

        /// <summary>
        /// 關閉開啟的物件控制代碼。
        /// </summary>
        /// <param name="hSnapshot">[輸入] 是控制代碼的有效值。 </param>
        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "CloseHandle")]
        public static extern bool CloseHandle(IntPtr hSnapshot);

        /// <summary>
        /// 擷取啟用控制台桌面的使用者工作階段的工作階段標識符。
        /// 意即，擷取擁有啟用控制台桌面的使用者工作階段的工作階段標識符。
        /// 當終端機服務將啟用控制台的工作階段斷開連線時，WTSGetActiveConsoleSessionId 仍然能夠傳回啟用控制台的工作階段標識符。
        /// 工作階段標識符是編製索引的工作階段號碼，如使用終端機服務枚舉所傳回。
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = false, EntryPoint = "WTSGetActiveConsoleSessionId")]
        private static extern UInt32 WTSGetActiveConsoleSessionId();

        /// <summary>
        /// 取得指定工作階段中登入使用者的存取 Token。
        /// </summary>
        [DllImport("Wtsapi32.dll", SetLastError = true, EntryPoint = "WTSQueryUserToken")]
        private static extern bool WTSQueryUserToken(UInt32 SessionId, ref IntPtr hToken);

        /// <summary>
        /// 專案名稱。
        /// </summary>
        private static string Project_Name = "RAMDisk";

        private static RegistryKey Registry_Base = Registry.LocalMachine;

        /// <summary>
        /// Every call overwrites this shared field with the key it opens, so it only ever refers to
        /// the key from the most recent call. Nothing in this class closes it.
        /// </summary>
        private static RegistryKey Registry_Path = null;

        /// <summary>
        /// 專案登錄碼路徑。
        /// </summary>
        private static string PELRAVEL_Project_Path {
            get {
                // For example, with KeyPath "Disk" the project methods below open
                // SOFTWARE\PELRAVEL\RAMDisk\Disk under HKEY_LOCAL_MACHINE.
                return @"SOFTWARE\PELRAVEL\" + Project_Name;
            }
        }

        /// <summary>
        /// 確認該登錄碼路徑是否存在。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        internal static bool IsExternKeyExist(string KeyPath) {
            try {
                // KeyPath is taken from HKEY_LOCAL_MACHINE directly, not from the project path.
                // Any exception, such as denied access, is reported as a missing key.
                Registry_Path = Registry_Base.OpenSubKey(KeyPath);
                if (Registry_Path == null) return false;
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// 取得該專案登錄碼路徑的內容。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        /// <param name="KeyName">[輸入] 登錄碼名稱。</param>
        internal static string GetKeyValue(string KeyPath, string KeyName) {
            try {
                string Value = "";

                Registry_Path = Registry_Base.OpenSubKey(PELRAVEL_Project_Path + @"\" + KeyPath);
                if (Registry_Path == null) return "";

                // A missing value makes GetValue return null, so ToString throws and the catch
                // returns "", the same as for a missing key.
                Value = Registry_Path.GetValue(KeyName).ToString();
                if (Value == null) return "";
                // Only the text before the first NUL is kept, so "D:\0xyz" becomes "D:".
                if (Value.IndexOf('\0') > -1) Value = Value.Remove(Value.IndexOf('\0'));

                return Value;
            } catch {
                return "";
            }
        }

        /// <summary>
        /// 取得該專案登錄碼路徑的內容(bool)。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        /// <param name="KeyName">[輸入] 登錄碼名稱。</param>
        internal static bool GetKeyBoolValue(string KeyPath, string KeyName) {
            // There is no try block here. A missing key or value gives false, but a value other
            // than "True" or "False" (case ignored) makes bool.Parse throw FormatException to the
            // caller.
            object Value = null;

            Registry_Path = Registry_Base.OpenSubKey(PELRAVEL_Project_Path + @"\" + KeyPath);
            if (Registry_Path == null) return false;
            else {
                Value = Registry_Path.GetValue(KeyName);
                if (Value == null) return false;
                else {
                    if (Value.ToString().IndexOf('\0') > -1) Value = Value.ToString().Remove(Value.ToString().IndexOf('\0'));
                    return bool.Parse(Value.ToString());
                }
            }
        }

        /// <summary>
        /// 取得外部登錄碼路徑的內容(String)。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        /// <param name="KeyName">[輸入] 登錄碼名稱。</param>
        internal static string GetExternKeyValue_String(string KeyPath, string KeyName) {
            try {
                string Value = "";

                // This works like GetKeyValue, but KeyPath is relative to HKEY_LOCAL_MACHINE
                // itself rather than to the project path.
                Registry_Path = Registry_Base.OpenSubKey(KeyPath);
                if (Registry_Path == null) return "";

                Value = Registry_Path.GetValue(KeyName).ToString();
                if (Value == null) return "";
                if (Value.IndexOf('\0') > -1) Value = Value.Remove(Value.IndexOf('\0'));

                return Value;
            } catch {
                return "";
            }
        }

        /// <summary>
        /// 取得外部登錄碼路徑的內容(String)。
        /// </summary>
        /// <param name="Base">[輸入] 登錄碼基礎。</param>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        /// <param name="KeyName">[輸入] 登錄碼名稱。</param>
        internal static string GetExternKeyValue_String(RegistryKey Base, string KeyPath, string KeyName) {
            try {
                // A null Base returns "" without touching the registry.
                if (Base != null) {
                    string Value = "";

                    Registry_Path = Base.OpenSubKey(KeyPath);
                    if (Registry_Path == null) return "";

                    Value = Registry_Path.GetValue(KeyName).ToString();
                    if (Value == null) return "";
                    if (Value.IndexOf('\0') > -1) Value = Value.Remove(Value.IndexOf('\0'));

                    return Value;
                } return "";
            } catch {
                return "";
            }
        }

        /// <summary>
        /// 取得外部登錄碼路徑的內容(ArrayByte)。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        /// <param name="KeyName">[輸入] 登錄碼名稱。</param>
        internal static byte[] GetExternKeyValue_ArrayByte(string KeyPath, string KeyName) {
            try {
                Registry_Path = Registry_Base.OpenSubKey(KeyPath);
                if (Registry_Path == null) return null;
                // A missing value casts to null. A value of any non-binary kind throws
                // InvalidCastException, which the catch turns into null.
                return (byte[])Registry_Path.GetValue(KeyName);
            } catch {
                return null;
            }
        }

        /// <summary>
        /// 取得外部登錄碼路徑的內容(Dword)。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        /// <param name="KeyName">[輸入] 登錄碼名稱。</param>
        /// <remarks>ex: Dword:0000FF00 -> 1576448。</remarks>
        internal static int GetExternKeyValue_DWord(string KeyPath, string KeyName) {
            try {
                Registry_Path = Registry_Base.OpenSubKey(KeyPath);
                if (Registry_Path == null) return 0;

                // A missing value is null and converts to 0. A text value that is not a number
                // throws, and the catch returns 0.
                byte[] Value = BitConverter.GetBytes(Convert.ToInt32(Registry_Path.GetValue(KeyName)));
                if (Value == null) return 0;
                // A stored 0xFFFFFFFF reads back as -1 (bytes FF FF FF FF) and 0xFFFFFFFE as -2
                // (bytes FE FF FF FF). Both are returned as 0, so callers cannot tell them apart
                // from a stored 0.
                if (Value[0] == byte.MaxValue && Value[1] == byte.MaxValue && Value[2] == byte.MaxValue && Value[3] == byte.MaxValue) return 0;
                if (Value[0] == 254 && Value[1] == 255 && Value[2] == 255 && Value[3] == 255) return 0;

                // Any other value comes back unchanged, since these bytes were produced from the
                // same int.
                return BitConverter.ToInt32(Value, 0);
            } catch {
                return 0;
            }
        }

        /// <summary>
        /// 取得該專案登錄碼路徑內所有登錄碼名稱。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        internal static List<string> GetSubKeyNames(string KeyPath) {
            try {
                Registry_Path = Registry_Base.OpenSubKey(PELRAVEL_Project_Path + @"\" + KeyPath);
                // null means the key is missing or unreadable. An existing key with no subkeys
                // gives an empty list instead.
                if (Registry_Path == null) return null;

                List<string> Value = new List<string>(Registry_Path.GetSubKeyNames());

                return Value;
            } catch {
                return null;
            }
        }

        /// <summary>
        /// 設定該專案登錄碼路徑的內容。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        /// <param name="KeyName">[輸入] 登錄碼名稱。</param>
        /// <param name="KeyValue">[輸入] 登錄碼值。</param>
        /// <param name="Kind">[輸入] 登錄碼類型。</param>
        internal static bool SetKeyValue(string KeyPath, string KeyName, object KeyValue, RegistryValueKind Kind) {
            // Unlike the Extern setters, this method has no try. Denied access, or a value that
            // does not fit Kind, propagates as an exception. false comes only from CreateSubKey
            // returning null.
            Registry_Path = Registry_Base.OpenSubKey(PELRAVEL_Project_Path + @"\" + KeyPath, true);
            if (Registry_Path == null) {
                // CreateSubKey also creates missing parent keys, such as SOFTWARE\PELRAVEL\RAMDisk
                // itself on the first write, and returns the key writable.
                Registry_Path = Registry_Base.CreateSubKey(PELRAVEL_Project_Path + @"\" + KeyPath);
                if (Registry_Path != null) Registry_Path.SetValue(KeyName, KeyValue, Kind);
                else return false;
            } else Registry_Path.SetValue(KeyName, KeyValue, Kind);

            return true;
        }

        /// <summary>
        /// 設定外部登錄碼路徑的內容。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        /// <param name="KeyName">[輸入] 登錄碼名稱。</param>
        /// <param name="KeyValue">[輸入] 登錄碼值。</param>
        /// <param name="Kind">[輸入] 登錄碼類型。</param>
        internal static bool SetExternKeyValue(string KeyPath, string KeyName, object KeyValue, RegistryValueKind Kind) {
            try {
                // KeyPath is relative to HKEY_LOCAL_MACHINE, and every exception becomes false.
                Registry_Path = Registry_Base.OpenSubKey(KeyPath, true);
                if (Registry_Path == null) {
                    Registry_Path = Registry_Base.CreateSubKey(KeyPath);
                    if (Registry_Path != null) Registry_Path.SetValue(KeyName, KeyValue, Kind);
                    else return false;
                } else Registry_Path.SetValue(KeyName, KeyValue, Kind);

                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// 設定外部登錄碼路徑的內容。
        /// </summary>
        /// <param name="Base">[輸入] 登錄碼基礎。</param>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        /// <param name="KeyName">[輸入] 登錄碼名稱。</param>
        /// <param name="KeyValue">[輸入] 登錄碼值。</param>
        /// <param name="Kind">[輸入] 登錄碼類型。</param>
        internal static bool SetExternKeyValue(RegistryKey Base, string KeyPath, string KeyName, object KeyValue, RegistryValueKind Kind) {
            try {
                if (Base != null) {
                    Registry_Path = Base.OpenSubKey(KeyPath, true);
                    if (Registry_Path == null) {
                        Registry_Path = Base.CreateSubKey(KeyPath);
                        if (Registry_Path != null) Registry_Path.SetValue(KeyName, KeyValue, Kind);
                        else return false;
                    } else Registry_Path.SetValue(KeyName, KeyValue, Kind);

                    return true;
                } return false;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// 刪除該專案登錄碼路徑的內容。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        /// <param name="KeyName">[輸入] 登錄碼名稱。</param>
        internal static bool DeleteKeyValue(string KeyPath, string KeyName) {
            try {
                Registry_Path = Registry_Base.OpenSubKey(PELRAVEL_Project_Path + @"\" + KeyPath, true);
                if (Registry_Path == null) return false;
                // DeleteValue throws when the value does not exist, so a missing value also yields
                // false.
                Registry_Path.DeleteValue(KeyName);
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// 刪除該專案登錄碼路徑名稱。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        /// <param name="KeyName">[輸入] 登錄碼名稱。</param>
        internal static bool DeleteKeyName(string KeyPath, string KeyName) {
            try {
                Registry_Path = Registry_Base.OpenSubKey(PELRAVEL_Project_Path + @"\" + KeyPath, true);
                if (Registry_Path == null) return false;
                // DeleteSubKey throws when the subkey is missing or still has subkeys of its own,
                // and both cases return false. DeleteKeyPath is the way to remove a whole tree.
                Registry_Path.DeleteSubKey(KeyName);
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// 刪除該專案路徑。
        /// </summary>
        /// <param name="KeyPath">[輸入] 登錄碼路徑。</param>
        internal static bool DeleteKeyPath(string KeyPath) {
            try {
                // Because throwOnMissingSubKey is true, a missing path throws and returns false
                // rather than counting as deleted.
                Registry_Base.DeleteSubKeyTree(PELRAVEL_Project_Path + @"\" + KeyPath, true);
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// 取得目前登入 User 之登錄碼內容
        /// </summary>
        /// <param name="RegPath">[輸入] 登錄碼路徑。</param>
        /// <param name="SubKey">[輸入] 登錄碼名稱。</param>
        /// <param name="KeyValue">[輸出] 登錄碼的值。</param>
        public static bool ReadCurrentUserReg(string RegPath, string SubKey, ref string KeyValue) {
            // The hive under HKEY_USERS named by API.CurrentUserSID must be loaded. Otherwise
            // OpenSubKey returns null and this returns false, leaving KeyValue untouched.
            RegistryKey AccessUserKey = Microsoft.Win32.Registry.Users.OpenSubKey(API.CurrentUserSID + @"\" + RegPath, false);
            if (AccessUserKey == null) return false;

            // A missing value sets KeyValue to null but still returns true. A non-string value
            // throws InvalidCastException to the caller, after the key is closed.
            try {
                KeyValue = (string)AccessUserKey.GetValue(SubKey);
            } finally {
                AccessUserKey.Close();
            }
            return true;
        }
    }
}
