/*
 * Holds one database's settings as read from a cluster's XML config: id, enabled flag, selection
 * weight, database type and connection string.
 */
using DorleRen.Framework.QueryEngine;

namespace Databases
{
    internal sealed class DatabaseEntry
    {
        public string Id
        {
            get; set;
        }

        public bool Enable
        {
            get; set;
        }

        public int Weight
        {
            get; set;
        }

        public DatabaseType DatabaseType
        {
            get; set;
        }

        public string ConnectionString
        {
            get; set;
        }
    }
}
