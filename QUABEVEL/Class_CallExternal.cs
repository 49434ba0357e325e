using System;
using System.Diagnostics;

namespace QUABEVEL
{
    /// <summary>
    /// Runs and stops external programs. Failures are logged through Class_Log and reported by
    /// return value, not thrown.
    /// </summary>
    internal static class Class_CallExternal
    {
        /// <summary>
        /// 結束所有指定名稱的 Process
        /// </summary>
        internal static bool Process_Kill(string ProcessName)
        {
            try
            {
                // The name is given without the .exe extension. When no process matches, this
                // still returns true. A failure on one process skips the ones after it and returns
                // false.
                foreach (Process item in Process.GetProcessesByName(ProcessName))
                {
                    item.Kill();
                    // Waiting here means the process has exited before the caller goes on to
                    // change settings or start it again.
                    item.WaitForExit();
                }
                return true;
            }
            catch (Exception ex)
            {
                Class_Log.Print("# Process_Kill : " + ProcessName, ex);
                return false;
            }
        }

        /// <summary>
        /// 執行程式，WaitForExit 時等待程式結束
        /// </summary>
        internal static bool Process_ExecuteInfo(string FilePath, string Arguments, bool Hidden, bool WaitForExit)
        {
            try
            {
                using (Process process = Process.Start(StartInfo(FilePath, Arguments, Hidden)))
                {
                    // Without WaitForExit the program keeps running, and disposing only releases
                    // this handle to it.
                    if (WaitForExit) process.WaitForExit();
                }
                return true;
            }
            catch (Exception ex)
            {
                Class_Log.Print(string.Format("# Process_ExecuteInfo : {0} {1}", FilePath, Arguments), ex);
                return false;
            }
        }

        /// <summary>
        /// 執行程式並等待結束，取得其完整輸出
        /// </summary>
        internal static bool Process_ExecuteInfo(string FilePath, string Arguments, bool Hidden, out string Output)
        {
            Output = "";
            try
            {
                ProcessStartInfo Info = StartInfo(FilePath, Arguments, Hidden);
                Info.RedirectStandardOutput = true;
                using (Process process = Process.Start(Info))
                {
                    // Output is read to the end before WaitForExit. Waiting first could block for
                    // good once the child fills the pipe buffer.
                    Output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
                return true;
            }
            catch (Exception ex)
            {
                Class_Log.Print(string.Format("# Process_ExecuteInfo : {0} {1}", FilePath, Arguments), ex);
                return false;
            }
        }

        /// <summary>
        /// 執行程式並記錄 Log
        /// </summary>
        internal static bool Process_ExecuteInfo_CMD(string FilePath, string Arguments, bool Hidden, bool WaitForExit)
        {
            Class_Log.Print(string.Format("# Process_ExecuteInfo_CMD : {0} {1}", FilePath, Arguments));
            return Process_ExecuteInfo(FilePath, Arguments, Hidden, WaitForExit);
        }

        /// <summary>
        /// UseShellExecute is false, so FilePath must be an executable and no file association is
        /// used. CreateNoWindow hides console windows only.
        /// </summary>
        private static ProcessStartInfo StartInfo(string FilePath, string Arguments, bool Hidden)
        {
            return new ProcessStartInfo(FilePath, Arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = Hidden
            };
        }
    }
}
