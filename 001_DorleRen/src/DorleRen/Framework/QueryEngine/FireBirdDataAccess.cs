#nullable disable
using System;
using AbstractDataAccess = DataAccess2.DataAccessBase;
using System.Base;
using System.Collections.Generic;
using System.Data;

namespace DorleRen.Framework.QueryEngine
{
    /// <summary>
    /// Provides methods to work with the database.
    /// </summary>
    internal sealed class FireBirdDataAccess : AbstractDataAccess
    {
        /// <summary>
        /// Space name
        /// </summary>
        private const string Namespace = "DorleRen.Framework.QueryEngine";

        /// <summary>
        /// Class name
        /// </summary>
        private const string ClassName = "FireBirdDataAccess";

        #region Private properties

        /// <summary>
        /// The connection string is kept only so ConnectionString can report it; the connection
        /// below is built from it once and never rebuilt.
        /// </summary>
        private string connString;
        /// <summary>
        /// One connection per instance, reused by every call, so an instance is not meant to be
        /// shared across concurrent callers.
        /// </summary>
        private FirebirdSql.Data.FirebirdClient.FbConnection conn;
        /// <summary>
        /// Null means no transaction is open; every operation checks this field to choose between
        /// the bare connection and the transaction.
        /// </summary>
        private FirebirdSql.Data.FirebirdClient.FbTransaction trans;

        #endregion

        #region Protected/Public Properties

        /// <summary>
        /// Gets the database type.
        /// </summary>
        public override DatabaseType DatabaseType => DatabaseType.FireBird;
        /// <summary>
        /// Gets the connection string.
        /// </summary>
        public override string ConnectionString => connString;

        #endregion

        #region Constructor

        /// <summary>
        /// This parameterized constructor initializes connection object and prepares transaction
        /// </summary>
        /// <param name="connectionString">connection string</param>
        public FireBirdDataAccess(string connectionString)
        {
            //add the connection string to the member variable
            connString = connectionString;

            //create the connection using the connection string
            conn = new FirebirdSql.Data.FirebirdClient.FbConnection(connectionString);

            //initialize transaction with null
            trans = null;
        }

        #endregion
                
        /// <summary>
        /// Create parameter object from parameter values
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <param name="type">Data type</param>
        /// <param name="size">Size</param>
        /// <param name="direction">Direction</param>
        /// <param name="val">Value</param>
        /// <returns>Parameter object</returns>
        protected override IDataParameter CreateParameter(string name, DbType type, int size, ParameterDirection direction, object val)
        {
            // Parameters are built against the transaction while one is open, otherwise against
            // the connection, matching how the command itself will be run.
            return trans == null ? CommonDataAccess.CreateParameter(conn, name, type, size, direction, val) : CommonDataAccess.CreateParameter(trans, name, type, size, direction, val);
        }

        #region Database transaction operations

        /// <summary>
        /// Used to begin the transaction
        /// </summary>
        public override void TransactionBegin()
        {
            // Usage is reported before the connection is touched, so the call is recorded even if
            // opening fails.
            ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "TransactionBegin");
            //open connection
            if (!conn.State.Equals(ConnectionState.Open))
                conn.Open();

            // A second TransactionBegin while a transaction is open keeps the existing one; there
            // is no nesting, so one commit or rollback ends it.
            if (trans == null)
                trans = conn.BeginTransaction();
        }

        /// <summary>
        /// Used to commit the transaction
        /// </summary>
        public override void TransactionCommit()
        {
            //commit transaction
            if (trans != null)
            {
                // The field is cleared even when Commit throws, so the next begin starts a new
                // transaction instead of reusing a finished one.
                try
                {
                    trans.Commit();
                }
                finally
                {
                    trans = null;
                }
            }

            //close connection
            if (!conn.State.Equals(ConnectionState.Closed))
                conn.Close();
        }

        /// <summary>
        /// Used to roll back the transaction
        /// </summary>
        public override void TransactionRollBack()
        {
            //rollback transaction
            if (trans != null)
            {
                // The field is cleared even when Rollback throws, so later calls fall back to the
                // bare connection.
                try
                {
                    trans.Rollback();
                }
                finally
                {
                    trans = null;
                }
            }

            //close connection
            if (!conn.State.Equals(ConnectionState.Closed))
                conn.Close();
        }

        #endregion

        #region SQL or SP operations

        /// <summary>
        /// Executes a Transact-SQL statement against the connection and returns the number of rows affected.
        /// </summary>
        /// <param name="cmdType">Command type</param>
        /// <param name="cmdText">Command or Stored procedure</param>
        /// <param name="cmdParameters">Input parameters</param>
        /// <returns>Number of rows affected</returns>
        protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Text and StoredProcedure are reported under different names; any other command type
            // is run without a usage report.
            if (cmdType == CommandType.Text)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SqlExecuteNonQuery");
            if (cmdType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SpExecuteNonQuery");
            // This value is the same for every operation in this class and differs between the
            // three database classes, so it must stay unique per class.
            ApplicationContext.HashObjectMap(12);

            // With no open transaction the command runs on the connection alone; opening and
            // closing it is then left to CommonDataAccess.
            return trans == null ? CommonDataAccess.ExecuteNonQuery(conn, cmdType, cmdText, cmdParameters) : CommonDataAccess.ExecuteNonQuery(trans, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// Sends the IDataReader property to the Connection and builds an IDataReader.
        /// </summary>
        /// <param name="cmdType">Command type</param>
        /// <param name="cmdText">Command or Stored procedure</param>
        /// <param name="cmdParameters">Input parameters</param>
        /// <returns>DbDataReader</returns>
        protected override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SqlExecuteReader");
            if (cmdType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SpExecuteReader");
            ApplicationContext.HashObjectMap(12);

            // The reader is returned still open, so the caller must dispose it before closing the
            // connection or ending the transaction.
            return trans == null ? CommonDataAccess.ExecuteReader(conn, cmdType, cmdText, cmdParameters) : CommonDataAccess.ExecuteReader(trans, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// Executes the query, and returns the first column of the first row in the result set returned by the query. 
        /// </summary>
        /// <param name="cmdType">Command type</param>
        /// <param name="cmdText">Command or Stored procedure</param>
        /// <param name="cmdParameters">Input parameters</param>
        /// <returns>Returns first column of the first row</returns>
        protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SqlExecuteScalar");
            if (cmdType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SpExecuteScalar");
            ApplicationContext.HashObjectMap(12);

            // A query with no rows follows the provider's ExecuteScalar rules for its return
            // value.
            return trans == null ? CommonDataAccess.ExecuteScalar(conn, cmdType, cmdText, cmdParameters) : CommonDataAccess.ExecuteScalar(trans, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// Executes the DataSet
        /// </summary>
        /// <param name="cmdType">Command type</param>
        /// <param name="cmdText">Command or Stored procedure</param>
        /// <param name="ds">The DataSet</param>      
        /// <param name="tableName">The table name</param>   
        /// <param name="cmdParameters">Input parameters</param>
        protected override void ExecuteDataset(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SqlExecuteDataset");
            if (cmdType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SpExecuteDataset");
            ApplicationContext.HashObjectMap(12);

            // Rows are filled into the given DataSet under tableName instead of being returned, so
            // the caller owns the DataSet.
            if (trans == null)
                CommonDataAccess.ExecuteDataset(conn, cmdType, cmdText, ds, tableName, cmdParameters);
            else
                CommonDataAccess.ExecuteDataset(trans, cmdType, cmdText, ds, tableName, cmdParameters);
        }

        /// <summary>
        /// Sends the IEnumerable property to the Connection and builds an IEnumerable.
        /// </summary>
        /// <typeparam name="T">T as class</typeparam>
        /// <param name="cmdType">Command type</param>
        /// <param name="cmdText">Command or Stored procedure</param>
        /// <param name="Params">Array of input parameters</param>
        /// <returns>Ienumerable</returns>
        protected override IEnumerable<T> Execute<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SqlExecute<T>");
            if (cmdType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SpExecute<T>");
            ApplicationContext.HashObjectMap(12);

            // The typed list is built inside the transaction when one is open, so it sees that
            // transaction's uncommitted changes.
            return trans == null ? CommonDataAccess.Execute<T>(conn, cmdType, cmdText, Params) : CommonDataAccess.Execute<T>(trans, cmdType, cmdText, Params);
        }

        /// <summary>
        /// Sends the IDataReader property to the Connection and builds an IDataReader.
        /// </summary>
        /// <param name="cmdType">Command type</param>
        /// <param name="cmdText">Command or Stored procedure</param> 
        /// <param name="Params">Array of input parameters</param>
        /// <returns>Number of rows affected</returns>
        protected override int Execute(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SqlExecute");
            if (cmdType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Namespace, ClassName, ApplicationContext.TypeId.String, "SpExecute");
            ApplicationContext.HashObjectMap(12);

            // Returns a row count like ExecuteNonQuery but is reported under its own usage name.
            return trans == null ? CommonDataAccess.Execute(conn, cmdType, cmdText, Params) : CommonDataAccess.Execute(trans, cmdType, cmdText, Params);
        }

        #endregion
    }
}
