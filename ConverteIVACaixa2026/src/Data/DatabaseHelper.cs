/*
 * Runs SQL Server work on short-lived connections, opening and closing one connection per call
 * from a caller-supplied connection string. The admin connection test is the exception: it takes
 * its string from AppSession.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ConverteIVACaixa2026.Models;

namespace ConverteIVACaixa2026.Data
{
    public static class DatabaseHelper
    {
        /// <summary>
        /// Returns true only when the connection opens. On failure it catches any exception,
        /// returns false and puts the exception message in error. On success error is left empty.
        /// </summary>
        public static bool TestAdminConnection(out string error)
        {
            error = string.Empty;
            try
            {
                using (var cn = new SqlConnection(AppSession.GetAdminConnectionString()))
                {
                    cn.Open();
                    return true;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns every row of the result in a new DataTable. A null parameter array adds no
        /// parameters, and exceptions reach the caller.
        /// </summary>
        public static DataTable ExecuteQuery(string cs, string sql, params SqlParameter[] p)
        {
            var t = new DataTable();
            using (var cn = new System.Data.SqlClient.SqlConnection(cs))
            {
                cn.Open();
                using (var cmd = new System.Data.SqlClient.SqlCommand(sql, cn))
                {
                    if (p != null) cmd.Parameters.AddRange(p);
                    new System.Data.SqlClient.SqlDataAdapter(cmd).Fill(t);
                }
            }
            return t;
        }

        /// <summary>
        /// Discards the affected-row count, so callers cannot tell whether anything changed.
        /// </summary>
        public static void ExecuteNonQuery(string cs, string sql, params SqlParameter[] p)
        {
            using (var cn = new System.Data.SqlClient.SqlConnection(cs))
            {
                cn.Open();
                using (var cmd = new System.Data.SqlClient.SqlCommand(sql, cn))
                {
                    if (p != null) cmd.Parameters.AddRange(p);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
