/*
 * Extension helpers over SqlClient: typed column reads that fall back to defaults, shortcuts that
 * run a query or statement in an optional transaction with no timeout, a single-integer lookup
 * built on those, string-literal quoting, and a database restore that puts them together.
 */
using System.Data.SqlClient;
using System;

namespace Syteto.SQLTester.Utility
{
    internal static class SqlConnectionExtension
    {
        /// <summary>
        /// Only int or long columns give a value; DBNull is not null, so it reaches the final
        /// return and gives 0, as do short or decimal columns.
        /// </summary>
        public static int RS_GetInt(this SqlDataReader rs, string key)
        {
            object objValue = rs[key];
            if (objValue == null)
                return 0;
            if (objValue is int)
                return (int)objValue;
            if (objValue is long)
                return (int)(long)objValue;
            return 0;
        }

        /// <summary>
        /// DBNull and non-date types give null.
        /// </summary>
        public static DateTime? RS_GetDateTime(this SqlDataReader rs, string key)
        {
            object objValue = rs[key];
            if (objValue == null)
                return null;
            if (objValue is DateTime)
                return (DateTime)objValue;
            return null;
        }

        /// <summary>
        /// DBNull gives its ToString result, the empty string, not null.
        /// </summary>
        public static string RS_GetString(this SqlDataReader rs, string key)
        {
            object objValue = rs[key];
            if (objValue == null)
                return null;
            if (objValue is string)
                return (string)objValue;
            return objValue.ToString();
        }


        public static SqlDataReader OpenQuery(this SqlConnection conn, string sql)
        {
            return OpenQuery(conn, null, sql);
        }

        /// <summary>
        /// CommandTimeout 0 means wait without limit. The caller owns the returned reader and must
        /// dispose it.
        /// </summary>
        public static SqlDataReader OpenQuery(this SqlConnection conn, SqlTransaction txn, string sql)
        {
            SqlCommand cmd = txn != null ? new SqlCommand(sql, conn, txn)
                                            : new SqlCommand(sql, conn);
            cmd.CommandTimeout = 0;
            return cmd.ExecuteReader();
        }

        public static void ExecuteUpdate(this SqlConnection conn, string sql)
        {
            ExecuteUpdate(conn, null, sql);
        }

        public static void ExecuteUpdate(this SqlConnection conn, SqlTransaction txn, string sql)
        {
            SqlCommand cmd = txn != null ? new SqlCommand(sql, conn, txn)
                                            : new SqlCommand(sql, conn);
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();
        }

        public static int GetSingleValueInt(this SqlConnection conn, string sql, string column)
        {
            return GetSingleValueInt(conn, null, sql, column);
        }

        /// <summary>
        /// Reads only the first row; no rows, DBNull or a non-integer column all give 0.
        /// </summary>
        public static int GetSingleValueInt(this SqlConnection conn, SqlTransaction txn, string sql, string column)
        {
            int val = 0;
            using (SqlDataReader rs = conn.OpenQuery(txn, sql))
            {
                if (rs != null)
                {
                    if (rs.Read())
                        val = rs.RS_GetInt(column);

                    rs.Close();
                }
            }

            return val;
        }

        /// <summary>
        /// Builds an SQL string literal by doubling single quotes, e.g. it's becomes 'it''s'; null
        /// becomes the unquoted keyword null.
        /// </summary>
        public static string TextToDb(string str)
        {
            if (str == null)
                return "null";
            str = str.Replace("'", "''");
            return string.Format("'{0}'", str);
        }

        /// <summary>
        /// Doubling ] keeps the name valid inside brackets. SINGLE_USER WITH ROLLBACK IMMEDIATE
        /// drops other sessions so REPLACE can overwrite the database; it is then reopened to all
        /// users and the connection switches to it. Failures are rewrapped with the name and path,
        /// with the original as inner exception.
        /// </summary>
        public static void RestoreBackup(this SqlConnection conn, string databasename, string backupfilepath)
        {
            try
            {
                string quotedName = databasename == null ? null : databasename.Replace("]", "]]");
                string sql = string.Format("USE [master]  " +
                    "ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE  " +
                    "RESTORE DATABASE [{0}] FROM DISK = {1} WITH REPLACE " +
                    "ALTER DATABASE [{0}] SET MULTI_USER  " +
                    "USE [{0}]",
                    quotedName, TextToDb(backupfilepath));

                conn.ExecuteUpdate(sql);
            }
            catch (Exception ex)
            {
                throw new Exception(
                    string.Format("Failed to Restore Database {0}!\nBackup File Path: {1}\nError: {2}",
                    databasename, backupfilepath, ex.Message), ex);
            }
        }
    }
}
