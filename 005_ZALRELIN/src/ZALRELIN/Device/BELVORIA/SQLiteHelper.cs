/*
 * Wraps System.Data.SQLite for databases stored as files: opening and closing connections by path,
 * checking that a file is a database, running count queries, vacuuming, running delete statements
 * and reading the raw file into memory. OpenSQLite and CloseSQLite are the pair the path-based
 * methods use. A missing file leaves the out connection null, and CloseSQLite accepts null.
 * ExsitTable and DeleteSQLite take a connection that is already open and leave it open. Failures
 * are written through Loger at LOG_ERROR and turned into bool results or null.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BELVORIA
{
    public static class SQLiteHelper
    {
        public static bool IsSqliteFile(string dbpath)
        {
            bool success = true;
            try
            {
                using (FileStream StreamRead = new FileStream(dbpath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Check header "SQLite" ; Minimum size data base
                    byte[] bufRead = new byte[15];
                    // A file shorter than 15 bytes leaves zeros at the end of bufRead and fails
                    // the comparison.
                    StreamRead.Read(bufRead, 0, 15);
                    StreamRead.Close();
                    // SQLite Header
                    byte[] sqliteHeader = new byte[] { 0x53, 0x51, 0x4C, 0x69, 0x74, 0x65, 0x20, 0x66, 0x6F, 0x72, 0x6D, 0x61, 0x74, 0x20, 0x33 };
                    // The first 15 bytes are compared with the 15-byte signature; since the
                    // lengths are equal, FindIndex can only match at offset 0, so this is an exact
                    // comparison of the file's start. Only a file that matches goes on to the open
                    // and close test below.
                    int loc = IOSUtils.FindIndex(bufRead, sqliteHeader, 0);
                    if (loc < 0)
                    {
                        success = false;
                    }
                }
                if (success == true)
                {
                    SQLiteConnection sqlconn;
                    success = OpenSQLite(dbpath, out sqlconn);
                    if (success)
                    {
                        success = CloseSQLite(sqlconn);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("IsSqliteFile failed:" + ex.Message, LogLevel.LOG_ERROR);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// sqltext must return a number in its first column; the result is true only when the first
        /// row holds a value of at least 1, so "select count(*)" on an empty table gives false. The
        /// finally block calls CloseSQLite even when opening failed, and CloseSQLite ignores null.
        /// </summary>
        public static bool ExsitRecodeinTable(string dbpath, string sqltext)
        {
            bool success = true;
            SQLiteConnection SqlConn = null;
            try
            {

                success = OpenSQLite(dbpath, out SqlConn);
                //2014/1/17 修复备份Messages.db 偶尔弹出无法链接数据库的错误后退出崩溃 闪退问题
                if (success)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqltext, SqlConn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (!reader.Read() || reader.IsDBNull(0))
                            {
                                success = false;
                            }
                            else
                            {
                                int nret = reader.GetInt32(0);
                                if (nret <= 0)
                                {
                                    success = false;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Loger.WriteLine("ExsitRecodeinTable failed: " + ex.Message, LogLevel.LOG_ERROR);
                success = false;
            }
            finally
            {
                CloseSQLite(SqlConn);
            }
            return success;
        }
        /// <summary>
        /// VACUUM rebuilds the database file to reclaim free pages. It needs exclusive access, and
        /// temporary space of roughly the database's size.
        /// </summary>
        public static bool SetSQLiteVacuum(string dbpath)
        {
            bool success = true;
            try
            {
                if (File.Exists(dbpath) == false)
                {
                    return false;
                }
                SQLiteConnection SqlConn;
                success = OpenSQLite(dbpath, out SqlConn);
                if (success)
                {
                    SQLiteCommand cmd = new SQLiteCommand(SqlConn); ;
                    cmd.CommandText = "vacuum";
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    CloseSQLite(SqlConn);

                }

            }
            catch (Exception ex)
            {
                Loger.WriteLine("SetSQLiteVacuum  failed: " + ex.Message, LogLevel.LOG_ERROR);
                success = false;
            }
            return success;
        }
        public static bool ExsitTable(SQLiteConnection conn, string tablename)
        {
            bool success = false;
            try
            {
                // The lookup uses a parameter and type 'table', so views and indexes do not count,
                // and the default binary comparison makes the name match case-sensitive.
                string cmdtext = "select count(rootpage) from sqlite_master where type='table'  and tbl_name=@tablename";
                using (SQLiteCommand cmd = new SQLiteCommand(cmdtext, conn))
                {
                    cmd.Parameters.AddWithValue("@tablename", tablename);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                int count = reader.GetInt32(0);
                                if (count > 0)
                                {
                                    success = true;
                                    break;
                                }
                            }
                        }
                        reader.Close();
                    }
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("ExsitTable failed: " + ex.Message, LogLevel.LOG_ERROR);
                success = true;
            }
            return success;
        }
        /// <summary>
        /// Runs strsql exactly as given with ExecuteNonQuery, whatever statement it holds, and
        /// returns false only when it throws; the connection is left open.
        /// </summary>
        public static bool DeleteSQLite(string strsql, SQLiteConnection sqlconn)
        {
            bool success = true;
            try
            {

                using (SQLiteCommand cmd = new SQLiteCommand(sqlconn))
                {
                    cmd.CommandText = strsql;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("DeleteSQLite failed: " + ex.Message, LogLevel.LOG_ERROR);
                success = false;
            }
            return success;
        }
        #region 操作SQLite
        public static bool OpenSQLite(string dbpath, out SQLiteConnection sqlconn)
        {
            bool success = true;
            sqlconn = null;
            try
            {
                // Without this check, opening a missing path would create a new empty database
                // file. If Open throws, sqlconn still refers to the unopened connection.
                if (File.Exists(dbpath) == false)
                {
                    return false;
                }
                string connectionString = "Data Source=" + dbpath + ";Version=3;";
                sqlconn = new SQLiteConnection(connectionString);
                sqlconn.Open();
            }
            catch (Exception ex)
            {
                Loger.WriteLine("OpenSQLite failed : " + ex.Message, LogLevel.LOG_ERROR);
                success = false;
            }
            return success;
        }
        public static bool CloseSQLite(SQLiteConnection sqlconn)
        {
            bool success = true;
            try
            {
                if (sqlconn != null)
                {
                    sqlconn.Close();
                    // This only clears the local copy; the caller's variable still refers to the
                    // closed connection.
                    sqlconn = null;
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("CloseSQLite  failed: " + ex.Message, LogLevel.LOG_ERROR);
                success = false;
            }
            return success;
        }
        #endregion

        /// <summary>
        /// Reads the whole file into one array sized from the stream length; returns null when the
        /// file is missing or reading throws. FileShare.Read lets other readers in while it is
        /// open.
        /// </summary>
        public static byte[] GetSQLiteDB(string dbpath)
        {
            if (File.Exists(dbpath) == false)
            {
                return null;
            }
            try
            {
                FileStream streamread = new FileStream(dbpath, FileMode.Open, FileAccess.Read, FileShare.Read);
                byte[] readbuff = new byte[streamread.Length];
                long msglength = streamread.Length;
                while (streamread.Position < streamread.Length)
                {
                    if (msglength > Int32.MaxValue)
                    {
                        streamread.Read(readbuff, 0, Int32.MaxValue);
                        msglength = Int32.MaxValue;
                    }
                    else
                    {
                        streamread.Read(readbuff, (int)streamread.Position, (int)msglength);
                    }
                    streamread.Seek(streamread.Position, SeekOrigin.Begin);
                    msglength = streamread.Length - streamread.Position;
                }
                streamread.Close();
                return readbuff;
            }
            catch (Exception ex)
            {
                Loger.WriteLine("GetSQLiteDB failed: " + ex.Message, LogLevel.LOG_ERROR);
                return null;
            }
        }
    }
}
