/*
 * Wraps System.IO calls in static helpers that log failures through Class_Log and return a flag,
 * size or marker string instead of throwing. Text files are read whole, line by line; binary files
 * are read and written in fixed-size blocks chosen by BufferSize and BlockID, so a caller loops
 * BlockID over the block count. Text writes go to a Buffer.dat file under
 * Class_DataCenter.CurrentWorkPath, which is copied onto the target and then deleted. All three
 * text writers use that same buffer path, so their calls must not overlap. DeleteFile is the
 * shared cleanup step for both kinds of write.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using SelnoRa;

namespace QUABEVEL
{
    public static class Class_FileIO
    {
        #region "Read File"
        /// <summary>
        /// Returns true with every line of an existing file, or false with an empty list when the
        /// file is missing or reading throws. Decoding uses Encoding.Default, so the charset
        /// follows the platform default rather than a fixed encoding.
        /// </summary>
        internal static bool ReadFile(string ReadFilePath, out List<string> List_ReadData) //讀取資料_一般文檔
        {
            List_ReadData = new List<string>();

            if (File.Exists(ReadFilePath))
            {
                string Buffer_Data;

                try
                {
                    using (StreamReader sr = new StreamReader(ReadFilePath, Encoding.Default))
                    {
                        while ((Buffer_Data = sr.ReadLine()) != null)
                            List_ReadData.Add(Buffer_Data);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Class_Log.Print(string.Format("{{# ReadFile : {0}}}", ReadFilePath));
                    Class_Log.Print("# ReadFile : Error.", ex);
                }
            }
            else
                Class_Log.Print(string.Format("{{# ReadFile : {0} (File is not exist.)}}", ReadFilePath));

            return false;
        }

        /// <summary>
        /// 讀取檔案(Binary)
        /// BufferSize    每一次讀取的大小. (byte), 直接傳入欲讀取的檔案大小, 可透過檔案總長度 / 封包大小, 來知道需要循環幾次
        /// BlockID       第幾次讀取.
        /// </summary>
        internal static bool ReadBinaryFile(string ReadFilePath, int BufferSize, int BlockID, out byte[] ReadData)
        {
            ReadData = new byte[0];

            if (File.Exists(ReadFilePath))
            {
                int BlockSize, RmainderSize;

                try
                {
                    using (FileStream fs = new FileStream(ReadFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        // The block count is rounded up when a partial block remains. For example,
                        // a 2500-byte file with BufferSize 1000 gives 2 full blocks and a 500-byte
                        // remainder, so the count becomes 3. A BufferSize of 0 throws
                        // DivideByZeroException here, which is logged and gives false.
                        BlockSize = Convert.ToInt32(fs.Length / BufferSize);       // 計算內含的區塊數量
                        RmainderSize = Convert.ToInt32(fs.Length % BufferSize);    // 計算區塊容量不足的資料大小

                        if (RmainderSize > 0)
                            BlockSize += 1;

                        // A file shorter than one block is returned whole, whatever BlockID is.
                        if (fs.Length < BufferSize)
                        {
                            //若整體資料量比緩衝資料量來的小, 則直接讀取整體資料.
                            br.BaseStream.Seek(0, SeekOrigin.Begin);
                            ReadData = br.ReadBytes(Convert.ToInt32(fs.Length));//int檔案長度
                        }
                        else
                        {
                            // The loop below makes BlockID relative seeks of BufferSize each,
                            // landing at BlockID * BufferSize. With BufferSize 1000 and BlockID 1,
                            // that is offset 1000.
                            br.BaseStream.Seek(0, SeekOrigin.Begin);

                            //先直接移動指標到當次執行的區塊位置
                            for (int i = 0; i < BlockID; i++)
                                br.BaseStream.Seek(BufferSize, SeekOrigin.Current);

                            // Only the remainder size is requested when BlockID equals the
                            // rounded-up count (3 in the 2500-byte example). Any other BlockID
                            // asks for a full BufferSize, and ReadBytes returns fewer bytes if the
                            // stream ends first.
                            if (BlockSize == BlockID)//若為最後一塊區塊, 則直接讀取剩餘大小位置即可.
                                ReadData = br.ReadBytes(RmainderSize);//若為最後一個封包, 則使用剩餘大小.
                            else
                                ReadData = br.ReadBytes(BufferSize);//若非最後一個封包 則使用正常封包大小
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Class_Log.Print(string.Format("{{# ReadBinaryFile : {0}, {1}, {2}}}", ReadFilePath, BufferSize.ToString(), BlockID.ToString()));
                    Class_Log.Print("# ReadBinaryFile : Error.", ex);
                }
            }
            else
            {
                Class_Log.Print(string.Format("{{# ReadBinaryFile : {0} (File is not exist.)}}", ReadFilePath));
            }

            return false;
        }
        #endregion

        #region "Write File"
        /// <summary>
        /// Returns false without writing anything unless both the old buffer and the target can be
        /// removed. DeleteFile also removes a directory recursively, so a WriteFilePath that names
        /// a folder loses that folder.
        /// </summary>
        internal static bool WriteFile(string WriteFilePath, List<string> List_WriteData)//寫入資料
        {
            string Buffer_Path = Class_DataCenter.CurrentWorkPath + "Buffer.dat";

            if (DeleteFile(Buffer_Path) && DeleteFile(WriteFilePath))
            {
                try
                {
                    // Each line is flushed as soon as it is written, and the writer is disposed
                    // before the copy, so the buffer file is complete and unlocked when it is
                    // copied.
                    using (StreamWriter sw = new StreamWriter(Buffer_Path, false, Encoding.Default))
                    {
                        foreach (string Buffer in List_WriteData)
                        {
                            sw.WriteLine(Buffer);
                            sw.Flush();
                        }
                    }

                    //移動檔案
                    File.Copy(Buffer_Path, WriteFilePath);
                    // The result of this cleanup is ignored. A leftover buffer still returns true,
                    // and the next write deletes it first.
                    DeleteFile(Buffer_Path);
                }
                catch (Exception ex)
                {
                    Class_Log.Print(string.Format("{{# WriteFile : {0}, {1}}}", WriteFilePath, List_WriteData.Count.ToString()));
                    Class_Log.Print("# WriteFile : Error.", ex);
                    return false;
                }

                return true;
            }
            else
                Class_Log.Print("# WriteFile : Clear buffer file fail.");

            return false;
        }

        /// <summary>
        /// Does the same as the list overload but for one string, written with a trailing newline.
        /// Here the copy passes overwrite true.
        /// </summary>
        internal static bool WriteFile(string WriteFilePath, string WriteData)//寫入資料
        {
            string Buffer_Path = Class_DataCenter.CurrentWorkPath + "Buffer.dat";

            if (DeleteFile(Buffer_Path) && DeleteFile(WriteFilePath))
            {
                try
                {
                    using (StreamWriter sw = new StreamWriter(Buffer_Path, false, Encoding.Default))
                    {
                        sw.WriteLine(WriteData);
                        sw.Flush();
                    }

                    //移動檔案
                    File.Copy(Buffer_Path, WriteFilePath, true);
                    DeleteFile(Buffer_Path);
                }
                catch (Exception ex)
                {
                    Class_Log.Print(string.Format("{{# WriteFile : {0}, {1}}}", WriteFilePath, WriteData.Length.ToString()));
                    Class_Log.Print("# WriteFile : Error.", ex);
                    return false;
                }

                return true;
            }
            else
                Class_Log.Print("# WriteFile : Clear buffer file fail.");

            return false;
        }

        /// <summary>
        /// Follows the same delete, buffer, copy and delete steps as the single-string WriteFile,
        /// with only the log text differing. The data is written with Encoding.Default and gets one
        /// trailing newline.
        /// </summary>
        internal static bool WriteBatFile(string WriteFilePath, string WriteData)//寫入Bat檔案
        {
            string Buffer_Path = Class_DataCenter.CurrentWorkPath + "Buffer.dat";

            if (DeleteFile(Buffer_Path) && DeleteFile(WriteFilePath))
            {
                try
                {
                    using (StreamWriter sw = new StreamWriter(Buffer_Path, false, Encoding.Default))
                    {
                        sw.WriteLine(WriteData);
                        sw.Flush();
                    }

                    //移動檔案
                    File.Copy(Buffer_Path, WriteFilePath, true);
                    DeleteFile(Buffer_Path);
                }
                catch (Exception ex)
                {
                    Class_Log.Print(string.Format("{{# WriteBatFile : {0}, {1}}}", WriteFilePath, WriteData.Length.ToString()));
                    Class_Log.Print("# WriteBatFile : Error.", ex);
                    return false;
                }

                return true;
            }
            else
                Class_Log.Print("# WriteBatFile : Clear buffer file fail.");

            return false;
        }

        /// <summary>
        /// 檔案寫入(Binary)
        /// BufferSize     每一次創建的大小. (byte), 直接傳入欲創建的檔案大小, 可透過檔案總長度 / 封包大小, 來知道需要循環幾次
        /// BlockID        第幾次創建.          (尚未擴容的檔案長度)
        /// WriteData      欲寫入的檔案.
        /// </summary>
        internal static bool WriteBinaryFile(string WriteFilePath, int BufferSize, int BlockID, byte[] WriteData)
        {
            // Writes one block at offset BlockID * BufferSize and creates the parent directory if
            // needed. Block 0 must be written first: it deletes any existing file and creates a
            // new one with CreateNew, while later blocks open the existing file with OpenOrCreate.
            try
            {
                if (!Directory.Exists(Directory.GetParent(WriteFilePath).FullName))
                    Directory.CreateDirectory(Directory.GetParent(WriteFilePath).FullName);

                FileStream fs = null;
                // Block 0 resets the file. Blocks written later only overwrite their own range and
                // leave the file length as it is if that is larger.
                if (BlockID == 0)
                {
                    DeleteFile(WriteFilePath);
                    fs = new FileStream(WriteFilePath, FileMode.CreateNew);
                }
                else
                    fs = new FileStream(WriteFilePath, FileMode.OpenOrCreate);

                if (fs != null)
                {
                    using (BinaryWriter bw = new BinaryWriter(fs))
                    {
                        // After the seek loop, BufferSize 1000 and BlockID 2 put the write at
                        // offset 2000. Seeking past the current end is allowed, and the write then
                        // lengthens the file.
                        bw.Seek(0, SeekOrigin.Begin);

                        //先直接移動指標到當次執行的區塊位置
                        for (int i = 0; i < BlockID; i++)
                            bw.Seek(BufferSize, SeekOrigin.Current);

                        bw.Write(WriteData);
                        bw.Flush();
                    }

                    // The FileStream is closed here as well as by the BinaryWriter disposal above.
                    // Both calls are harmless on an already-closed stream.
                    fs.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                Class_Log.Print(string.Format("{{# WriteBinaryFile : {0}, {1}}}", WriteFilePath, BufferSize.ToString(), BlockID.ToString(), WriteData.Length.ToString()));
                Class_Log.Print("# WriteBinaryFile : Error.", ex);
                return false;
            }
        }
        #endregion

        #region "Others"
        /// <summary>
        /// 將檔案或資料夾從硬碟中移除
        /// FullPath    要刪除的檔案或資料夾路徑
        /// </summary>
        internal static bool DeleteFile(string FullPath)
        {
            // Returns true when the path is gone afterwards, including when nothing existed. A
            // directory is deleted with all of its contents.
            try
            {
                if (File.Exists(FullPath))
                    File.Delete(FullPath);//刪除檔案
                else if (Directory.Exists(FullPath))
                    Directory.Delete(FullPath, true);//刪除整個資料夾

                return true;
            }
            catch (Exception ex)
            {
                Class_Log.Print(string.Format("{{# DeleteFile : {0}}}", FullPath));
                Class_Log.Print("# DeleteFile : Error.", ex);
            }

            return false;
        }

        /// <summary>
        /// 取得資料夾(目錄)底下的所有檔名(含完整路徑)
        /// FullPath        完整路徑, 如果路徑有隱藏屬性 或者 系統屬性 則不回應該路徑資訊.
        /// SearchPattern   回傳所有檔名 或者 指定附檔名檔案.
        /// </summary>
        internal static List<string> GetDirectoryFiles(string FullPath, string SearchPattern)
        {
            // Lists only the top level of the folder. It gives an empty list when the path is
            // empty, missing, or marked Hidden or System, or when an exception is logged.
            List<string> List_Files = new List<string>();

            try
            {
                FileAttributes fAttrib = new DirectoryInfo(FullPath).Attributes;
                if (!string.IsNullOrEmpty(FullPath) && Directory.Exists(FullPath) && ((fAttrib & FileAttributes.System) != FileAttributes.System) && ((fAttrib & FileAttributes.Hidden) != FileAttributes.Hidden))
                {
                    // An empty or null pattern lists every file; otherwise Directory.GetFiles
                    // applies the wildcard pattern, such as "*.txt".
                    if (string.IsNullOrEmpty(SearchPattern))
                        List_Files = new List<string>(Directory.GetFiles(FullPath));
                    else
                        List_Files = new List<string>(Directory.GetFiles(FullPath, SearchPattern));
                }

                return List_Files;
            }
            catch (Exception ex)
            {
                Class_Log.Print(string.Format("{{# GetDirectoryFiles : {0}, {1}}}", FullPath, SearchPattern));
                Class_Log.Print("# GetDirectoryFiles : Error.", ex);
            }

            return List_Files;
        }

        /// <summary>
        /// Returns the length in bytes. A missing file gives 0, the same value as an empty file,
        /// and an error reading the file info gives -1.
        /// </summary>
        internal static long GetFileSize(string FullPath)
        {
            if (File.Exists(FullPath))
            {
                try
                {
                    FileInfo fi = new FileInfo(FullPath);
                    return fi.Length;
                }
                catch (Exception ex)
                {
                    Class_Log.Print("# GetFileSize : Error.", ex);
                    return -1;
                }
            }
            else
            {
                Class_Log.Print(string.Format("# GetFileSize : {0} (File is not exist.)", FullPath));
                return 0;
            }
        }

        /// <summary>
        /// 檢查檔案是否存在
        /// FileFullPath    完整檔案路徑
        /// </summary>
        internal static bool FileExist(string FileFullPath)
        {
            return File.Exists(FileFullPath);
        }

        /// <summary>
        /// 檢查資料夾是否存在
        /// FolderFullPath  資料夾完整路徑
        /// </summary>
        internal static bool DirectoryExist(string FolderFullPath)
        {
            return Directory.Exists(FolderFullPath);
        }

        /// <summary>
        /// 建立空檔案
        /// FileFullPath    完整檔案路徑
        /// </summary>
        internal static bool CreateEmptyFile(string FileFullPath)
        {
            // File.Create truncates an existing file to zero length. Close releases the handle at
            // once so other code can open the file.
            try
            {
                File.Create(FileFullPath).Close();
                return true;
            }
            catch (Exception ex)
            {
                Class_Log.Print(string.Format("# CreateEmptyFile : {0}.", FileFullPath));
                Class_Log.Print("# CreateEmptyFile : Error.", ex);
            }

            return false;
        }

        /// <summary>
        /// 建立資料夾
        /// Fullpath    目標路徑
        /// </summary>
        internal static bool CreateFolderName(string FullPath)
        {
            // Returns true only when this call created the directory. It returns false both when
            // the directory already exists and when creation throws.
            try
            {
                if ((!Directory.Exists(FullPath))) //先判斷此目錄是否存在
                {
                    Directory.CreateDirectory(FullPath); //若無目錄則新建一個目錄
                    return true;
                }
                else
                    return false;//目錄已存在
            }
            catch (Exception ex)
            {
                Class_Log.Print(string.Format("# CreateFolderName : {0}.", FullPath));
                Class_Log.Print("# CreateFolderName : Error.", ex);
            }

            return false;
        }

        /// <summary>
        /// 重新命名檔案或資料夾
        /// FullPath_Source    原路徑
        /// FullPath_Target    新路徑
        /// </summary>
        internal static bool PathRename(string FullPath_Source, string FullPath_Target)
        {
            // A directory source is moved only when no directory exists at the target. A file
            // source is moved only when no file exists at the target. Otherwise, or on error, it
            // returns false without moving anything.
            try
            {
                if (Directory.Exists(FullPath_Source) && (!Directory.Exists(FullPath_Target)))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(FullPath_Source);
                    dirInfo.MoveTo(FullPath_Target);
                    return true;
                }
                else if (File.Exists(FullPath_Source) && !File.Exists(FullPath_Target))
                {
                    FileInfo fileInfo = new FileInfo(FullPath_Source);
                    fileInfo.MoveTo(FullPath_Target);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Class_Log.Print(string.Format("# PathRename : {0}, {1}.", FullPath_Source, FullPath_Target));
                Class_Log.Print("# PathRename : Error.", ex);
            }

            return false;
        }

        internal static string CheckFileOrFolder(string FullPath)
        {
            try
            {
                // GetAttributes throws for a path that does not exist. That exception is logged
                // and the method falls through to the "Unknow" result.
                FileAttributes attr = System.IO.File.GetAttributes(FullPath);

                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    if (new DirectoryInfo(FullPath).Exists)
                        return "Directory";
                }
                else
                {
                    if (new FileInfo(FullPath).Exists)
                        return "File";
                }
            }
            catch (Exception ex)
            {
                Class_Log.Print("# CheckFileOrFolder : Error.", ex);
            }

            // Callers comparing the result must use these exact strings: "Directory", "File" or
            // "Unknow".
            return "Unknow";
        }

        internal static string GetSystemRoot()
        {
            try
            {
                // Takes the parent of the SYSTEMROOT variable, so "C:\Windows" gives "C:\". An
                // unset variable makes GetParent throw, and the method then returns "Unknow".
                return Directory.GetParent(Environment.GetEnvironmentVariable("SYSTEMROOT")).FullName; // C槽
            }
            catch (Exception ex)
            {
                Class_Log.Print("# GetSystemRoot : Error.", ex);
            }

            return "Unknow";
        }
        #endregion
    }
}
