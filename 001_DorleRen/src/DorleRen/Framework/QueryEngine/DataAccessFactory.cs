namespace DorleRen.Framework.QueryEngine
{
    /// <summary>
    /// Builds the engine of a database type on a connection string; the power areas' GetIDataAccess
    /// overloads reach every IDataAccess through here.
    /// </summary>
    public static class DataAccessFactory
    {
        /// <summary>
        /// Returns a new engine for dbInfo.DatabaseType over dbInfo.ConnectionString.
        /// </summary>
        /// <param name="dbInfo">database type and connection string</param>
        /// <returns>the engine, not yet connected</returns>
        public static IDataAccess Create(DatabaseInfo dbInfo)
        {
            switch (dbInfo.DatabaseType)
            {
                case DatabaseType.SQLServer: return new SqlClientAccess.SqlDatabase(dbInfo.ConnectionString);
                case DatabaseType.Oracle: return new OracleDataAccess.OracleDatabase(dbInfo.ConnectionString);
                case DatabaseType.MySql: return new MySqlDataAccess(dbInfo.ConnectionString);
                case DatabaseType.SQLite: return new SQLiteProvider.SQLiteDatabase(dbInfo.ConnectionString);
                case DatabaseType.PostgreSql: return new DataAccess.PostgreSql.PostgreSqlDatabase(dbInfo.ConnectionString);
                case DatabaseType.OleDb: return new OleDbAccess.OleDbMethod(dbInfo.ConnectionString);
                case DatabaseType.Odbc: return new OdbcDataAccess.OdbcDatabase(dbInfo.ConnectionString);
                case DatabaseType.FireBird: return new FireBirdDataAccess(dbInfo.ConnectionString);
                case DatabaseType.DaMeng: return new DaMengDataAccess(dbInfo.ConnectionString);
                default: throw new QEException("No engine for database type " + dbInfo.DatabaseType);
            }
        }
    }
}
