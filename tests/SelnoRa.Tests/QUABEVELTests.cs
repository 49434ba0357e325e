/*
 * Checks three QUABEVEL helpers. ShellLink must rewrite a shortcut's arguments byte for byte.
 * Class_WMI's lookup reads instances from the text file named by WMI_REPOSITORY. API must find the
 * logged-on user's registry hive and wait for it. Environment variables are shared by the whole
 * process, so a test that changes one puts the old value back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using QUABEVEL;
using Xunit;

namespace SelnoRa.Tests
{
    public class QUABEVELTests
    {
        private readonly string Folder = Machine.Folder;

        /// <summary>
        /// A shortcut with every part before and after its arguments: LinkTargetIDList, LinkInfo,
        /// name, working folder, (arguments), icon location and extra data.
        /// </summary>
        private static byte[] Shortcut(string Arguments)
        {
            // Builds a counted string as the shell link format stores it: a 2-byte character
            // count, then UTF-16 text. "Chrome" becomes 2 + 12 = 14 bytes.
            Func<string, byte[]> Text = x => BitConverter.GetBytes((ushort)x.Length).Concat(Encoding.Unicode.GetBytes(x)).ToArray();
            byte[] Header = new byte[0x4C];
            Header[0] = 0x4C;
            // Link flags sit at offset 20 of the header. The arguments flag 0x20 is set only when
            // Arguments is not null, so Shortcut(null) has no arguments string at all.
            BitConverter.GetBytes(0x01 | 0x02 | 0x04 | 0x10 | 0x40 | 0x80 | (Arguments == null ? 0 : 0x20)).CopyTo(Header, 20);
            return Header.Concat(new byte[] { 3, 0, 9, 8, 7 }).Concat(new byte[] { 6, 0, 0, 0, 5, 4 }).Concat(Text("Chrome")).Concat(Text(@"C:\Chrome"))
                .Concat(Arguments == null ? new byte[0] : Text(Arguments)).Concat(Text(@"C:\Chrome\chrome.exe,0")).Concat(new byte[] { 0, 0, 0, 0 }).ToArray();
        }

        [Fact]
        public void ShortcutArgumentsAreReplacedAndRemovedKeepingTheRest()
        {
            string File = Path.Combine(Folder, "Chrome.lnk");
            System.IO.File.WriteAllBytes(File, Shortcut("--profile-directory=Default"));
            ShellLink Link = new ShellLink();

            Assert.True(Link.Load(File));
            Assert.Equal("--profile-directory=Default", Link.ExecuteArguments);
            Link.ExecuteArguments = @"--disk-cache-dir=R:\Cache-Chrome";
            Link.Save();
            // Comparing whole files proves that Save changed only the arguments string and left
            // every other byte in place.
            Assert.Equal(Shortcut(@"--disk-cache-dir=R:\Cache-Chrome"), System.IO.File.ReadAllBytes(File));

            Assert.True(Link.Load(File));
            // An empty string drops both the arguments flag and its string, so the file matches
            // Shortcut(null).
            Link.ExecuteArguments = "";
            Link.Save();
            Assert.Equal(Shortcut(null), System.IO.File.ReadAllBytes(File));

            System.IO.File.WriteAllText(File, "not a shortcut");
            Assert.False(Link.Load(File));
        }

        [Fact]
        public void WmiInstancesWithANullPropertyAreSkipped()
        {
            string Repository = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            // Each instance is a class name followed by "Property = value" lines, and a blank line
            // separates instances. The first drive has no Model value and must be passed over
            // rather than end the search.
            File.WriteAllText(Folder + "/drives.txt", "Win32_DiskDrive\nModel =\nDeviceID = A\n\nWin32_DiskDrive\nModel = PELRAVEL RAMDrive\nDeviceID = R\n");
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", Folder + "/drives.txt");
            try
            {
                Assert.Equal("R", Class_WMI.GetSearchWMIValue("Win32_DiskDrive", "Model", "PELRAVEL RAMDrive", "DeviceID"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WMI_REPOSITORY", Repository);
            }
        }

        [Fact]
        public async Task LoggedOnUserIsFoundAndWaitedFor()
        {
            // The default, system and _Classes hives must be ignored, so only the hive named by
            // Machine.SID counts as the logged-on user.
            foreach (string Other in new[] { ".DEFAULT", "S-1-5-18", "S-1-5-21-1-1-1-500_Classes" })
                Registry.Users.CreateSubKey(Other).Close();
            Assert.Equal(Machine.SID, API.CurrentUserSID, ignoreCase: true);
            Assert.Equal(Folder + @"/Users/alice\", API.CurrentUserPath);

            Registry.Users.DeleteSubKeyTree(Machine.SID);
            Assert.Equal("", API.CurrentUserSID);
            Task Login = API.WaitForLogin();
            await Task.Delay(2500);
            Assert.False(Login.IsCompleted);
            Registry.Users.CreateSubKey(Machine.SID).Close();
            // WhenAny returns Login only if it finished within 2.5 seconds of the hive coming
            // back.
            Assert.Same(Login, await Task.WhenAny(Login, Task.Delay(2500)));
        }
    }
}
