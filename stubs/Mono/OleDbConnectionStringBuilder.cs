// Stands in for System.Data.OleDb.OleDbConnectionStringBuilder, which Mono does not implement (it only parses the string here).
namespace System.Data.OleDb
{
    public sealed class OleDbConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
    {
        public OleDbConnectionStringBuilder(string connectionString) { ConnectionString = connectionString; }
    }
}
