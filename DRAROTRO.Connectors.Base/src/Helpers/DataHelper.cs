using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DRAROTRO.Connectors.Base.Helpers
{
    /// <summary>
    /// Plain SQL helpers: each call opens its own connection and closes it before returning.
    /// </summary>
    public static class DataHelper
    {
        public static DataSet GetSqlDataSet(string connectionString, string sql)
        {
            var ds = new DataSet();
            using (var cn = new SqlConnection(connectionString))
            using (var da = new SqlDataAdapter(sql, cn))
            {
                da.Fill(ds);
            }
            return ds;
        }

        public static DataTable GetSqlData(string connectionString, string sql)
        {
            return GetSqlDataSet(connectionString, sql).Tables[0];
        }

        public static bool ExecuteNonQuery(string connectionString, string sql)
        {
            using (var cn = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand(sql, cn))
            {
                cn.Open();
                cmd.ExecuteNonQuery();
            }
            return true;
        }

        /// <summary>
        /// Maps each row to a new T as DataConvert.ConvertDataRowToEntity does.
        /// </summary>
        public static List<T> ConvertToList<T>(DataTable table) where T : class, new()
        {
            return table.Rows.Cast<DataRow>().Select(DataConvert.ConvertDataRowToEntity<T>).ToList();
        }
    }
}
