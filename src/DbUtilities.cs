/*
 * Wraps ODBC access in three steps: OpenConnect gives a connection or an error message, GetData
 * runs a text query on that connection into a named DataTable, and CloseConnect releases the
 * connection. Errors come back as message strings in out parameters rather than as exceptions, so
 * callers must check the error before they use any result.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace UnsubscribeInfoLib
{
    class DbUtilities
    {
        // 開啟資料庫連線
        public static OdbcConnection OpenConnect(string mConnString, out string mError)
        {
            mError = null;
            // If the constructor throws, conn is still null and null is returned. If Open throws,
            // the already disposed object is returned, so only mError, not the return value, shows
            // whether the connection succeeded.
            OdbcConnection conn = null;
            try
            {
                conn = new OdbcConnection(mConnString);
                conn.Open();
            }
            catch (Exception ex)
            {
                DbUtilities.CloseConnect(conn);//有錯誤發生
                mError = ex.Message;
            }
            return conn;
        }

        // 關閉資料庫連線
        public static void CloseConnect(OdbcConnection conn)
        {
            if (conn != null)
            {
                // Exceptions from closing are swallowed, so cleanup never throws to the caller.
                try
                {
                    conn.Close();
                    conn.Dispose();
                }
                catch { }
            }
        }

        // 開啟資料讀取
        public static void GetData(OdbcConnection conn, string mSql, string mDataName, out DataTable dt, out string mError)
        {
            mError = null;
            OdbcCommand cmd = null;
            OdbcDataReader dr = null;
            // dt stays null when the command or reader fails before the table is created.
            dt = null;
            try
            {
                cmd = new OdbcCommand(mSql, conn);
                cmd.CommandType = CommandType.Text;

                dr = cmd.ExecuteReader();

                dt = new DataTable();
                dt.Load(dr);
                dt.TableName = mDataName;
            }
            catch (Exception ex)
            {
                mError = ex.Message;
            }
            finally
            {
                // Runs after success and failure alike, so the reader and the command are released
                // either way.
                if (dr != null)
                {
                    try
                    {
                        dr.Close();
                        dr.Dispose();
                    }
                    catch { }
                }
                if (cmd != null)
                    cmd.Dispose();
            }

        }



    }
}
