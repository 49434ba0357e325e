using System;
using System.Linq;
using System.Management;

namespace QUABEVEL {
    internal static class Class_WMI {
        /// <summary>
        /// 取得 WMI 之 Key 之數值。
        /// </summary>
        /// <param name="ClassName">[輸入] Class 名稱。</param>
        /// <param name="KeyName">[輸入] Key 之名稱。</param>
        internal static string[] GetWMIValue(string ClassName, string KeyName) {
            int i = 0;
            // This is returned if the query fails before the array is resized, so callers get one
            // empty string rather than an empty array.
            string[] value = new string[1] { "" };
            try {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM " + ClassName);

                value = new string[searcher.Get().Count];

                foreach (ManagementObject queryObj in searcher.Get()) {
                    // A null property gives a null entry, which callers test for.
                    value[i] = queryObj[KeyName]?.ToString();
                    i++;
                }
            } catch (ManagementException e) {
                Class_Log.Print(string.Format("# GetWMIValue() : {0}, {1}", ClassName, KeyName));
                Class_Log.Print("# GetWMIValue() : Error.", e);
            }

            return value;
        }

        /// <summary>
        /// 搜尋 WMI 之 Key 之數值。
        /// </summary>
        /// <param name="ClassName">[輸入] Class 名稱。</param>
        /// <param name="Match_KeyName">[輸入] Match Key 之名稱。</param>
        /// <param name="Match_KeyValue">[輸入] Match Key 之數值。</param>
        /// <param name="Search_KeyName">[輸入] Search Key 之名稱。</param>
        internal static string GetSearchWMIValue(string ClassName, string Match_KeyName, string Match_KeyValue, string Search_KeyName) {
            try {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM " + ClassName);

                foreach (ManagementObject queryObj in searcher.Get()) {
                    // The comparison is exact and case-sensitive. An instance whose match property
                    // is null, or a match whose searched property is null, is skipped and the scan
                    // continues.
                    if (Match_KeyValue.Equals(queryObj[Match_KeyName]?.ToString())) {
                        if (queryObj[Search_KeyName] != null) return queryObj[Search_KeyName].ToString();
                    }
                }
            } catch (ManagementException e) {
                Class_Log.Print(string.Format("# GetSearchWMIValue() : {0}, {1}, {2}, {3}", ClassName, Match_KeyName, Match_KeyValue, Search_KeyName));
                Class_Log.Print("# GetSearchWMIValue() : Error.", e);
            }

            return "";
        }

        /// <summary>
        /// 取得 WMI 檔案之執行者。
        /// </summary>
        /// <param name="ClassName">[輸入] Class 名稱。</param>
        /// <param name="Filter">[輸入] Filter 條件。</param>
        internal static string GetOwner(string ClassName, string Filter) {
            try {
                ManagementObjectSearcher mos = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM " + ClassName + " WHERE " + Filter);
                if (mos != null) {
                    // Only the first instance matching Filter is used.
                    ManagementObject item = mos.Get().OfType<ManagementObject>().FirstOrDefault();
                    if (item != null) {
                        // GetOwner fills this array with its out arguments, user name first and
                        // domain second. A non-zero result means failure, and "" is returned.
                        object[] Argvs = new string[2];
                        int Result = Convert.ToInt32(item.InvokeMethod("GetOwner", Argvs));
                        if (Result == 0) return string.Join(@"\", Argvs.Reverse().ToArray<object>());
                    }
                }
            } catch (ManagementException e) {
                Class_Log.Print(string.Format("# GetOwner() : {0}, {1}", ClassName, Filter));
                Class_Log.Print("# GetOwner() : Error.", e);
            }

            return "";
        }
    }
}
