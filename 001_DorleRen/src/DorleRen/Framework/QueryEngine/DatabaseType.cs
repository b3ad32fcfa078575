/*
 * Pairs a connection string with one of the nine database kinds that IDataAccess reports and
 * accepts.
 */
using System;

namespace DorleRen.Framework.QueryEngine
{
    public struct DatabaseInfo
    {
        public String ConnectionString;
        public DatabaseType DatabaseType;
    }
    public enum DatabaseType
    {
        SQLServer,
        Oracle,
        MySql,
        SQLite,
        PostgreSql,
        OleDb,
        Odbc,
        FireBird,
        DaMeng
    }
}
