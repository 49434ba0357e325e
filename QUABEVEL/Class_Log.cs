/*
 * Appends timestamped lines to Log.txt in the application's base directory, either a plain message
 * or an explanation followed by an exception's full text. Both Print overloads check the switch
 * and Class_DataCenter.ServiceStatus, delete the file once it has grown past Log_MaxSize, then
 * append in UTF-8, write and close. Any exception while logging is swallowed, so a failed write
 * never reaches the caller.
 */
using SelnoRa;
using System;
using System.IO;
using System.Text;

namespace QUABEVEL
{
    internal class Class_Log
    {
        internal static void Print(string In_LogContent)
        {
            if (IsEnabled && !String.IsNullOrEmpty(In_LogContent))
            {
                if (!Class_DataCenter.ServiceStatus) { return; }
                try
                {
                    FileInfo TmpFile = new FileInfo(Log_FilePath);
                    // Rotation is a plain delete: once the file exceeds 2 MiB (2,097,152 bytes),
                    // the old lines are lost and the append below starts a new file.
                    if (TmpFile.Exists && TmpFile.Length > Log_MaxSize)
                    {
                        TmpFile.Delete();
                    }                                       

                    using (StreamWriter Data = new StreamWriter(Log_FilePath, true, System.Text.Encoding.UTF8))
                    {
                        Data.WriteLine(DateTime.Now.ToLocalTime().ToString() + "        " + In_LogContent);
                        Data.Flush();
                    }
                }
                catch { }
            }
        }

        internal static void Print(string In_Explanation, Exception In_Exception)
        {
            // Unlike the first overload, an empty explanation still logs; only a null exception
            // skips the call.
            if (IsEnabled && In_Exception != null)
            {
                if (!Class_DataCenter.ServiceStatus) { return; }
                try
                {
                    FileInfo TmpFile = new FileInfo(Log_FilePath);
                    if (TmpFile.Exists && TmpFile.Length > Log_MaxSize)
                    {
                        TmpFile.Delete();
                    }

                    using (StreamWriter Data = new StreamWriter(Log_FilePath, true, System.Text.Encoding.UTF8))
                    {
                        Data.WriteLine(String.Format("{0}      {1} : {2}", DateTime.Now.ToLocalTime().ToString(), In_Explanation, In_Exception.ToString()));
                        Data.Flush();
                    }
                }
                catch { }
            }
        }

        #region Private members

        /// <summary>
        /// The marker file is looked up on every call, so creating or removing it switches logging
        /// on or off without a restart.
        /// </summary>
        private static bool IsEnabled
        {
            get
            {
                if (File.Exists(CurrentWorkPath + @"Kim")) { return true; }
                else { return false; }
            }
        }

        private static string CurrentWorkPath = AppDomain.CurrentDomain.BaseDirectory;
        private static string Log_FilePath = CurrentWorkPath + @"Log.txt";
        private static int Log_MaxSize = 2 * 1048576; // byte    
        #endregion
    }
}
