/*
 * Reads every row of the Advance table in the AdvanceDB SQLite file into a list of
 * Class_RAMDisk.Struct_AdvanceCacheData, copying the UsingType, Name and FullPath columns as
 * strings. The list comes back empty when the file is missing or when the first command reports a
 * positive row count. If any step throws, the exception is swallowed and the rows read up to that
 * point are returned.
 */
using System.IO;
using System.Data.Common;
using System.Data.SQLite;
using System.Collections.Generic;
using SelnoRa;

namespace SelnoRa
{
    public static class Class_SQLite
    {
        internal static List<Class_RAMDisk.Struct_AdvanceCacheData> ReadSQliteData_AdvanceDB()
        {
            List<Class_RAMDisk.Struct_AdvanceCacheData> _Result = new List<Class_RAMDisk.Struct_AdvanceCacheData>();

            try
            {
                // Without the file no connection is opened, and the caller gets an empty list.
                if (File.Exists(Class_DataCenter.AdvanceDB))
                {
                    using (SQLiteConnection SQLiteCon = new SQLiteConnection(@"Data source=" + Class_DataCenter.AdvanceDB))
                    {
                        SQLiteCommand SQLiteComm = null;

                        SQLiteCon.Open();

                        SQLiteComm = SQLiteCon.CreateCommand();
                        SQLiteComm.CommandText = "SELECT * FROM Advance";
                        // A SELECT changes no rows: this first run gives 0, or -1 as
                        // System.Data.SQLite answers, and the read goes on.
                        if (SQLiteComm.ExecuteNonQuery() > 0)
                        {
                            return _Result;
                        }
                        else
                        {
                            using (DbDataReader DR = SQLiteComm.ExecuteReader())
                            {
                                while (DR.Read())
                                {
                                    Class_RAMDisk.Struct_AdvanceCacheData TmpAdvanceCacheData = new Class_RAMDisk.Struct_AdvanceCacheData();

                                    // ToString turns a DBNull column into an empty string, so a
                                    // null value comes through as "" instead of throwing.
                                    TmpAdvanceCacheData.UsingType = DR["UsingType"].ToString();
                                    TmpAdvanceCacheData.Name = DR["Name"].ToString();
                                    TmpAdvanceCacheData.FullPath = DR["FullPath"].ToString();

                                    _Result.Add(TmpAdvanceCacheData);
                                }
                                DR.Close();
                                DR.Dispose();
                            }
                        }

                        SQLiteCon.Close();
                        SQLiteCon.Dispose();
                    }
                    return _Result;
                }
            }
            catch { }

            return _Result;
        }
    }
}
