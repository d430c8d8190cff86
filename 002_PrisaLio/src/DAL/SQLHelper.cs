/*
 * Runs SQL on SQL Server for the DAL classes. Every call opens its own SqlConnection from the
 * "ConnectionString" config entry and builds its command through CreateCommand. Connection and
 * command are disposed before returning. Query fills a DataSet, ExecuteSql and RunProcedure return
 * the affected row count, and ExecuteSqlWithGo runs a script batch by batch on one connection.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace PrisaLio.DAL
{
    /// <summary>
    /// SQL Server 访问，连接串 ConnectionStrings["ConnectionString"]
    /// </summary>
    public static class SQLHelper
    {
        private static string ConnectionString
        {
            // Read on each call. A missing "ConnectionString" entry makes the indexer return null,
            // and this line then throws NullReferenceException.
            get { return ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString; }
        }

        /// <summary>
        /// 查询，返回第一个结果集
        /// </summary>
        public static DataTable QueryDataTable(string sql)
        {
            return DataHandle.DataSetToDataTable(Query(sql));
        }

        /// <summary>
        /// 查询，每个结果集一个表
        /// </summary>
        public static DataSet Query(string sql)
        {
            return Query(sql, null);
        }

        public static DataSet Query(string sql, SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = CreateCommand(conn, sql, CommandType.Text, parameters))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                // Fill opens and closes the connection itself, so no Open is needed here.
                da.Fill(ds);
                // Clearing detaches the caller's SqlParameter objects. A parameter can belong to
                // only one collection, and adding it to another command would throw.
                cmd.Parameters.Clear();
                return ds;
            }
        }

        /// <summary>
        /// 执行，返回影响行数
        /// </summary>
        public static int ExecuteSql(string sql, SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = CreateCommand(conn, sql, CommandType.Text, parameters))
            {
                conn.Open();
                int rows = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return rows;
            }
        }

        /// <summary>
        /// 按 GO 行分段依次执行
        /// </summary>
        public static void ExecuteSqlWithGo(string sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // GO separates batches for client tools and is not T-SQL, so the script is split
                // on lines holding only GO, in any letter case. Multiline lets ^ and $ match at
                // each line. For example, "CREATE TABLE A(...)\nGO\nCREATE PROCEDURE P AS ..."
                // runs as two commands. A failing batch throws and stops the rest, while earlier
                // batches stay applied.
                foreach (string part in Regex.Split(sql, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    // Pieces that are blank, such as the text before a leading GO or after a
                    // trailing one, are skipped.
                    if (part.Trim() == "")
                    {
                        continue;
                    }
                    using (SqlCommand cmd = CreateCommand(conn, part, CommandType.Text, null))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 执行存储过程，返回影响行数
        /// </summary>
        public static int RunProcedure(string storedProcName, SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = CreateCommand(conn, storedProcName, CommandType.StoredProcedure, parameters))
            {
                conn.Open();
                int rows = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return rows;
            }
        }

        private static SqlCommand CreateCommand(SqlConnection conn, string sql, CommandType type, SqlParameter[] parameters)
        {
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.CommandType = type;
            if (parameters != null)
            {
                foreach (SqlParameter p in parameters)
                {
                    if (p.Value == null)
                    {
                        // SqlClient does not send a parameter whose Value is null, so the command
                        // would fail on a missing parameter. DBNull sends SQL NULL instead. This
                        // changes the caller's parameter object in place.
                        p.Value = DBNull.Value;
                    }
                    cmd.Parameters.Add(p);
                }
            }
            return cmd;
        }
    }
}
