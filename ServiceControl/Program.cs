/*
 * Installs or uninstalls a Windows service from the command line. The service-name argument serves
 * both as the service name and, with ".exe" appended, as the executable path. Main passes the
 * arguments to ParseArgs, which checks whether the service is already registered and then calls
 * InstallService or UnInstallService; installing over an existing registration removes it first.
 * Each helper runs the managed installer, pauses one second, and confirms the outcome by searching
 * the registered services again. Uninstalling requests a stop before removal and afterwards kills
 * processes whose name matches the service name.
 */
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ServiceControl
{
    class Program
    {
        public static string CurrentWorkPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Server Control
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int Main(string[] args)
        {
            if (args != null)
                ParseArgs(args);

            // 暫停以便檢視訊息
            Thread.Sleep(100);

            return 0;
        }

        #region Parse Args

        /// <summary>
        /// 參數解析
        /// </summary>
        /// <param name="args"></param>
        private static void ParseArgs(string[] args)
        {
            // Help is shown only when the switch is the sole argument; "help" matches in any case,
            // "/?" only exactly. Zero arguments, one other argument or four or more produce no
            // output here.
            if (args.Length == 1 && ("/?".Equals(args[0]) || "help".Equals(args[0].ToLower())))
            {
                Console.WriteLine("ServiceControl 1.0.0.01       By Alex.");
                Console.WriteLine("注意事項 : Service 檔案名稱必須與 ServiceName 相同");
                Console.WriteLine("使用方法 : Servicecontrol [ install / uninstall ] [ Service Name ] [ AutoStart ]");
                Console.WriteLine("");
            }
            else if (args.Length == 2 || args.Length == 3)
            {
                // Echoes the command, e.g. "install MySvc autostart" prints "# install MySvc
                // autostart".
                if (args.Length == 2)
                    Console.WriteLine(string.Format("# {0} {1}", args[0], args[1]));
                else if (args.Length == 3)
                    Console.WriteLine(string.Format("# {0} {1} {2}", args[0], args[1], args[2]));

                // Exceptions from the service lookup or file checks below land in the catch as a
                // parameter error; the two helpers catch and print their own exceptions.
                try
                {
                    string ServiceName = args[1];
                    Console.WriteLine("# ServiceName : " + ServiceName);
                    bool ServiceExist = false;          //服務是否已安裝
                    ServiceController[] names = ServiceController.GetServices();
                    // A service is installed when its service name equals the argument, case
                    // ignored as Windows does.
                    if (names.Any(x => ServiceName.Equals(x.ServiceName, StringComparison.OrdinalIgnoreCase))) ServiceExist = true;

                    // A relative path, so File.Exists and the installer resolve it against the
                    // process's current working directory; "MySvc" becomes "MySvc.exe".
                    string ServicePath = args[1] + ".exe";
                    Console.WriteLine("# ServicePath : " + ServicePath);
                    Console.WriteLine("# FileExist : " + File.Exists(ServicePath));
                    // The verb is compared case-insensitively; with a missing file or any other
                    // verb, nothing happens beyond the diagnostic lines above.
                    if ("install".Equals(args[0].ToLower()) && File.Exists(ServicePath))        //安裝服務
                    {
                        // The uninstall result is ignored, so installation is attempted even if
                        // removal reported failure.
                        if (ServiceExist) UnInstallService(ServiceName, ServicePath);           //有安裝就要先執行移除
                        // Only a third argument equal to "autostart" in any case enables starting;
                        // any other third word installs without starting.
                        if (args.Length == 3 && "autostart".Equals(args[2].ToLower()))          //安裝好服務後是否自動啟動
                            InstallService(ServiceName, ServicePath, true);
                        else
                            InstallService(ServiceName, ServicePath, false);
                    }
                    else if ("uninstall".Equals(args[0].ToLower()) && File.Exists(ServicePath)) //解除安裝
                    {
                        // Uninstalling a service that is not registered does nothing further.
                        if (ServiceExist) UnInstallService(ServiceName, ServicePath);    //有安裝就要先執行移除
                    }
                }
                catch
                {
                    Console.WriteLine("!! 輸入參數有錯誤.");
                }
            }
        }

        #endregion

        #region 安裝/移除 服務

        /// <summary>
        /// 安裝服務
        /// </summary>
        /// <param name="ServiceName">安裝後的服務名稱。與exe檔名相同 </param>
        /// <param name="ServiceFullPath">服務 exe 檔的路徑</param>
        /// <returns></returns>
        private static bool InstallService(string ServiceName, string ServiceFullPath, bool AutoStart)
        {
            Console.WriteLine("# InstallService ... (AutoStart : " + AutoStart.ToString() + ")");
            try
            {
                ManagedInstallerClass.InstallHelper(new string[] { "/LogFile=", ServiceFullPath });
                Console.WriteLine("");
                // The pause gives the service control manager time before the registration is
                // checked.
                Thread.Sleep(1000);

                Console.Write("# 偵測 Service 是否安裝 : ");
                ServiceController[] names = ServiceController.GetServices();
                // Success is judged solely by the name now appearing among the registered
                // services.
                if (names.Any(x => ServiceName.Equals(x.ServiceName, StringComparison.OrdinalIgnoreCase)))
                {
                    Console.WriteLine("Service 安裝成功.");

                    if (AutoStart)  //啟動服務
                    {
                        ServiceController con = new ServiceController();
                        con.ServiceName = ServiceName;

                        // Start is requested only from Stopped, and the call does not wait for
                        // Running; a starting or running service is left alone.
                        if (con.Status == ServiceControllerStatus.Stopped) //如果為停止 則自動啟動
                            con.Start();

                        con.Dispose();
                    }
                    return true;
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            // Reached when an exception was thrown or the name is still absent after installing.
            Console.WriteLine("Service 安裝失敗.");
            return false;
        }

        /// <summary>
        /// 移除Service
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <param name="ServicePath"></param>
        /// <returns></returns>
        private static bool UnInstallService(string ServiceName, string ServicePath)
        {
            Console.WriteLine("# UnInstallService ...");
            try
            {
                //先停止服務
                ServiceController con = new ServiceController();
                con.ServiceName = ServiceName;

                // Stop only issues the request and does not wait for Stopped before removal
                // begins.
                if (con.Status == ServiceControllerStatus.Running || con.Status == ServiceControllerStatus.StartPending)
                    con.Stop();

                con.Dispose();

                //移除服務
                ManagedInstallerClass.InstallHelper(new string[] { "/u", "/LogFile=", ServicePath });
                Console.WriteLine("");
                Thread.Sleep(1000);
                
                //檢查是否有移除
                Console.Write("# 偵測 Service 是否移除 : ");
                ServiceController[] names = ServiceController.GetServices();
                // Removal counts as successful once the name no longer appears among the services.
                if (!names.Any(x => ServiceName.Equals(x.ServiceName, StringComparison.OrdinalIgnoreCase))) //不含有
                {
                    Console.WriteLine("Service 移除成功.");
                    Thread.Sleep(1000);

                    //刪除exe的process
                    Console.WriteLine("# 刪除Service 檔案 ");
                    // Process names carry no ".exe", so they match the service name only because
                    // the executable is named after it. A failure to kill one process is swallowed
                    // so the rest are still handled.
                    Process[] myProcesses = Process.GetProcessesByName(ServiceName);
                    if (myProcesses != null && myProcesses.Length > 0)
                    {
                        foreach (Process process in myProcesses)
                        {
                            try
                            {
                                process.Kill();
                                process.WaitForExit();
                            }
                            catch
                            {
                            }
                        }
                    }
                    Thread.Sleep(1000);

                    // True even when no matching process was found.
                    return true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            // Reached when an exception was thrown or the service is still registered.
            Console.WriteLine("Service 移除失敗.");
            return false;
        }
        #endregion
    }
}
