/*
 * Holds the settings for one database connection: an identifier, an enabled flag, a weight, a
 * database type and a connection string. Every property reads and writes its backing field
 * directly with no checks, so nulls, negative weights and empty strings are stored exactly as
 * given.
 */
using DatabaseConfiguration;

namespace DatabaseConfiguration
{
    internal sealed class DatabaseConnection
    {

        #region Private Variables

        private string id;

        private bool enable;
        private int weight;
        private DorleRen.Framework.QueryEngine.DatabaseType databaseType;

        private string connectionString;
        #endregion

        #region Public Properties

        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public bool Enable
        {
            get
            {
                return this.enable;
            }
            set
            {
                this.enable = value;
            }
        }

        public int Weight
        {
            get
            {
                return this.weight;
            }
            set
            {
                this.weight = value;
            }
        }

        public DorleRen.Framework.QueryEngine.DatabaseType DatabaseType
        {
            get
            {
                return this.databaseType;
            }
            set
            {
                this.databaseType = value;
            }
        }

        public string ConnectionString
        {
            get
            {
                return this.connectionString;
            }
            set
            {
                this.connectionString = value;
            }
        }



        #endregion

        #region Constructor

        /// <summary>
        /// Sets nothing, so every field keeps its default: a null id and connection string, Enable
        /// false, Weight 0, and the enum's zero value for DatabaseType.
        /// </summary>
        public DatabaseConnection()
        {
        }



        #endregion

    }
}
