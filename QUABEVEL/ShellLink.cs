using System;
using System.IO;
using System.Text;

namespace QUABEVEL
{
    /// <summary>
    /// A Windows shortcut (.lnk), read and written in the Shell Link binary format so that its
    /// command-line arguments can be changed in place. Every other part of the file is kept as it
    /// was.
    /// </summary>
    internal class ShellLink
    {
        private const int HeaderSize = 0x4C;
        private const int HasLinkTargetIDList = 0x01, HasLinkInfo = 0x02, HasName = 0x04, HasRelativePath = 0x08, HasWorkingDir = 0x10, HasArguments = 0x20, IsUnicode = 0x80;

        private string FilePath;

        /// <summary>
        /// The bytes before and after the arguments' place in the StringData.
        /// </summary>
        private byte[] Head, Tail;

        private Encoding StringEncoding;

        /// <summary>
        /// The command-line arguments; "" removes them on Save.
        /// </summary>
        internal string ExecuteArguments { get; set; }

        /// <summary>
        /// Reads a shortcut. Returns false, and logs, when the file is not a shell link.
        /// </summary>
        internal bool Load(string FullPath)
        {
            try
            {
                byte[] Data = File.ReadAllBytes(FullPath);
                if (BitConverter.ToInt32(Data, 0) != HeaderSize) return false;

                int Flags = BitConverter.ToInt32(Data, 20);
                StringEncoding = (Flags & IsUnicode) != 0 ? Encoding.Unicode : Encoding.Default;

                // LinkTargetIDList and LinkInfo, then the strings that come before the arguments.
                int Offset = HeaderSize;
                if ((Flags & HasLinkTargetIDList) != 0) Offset += 2 + BitConverter.ToUInt16(Data, Offset);
                if ((Flags & HasLinkInfo) != 0) Offset += BitConverter.ToInt32(Data, Offset);
                foreach (int Flag in new int[] { HasName, HasRelativePath, HasWorkingDir })
                    if ((Flags & Flag) != 0) Offset += StringDataSize(Data, Offset);

                int End = Offset;
                ExecuteArguments = "";
                if ((Flags & HasArguments) != 0)
                {
                    End += StringDataSize(Data, Offset);
                    ExecuteArguments = StringEncoding.GetString(Data, Offset + 2, End - Offset - 2);
                }

                Head = new byte[Offset];
                Array.Copy(Data, Head, Offset);
                Tail = new byte[Data.Length - End];
                Array.Copy(Data, End, Tail, 0, Tail.Length);
                FilePath = FullPath;
                return true;
            }
            catch (Exception ex)
            {
                Class_Log.Print("# ShellLink.Load : " + FullPath, ex);
                return false;
            }
        }

        /// <summary>
        /// Writes the shortcut back with ExecuteArguments in place of its old arguments.
        /// </summary>
        internal void Save()
        {
            byte[] Arguments = StringEncoding.GetBytes(ExecuteArguments ?? "");
            int Flags = BitConverter.ToInt32(Head, 20) & ~HasArguments;
            if (Arguments.Length > 0) Flags |= HasArguments;
            Array.Copy(BitConverter.GetBytes(Flags), 0, Head, 20, 4);

            using (FileStream fs = new FileStream(FilePath, FileMode.Create))
            {
                fs.Write(Head, 0, Head.Length);
                if (Arguments.Length > 0)
                {
                    // CountCharacters, then the characters without a terminating NUL.
                    fs.Write(BitConverter.GetBytes((ushort)(Arguments.Length / (StringEncoding == Encoding.Unicode ? 2 : 1))), 0, 2);
                    fs.Write(Arguments, 0, Arguments.Length);
                }
                fs.Write(Tail, 0, Tail.Length);
            }
        }

        /// <summary>
        /// Size in bytes of the StringData entry at Offset: its 2-byte count and its characters.
        /// </summary>
        private int StringDataSize(byte[] Data, int Offset)
        {
            return 2 + BitConverter.ToUInt16(Data, Offset) * (StringEncoding == Encoding.Unicode ? 2 : 1);
        }
    }
}
