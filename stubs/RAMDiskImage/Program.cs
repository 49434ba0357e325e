// Stand-in for RAMDiskImage.exe, the image program that ships with the PELRAVEL RAM drive.
// "saveimage" writes the drive's contents (the folder named by Parameters\DriveLetter) as a zip
// archive into Parameters\ImageFile, its \??\ prefix stripped, and while
// ImageFileProcessing\IntervalBackupActive is 1 saves again every IntervalBackupTime seconds until
// it is stopped. With no argument it exits.
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Microsoft.Win32;

namespace RAMDiskImage
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0 || !"saveimage".Equals(args[0], StringComparison.OrdinalIgnoreCase)) return;

            RegistryKey Parameters = Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\services\RAMDriv\Parameters");
            RegistryKey Processing = Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\services\RAMDriv\ImageFileProcessing");
            string Drive = (string)Parameters.GetValue("DriveLetter");
            string ImageFile = ((string)Parameters.GetValue("ImageFile")).Replace(@"\??\", "");
            do
            {
                File.Delete(ImageFile);
                ZipFile.CreateFromDirectory(Drive, ImageFile);
                if (!1.Equals(Processing?.GetValue("IntervalBackupActive"))) return;
                Thread.Sleep(BitConverter.ToInt32((byte[])Processing.GetValue("IntervalBackupTime"), 0) * 1000);
            } while (true);
        }
    }
}
