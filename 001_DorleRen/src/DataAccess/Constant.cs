namespace DataAccess
{
    /// <summary>
    /// The connection type names DataHelper picks its data adapter by, and the messages it wraps
    /// each provider's exception in.
    /// </summary>
    internal static class Constant
    {
        /// <summary>
        /// Each entry is a namespace-qualified type name, so it matches only while the provider
        /// keeps that namespace and class name.
        /// </summary>
        public const string sql_server = "System.Data.SqlClient.SqlConnection";
        public const string ole_db = "System.Data.OleDb.OleDbConnection";
        public const string oracle_client = "System.Data.OracleClient.OracleConnection";
        public const string odbc_client = "System.Data.Odbc.OdbcConnection";
        public const string mysql_client = "MySqlConnector.MySqlConnection";
        public const string lite_client = "System.Data.SQLite.SQLiteConnection";
        public const string npgsql_client = "Npgsql.NpgsqlConnection";

        /// <summary>
        /// These texts name only the provider. Any detail has to come from the exception they wrap.
        /// </summary>
        public const string sql_exception = "SQL Server error";
        public const string oracle_exception = "Oracle error";
        public const string mysql_exception = "MySql error";
        public const string lite_exception = "SQLite error";
        public const string npgsql_exception = "PostgreSql error";
        public const string oledb_exception = "OleDb error";
        public const string odbc_exception = "Odbc error";
    }
}
