// Stand-in for DeviceManager.exe, the device tool that ships with the PELRAVEL RAM drive. It keeps
// each device's state (Running, Disabled or WaitRestart) in Devices.txt beside it, one
// "<name>=<state>" line a device, and takes the commands the service runs:
//   List NAME "<name>"      prints the device's status lines, each ending "\r\r\n"; nothing for a
//                           device it doesn't know
//   Enable NAME "<name>"    Running
//   Disable NAME "<name>"   Disabled
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DeviceManager
{
    static class Program
    {
        static void Main(string[] args)
        {
            string StateFile = AppDomain.CurrentDomain.BaseDirectory + "Devices.txt";
            Dictionary<string, string> Devices = File.Exists(StateFile)
                ? File.ReadAllLines(StateFile).Where(x => x.Contains("=")).ToDictionary(x => x.Split('=')[0], x => x.Split('=')[1])
                : new Dictionary<string, string>();
            if (args.Length != 3 || !"NAME".Equals(args[1], StringComparison.OrdinalIgnoreCase) || !Devices.ContainsKey(args[2])) return;

            switch (args[0].ToLower())
            {
                case "list":
                    // DevNodeStatus and ProblemCode as Windows reports them: 22 is "disabled", 14
                    // "needs a restart".
                    if (Devices[args[2]] == "Running") Console.Write("Device_DevNodeStatus : 25174026\r\r\nDevice_ProblemCode : 0\r\r\n");
                    else if (Devices[args[2]] == "Disabled") Console.Write("Device_DevNodeStatus : 25175040\r\r\nDevice_ProblemCode : 22\r\r\n");
                    else Console.Write("Device_DevNodeStatus : 25174283\r\r\nDevice_ProblemCode : 14\r\r\n");
                    return;
                case "enable":
                    Devices[args[2]] = "Running";
                    break;
                case "disable":
                    Devices[args[2]] = "Disabled";
                    break;
            }
            File.WriteAllLines(StateFile, Devices.Select(x => x.Key + "=" + x.Value));
        }
    }
}
