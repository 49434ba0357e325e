using System;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace QUABEVEL {
    /// <summary>
    /// The logged-on user, as the service (running as LocalSystem) sees it: the user hive loaded
    /// under HKEY_USERS and its profile folder.
    /// </summary>
    internal static class API {
        /// <summary>
        /// SID of the first user hive loaded under HKEY_USERS (S-1-5-21-..., not its _Classes
        /// hive), or "" while no user is logged on.
        /// </summary>
        internal static string CurrentUserSID {
            get {
                foreach (string Name in Registry.Users.GetSubKeyNames()) {
                    if (Name.StartsWith("S-1-5-21-", StringComparison.OrdinalIgnoreCase) && !Name.EndsWith("_Classes", StringComparison.OrdinalIgnoreCase))
                        return Name;
                }
                return "";
            }
        }

        /// <summary>
        /// Profile folder of the logged-on user, ending with a backslash, from the ProfileList;
        /// "" when there is none.
        /// </summary>
        internal static string CurrentUserPath {
            get {
                string SID = CurrentUserSID;
                if (string.IsNullOrEmpty(SID)) return "";

                string Path = Class_Registry.GetExternKeyValue_String(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\" + SID, "ProfileImagePath");
                if (string.IsNullOrEmpty(Path)) return "";
                return Path.TrimEnd('\\') + @"\";
            }
        }

        /// <summary>
        /// Completes once a user is logged on, checking every second until then.
        /// </summary>
        internal static async Task WaitForLogin() {
            while (string.IsNullOrEmpty(CurrentUserSID))
                await Task.Delay(1000);
        }
    }
}
