/*
 * Answers queries about email unsubscribe records for one service name. Each public query method
 * opens its own ODBC connection through DbUtilities, builds SQL text from the method argument with
 * its quotes escaped, reads the rows into a DataTable, and closes the connection before it
 * returns. Every result is a single string: "OK," followed by a count or a comma-joined list of
 * emails, or else the database error message. IsGoodId checks an id's checksum without touching
 * the database.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Odbc;

namespace UnsubscribeInfoLib
{
    public class Unsubscribe
    {
        // 資料庫連線參數
        static readonly string strCon = Environment.GetEnvironmentVariable("UNSUBSCRIBE_DB") ?? "DRIVER=SQL SERVER;" +
                                "Server=203.0.113.2;" +
                                "UID=sa;" +
                                "PWD=<DB_PASSWORD>;" +
                                "DATABASE=SolviVelWeb1_Commerce";

        // 檢驗unsubscribe_id是否合法
        public bool IsGoodId(string strId)
        {
            bool IsGood = false;
            int count = (strId ?? "").Length; // unsubscribe_id長度
            // An id needs at least seven characters: six leading digits plus a checksum suffix.
            if (count > 6)
            {
                try
                {
                    // The whole id must parse as an Int32, so a non-digit character or a value
                    // above 2147483647 throws here and the result stays false.
                    int id = Convert.ToInt32(strId);
                    int digitSum = 0;
                    for (int i = 0; i < 6; i++)
                    {
                        string strTmp = strId.Substring(i, 1);
                        int iTmp = Convert.ToInt32(strTmp);
                        digitSum += iTmp;
                    }

                    // Everything after the sixth character is the checksum. For example,
                    // "12345621" has digits 1+2+3+4+5+6 = 21 and suffix "21", so it is valid.
                    string strTmp2 = strId.Substring(6);
                    int iTmp2 = Convert.ToInt32(strTmp2);
                    if (digitSum == iTmp2)
                        IsGood = true;

                }
                catch { }
            }

            return IsGood;
        }

        // 取得退訂人數
        public string GetCount(string method)
        {
            string strError = null;
            OdbcConnection conn = DbUtilities.OpenConnect(strCon, out strError);  //開啟資料庫

            // When the connection fails, its error message is returned and no query runs.
            if (strError != null)
            {   //有錯誤發生
                return strError;
            }

            string mSql = GetCountSql(method);
            DataTable dt = null;
            // A query failure puts its message in strError, and that message is returned after the
            // connection is closed.
            DbUtilities.GetData(conn, mSql, "Unss", out dt, out strError);

            if (strError == null) //無錯誤
            {   //檢查是否有資料回傳
                strError = "OK,0";
                if (dt != null)
                {
                    if (dt.Rows != null)
                    {
                        // COUNT(*) yields a single row whose first column is the count, giving for
                        // example "OK,42".
                        DataRow row = dt.Rows[0];
                        strError = "OK," + row[0].ToString();
                    }
                    dt.Dispose();
                }
            }

            DbUtilities.CloseConnect(conn);			//關閉資料庫	
            return strError;
        }

        // 取得所有退訂E-mail
        public string GetAll(string method)
        {
            string strError = null;
            OdbcConnection conn = DbUtilities.OpenConnect(strCon, out strError);  //開啟資料庫

            if (strError != null)
            {   //有錯誤發生
                return strError;        
            }

            string mSql = GetAllSql(method);
            DataTable dt = null;
            DbUtilities.GetData(conn, mSql, "Unss", out dt, out strError);

            if (strError == null) //無錯誤
            {   //檢查是否有資料回傳
                if (dt != null)
                {
                    if (dt.Rows != null)
                    {
                        strError = "OK,";
                        foreach (DataRow row in dt.Rows)
                        {
                            string strTmp = row["user_email"].ToString();
                            strError = strError + strTmp + ",";
                        }
                        // Drops the trailing comma. With rows a@x and b@y the result is
                        // "OK,a@x,b@y", and with no rows "OK," becomes "OK".
                        strError = strError.Substring(0, strError.Length - 1);
                    }
                }
            }

            DbUtilities.CloseConnect(conn);			//關閉資料庫	
            return strError;
        }

        // 依輸入的行列值，取得退訂E-mail
        public string GetInfo(string method, string start, string end)
        {
            string strError = null;
            OdbcConnection conn = DbUtilities.OpenConnect(strCon, out strError);  //開啟資料庫

            if (strError != null)
            {   //有錯誤發生
                return strError;
            }

            // start and end pick a 1-based, inclusive range of rows, ordered by date.
            string mSql = GetInfoSql(method, start, end);

            DataTable dt = null;
            DbUtilities.GetData(conn, mSql, "Unss", out dt, out strError);

            if (strError == null) //無錯誤
            {   //檢查是否有資料回傳
                if (dt != null)
                {
                    if (dt.Rows != null)
                    {
                        strError = "OK,";
                        foreach (DataRow row in dt.Rows)
                        {
                            string strTmp = row["user_email"].ToString();
                            strError = strError + strTmp + ",";
                        }
                        strError = strError.Substring(0, strError.Length - 1);
                    }
                }
            }

            DbUtilities.CloseConnect(conn);			//關閉資料庫	
            return strError;
        }

        // 跳脫SQL字串中的單引號
        private static string EscapeSql(string value)
        {
            // Doubling each single quote keeps the value inside the SQL string literal, so O'Neil
            // becomes O''Neil; null becomes an empty string.
            return (value ?? "").Replace("'", "''");
        }

        // 設定SQL指令
        private string GetCountSql(string method)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.Append("SELECT COUNT(*) FROM SolviVelWeb1_Commerce.dbo.email_unsubscribe ");
            strSQL.Append("WHERE service_name='");
            strSQL.Append(EscapeSql(method));
            strSQL.Append("'");
            return strSQL.ToString();
        }

        private string GetAllSql(string method)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.Append("SELECT * FROM SolviVelWeb1_Commerce.dbo.email_unsubscribe ");
            strSQL.Append("WHERE service_name='");
            strSQL.Append(EscapeSql(method));
            strSQL.Append("'");
            return strSQL.ToString();
        }

        private string GetInfoSql(string method, string start, string end)
        {
            int iStart;
            int iEnd;
            // A bound that does not parse as an integer falls back to 2 for start and 4 for end.
            if (!int.TryParse(start, out iStart))
                iStart = 2;
            if (!int.TryParse(end, out iEnd))
                iEnd = 4;

            StringBuilder strSQL = new StringBuilder();
            strSQL.Append("SELECT * FROM ");
            // Rows are numbered from 1 in fldDateTime order, and the outer BETWEEN keeps both
            // bounds. Start "1" and end "10" return up to the first ten unsubscribes for the
            // service.
            strSQL.Append("(SELECT ROW_NUMBER() OVER (ORDER BY fldDateTime) AS ROW, service_name, user_email, fldDateTime ");       
            strSQL.Append("FROM SolviVelWeb1_Commerce.dbo.email_unsubscribe ");
            strSQL.Append("WHERE service_name='");
            strSQL.Append(EscapeSql(method));
            strSQL.Append("') AS TEST");
            strSQL.Append(" WHERE ROW BETWEEN " + iStart + " AND " + iEnd);
            return strSQL.ToString();
        }
    }
}
