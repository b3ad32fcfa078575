/*
 * Runs database commands over ODBC through one connection and at most one open transaction. Each
 * command or parameter call goes to one of two helper paths, depending on whether that transaction
 * exists. TransactionBegin opens the connection and starts the transaction, and TransactionCommit
 * or TransactionRollBack ends it and closes the connection, so calls made between them form one
 * unit of work. Each command method first makes the same ApplicationContext calls, with a resource
 * string picked by method and command type. It then hands the command to a DataHelper method that
 * takes either the connection or the transaction. The async methods wrap that same synchronous
 * sequence in Task.Run.
 */
using DataAccess;
using DataAccess2;
using DorleRen.Framework.QueryEngine;
using Resources;
using System;
using System.Base;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Threading.Tasks;

namespace OdbcDataAccess
{
    /// <summary>
    /// Internal and sealed, so only this assembly creates it; the route taken by every call below
    /// is decided by the three fields that follow.
    /// </summary>
    internal sealed class OdbcDatabase : DataAccessBase
    {
        #region public properties
        /// <summary>
        /// Fixed for every instance, so base-class code can tell this implementation apart without
        /// inspecting the connection.
        /// </summary>
        public override DatabaseType DatabaseType => DatabaseType.Odbc;
        /// <summary>
        /// Returns the string exactly as given to the constructor, not a value read back from the
        /// connection object.
        /// </summary>
        public override string ConnectionString => m_connectionString;
        #endregion

        #region public methods
        /// <summary>
        /// Kept only to answer ConnectionString; the connection below is built from it once and
        /// never rebuilt.
        /// </summary>
        private string m_connectionString;
        /// <summary>
        /// The one connection shared by all calls for the life of this object. Begin opens it and
        /// commit or rollback closes it, so the same object can be opened and closed many times.
        /// </summary>
        private System.Data.Odbc.OdbcConnection m_connection;
        /// <summary>
        /// Null means no transaction is active and commands run on the connection; non-null binds
        /// every command and parameter to this transaction. Only TransactionBegin sets it, and only
        /// commit or rollback clear it.
        /// </summary>
        private OdbcTransaction m_transaction;

        /// <summary>
        /// Keeps the connection string and builds from it the one connection every call uses.
        /// </summary>
        public OdbcDatabase(string connectionString)
        {
            m_connectionString = connectionString;
            // Constructing an OdbcConnection does not open it, so the connection starts closed
            // until something such as TransactionBegin opens it.
            m_connection = new System.Data.Odbc.OdbcConnection(connectionString);
        }
        /// <summary>
        /// Create a parameter on the running transaction, or on the connection when no transaction exists
        /// </summary>
        protected override IDataParameter CreateParameter(String paramName, DbType paramType, Int32 paramSize, ParameterDirection paramDirection, Object paramValue)
        {
            // The choice is made from the field at creation time. A parameter built before
            // TransactionBegin goes through the connection helper, even if the command it joins
            // later runs inside the transaction.
            return m_transaction == null
                ? DataHelper.BuildConnectionParameter(m_connection, paramName, paramType, paramSize, paramDirection, paramValue)
                : DataHelper.BuildTransactionParameter(m_transaction, paramName, paramType, paramSize, paramDirection, paramValue);
        }

        /// <summary>
        /// Open a database transaction
        /// </summary>
        public override void TransactionBegin()
        {
            // The first two resource arguments are the same in every method of this class; only
            // the last one changes per method and command type.
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14752));
            // Open is called only when the state is not Open, so calling Begin on an already open
            // connection does not hit the exception a second Open would raise.
            if (m_connection.State != ConnectionState.Open)
                m_connection.Open();

            // A second Begin while a transaction is active keeps the existing one instead of
            // starting another. Begins therefore don't nest: one commit or rollback ends them all.
            if (m_transaction == null)
                m_transaction = m_connection.BeginTransaction();
        }

        /// <summary>
        /// Commit a transaction and end operation
        /// </summary>
        public override void TransactionCommit()
        {
            // With no active transaction nothing is committed, but the connection is still closed
            // below.
            if (m_transaction != null)
            {
                // The field is cleared even when Commit throws, so later commands don't go
                // through the failed transaction.
                try
                {
                    m_transaction.Commit();
                }
                finally
                {
                    m_transaction = null;
                }
            }

            // Reached only if Commit did not throw, so a failed commit leaves the connection open
            // with the field already cleared. Any state other than Closed leads to Close, whether
            // or not a transaction existed.
            if (!m_connection.State.Equals(ConnectionState.Closed))
                m_connection.Close();
        }

        /// <summary>
        /// RollBack the transaction
        /// </summary>
        public override void TransactionRollBack()
        {
            // As with commit, when no transaction is active this block is skipped and only the
            // close below runs.
            if (m_transaction != null)
            {
                // If Rollback throws, the field is still cleared, but the connection is not closed.
                try
                {
                    m_transaction.Rollback();
                }
                finally
                {
                    //Reinitialize Flag
                    m_transaction = null;
                }
            }

            // After a successful commit the connection is already Closed, so a rollback that
            // follows finds no transaction and skips Close as well.
            if (!m_connection.State.Equals(ConnectionState.Closed))
                m_connection.Close();
        }
        #endregion

        #region ICommand

        /// <summary>
        /// Execute Non Query to database. If a transaction already exists it is used, otherwise the connection is used.
        /// </summary>
        protected override Int32 ExecuteNonQuery(CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            // Text and StoredProcedure each pick their own resource string.
            // CommandType.TableDirect matches neither, so it skips both calls but still runs the
            // rest of the method.
            if (cmdType == CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14788));

            if (cmdType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14828));

            // Made with the same argument before every command in this class, on both the
            // connection route and the transaction route.
            ApplicationContext.HashObjectMap(4);
            // On the transaction route the change stays uncommitted until TransactionCommit, and a
            // later rollback undoes it; the count is whatever the helper reports.
            if (m_transaction == null)
                return DataHelper.ExecuteNonQueryWithParams(m_connection, cmdType, cmdText, cmdParameters);
            else
                return DataHelper.ExecuteTransactionNonQueryWithParams(m_transaction, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// Execute Non Query to database asynchronously. If a transaction already exists it is used, otherwise the connection is used.
        /// </summary>
        protected override async Task<Int32> ExecuteNonQueryAsync(CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            // The lambda reads m_transaction when the thread-pool task runs, not when this method
            // is called. The ApplicationContext calls with their async-specific resource strings
            // also happen on that thread.
            return await Task.Run(() =>
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20066));

                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20116));

                ApplicationContext.HashObjectMap(4);
                // Same routing as ExecuteNonQuery; the helper's count becomes the result of the
                // awaited task.
                if (m_transaction == null)
                    return DataHelper.ExecuteNonQueryWithParams(m_connection, cmdType, cmdText, cmdParameters);
                else
                    return DataHelper.ExecuteTransactionNonQueryWithParams(m_transaction, cmdType, cmdText, cmdParameters);
            });
        }

        /// <summary>
        /// Execute a data reader on the database. If a transaction already exists it is used, otherwise the connection is used.
        /// </summary>
        protected override IDataReader ExecuteReader(CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            // The resource strings differ from the non-query ones, so each method and command type
            // pair passes its own last argument.
            if (cmdType == CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14866));

            if (cmdType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14902));

            ApplicationContext.HashObjectMap(4);
            // The reader comes back to the caller still tied to the connection. Commit and
            // rollback close that connection, so the reader must be consumed before the
            // transaction ends.
            if (m_transaction == null)
                return DataHelper.ExecuteReaderWithParams(m_connection, cmdType, cmdText, cmdParameters);
            else
                return DataHelper.ExecuteTransactionReaderWithParams(m_transaction, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// Execute a data reader on the database asynchronously. If a transaction already exists it is used, otherwise the connection is used.
        /// </summary>
        protected override async Task<IDataReader> ExecuteReaderAsync(CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            // Only the helper call moves to the thread pool; the returned reader is used on
            // whichever thread resumes after the await.
            return await Task.Run(() =>
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20164));

                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20210));

                ApplicationContext.HashObjectMap(4);
                if (m_transaction == null)
                    return DataHelper.ExecuteReaderWithParams(m_connection, cmdType, cmdText, cmdParameters);
                else
                    return DataHelper.ExecuteTransactionReaderWithParams(m_transaction, cmdType, cmdText, cmdParameters);
            });
        }

        /// <summary>
        /// Execute Scalar to database. If a transaction already exists it is used, otherwise the connection is used.
        /// </summary>
        protected override Object ExecuteScalar(CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14936));

            if (cmdType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14972));

            ApplicationContext.HashObjectMap(4);
            // The single value comes back as Object, and converting it to a concrete type is left
            // to the caller.
            if (m_transaction == null)
                return DataHelper.ExecuteScalarWithParams(m_connection, cmdType, cmdText, cmdParameters);
            else
                return DataHelper.ExecuteTransactionScalarWithParams(m_transaction, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// Execute Scalar to database asynchronously. If a transaction already exists it is used, otherwise the connection is used.
        /// </summary>
        protected override async Task<Object> ExecuteScalarAsync(CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            // Mirrors ExecuteScalar, with the route chosen from the field when the task starts
            // rather than when the method is called.
            return await Task.Run(() =>
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20254));

                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20300));

                ApplicationContext.HashObjectMap(4);
                if (m_transaction == null)
                    return DataHelper.ExecuteScalarWithParams(m_connection, cmdType, cmdText, cmdParameters);
                else
                    return DataHelper.ExecuteTransactionScalarWithParams(m_transaction, cmdType, cmdText, cmdParameters);
            });
        }

        /// <summary>
        /// Fill a dataset table from the database. If a transaction already exists it is used, otherwise the connection is used.
        /// </summary>
        protected override void ExecuteDataset(CommandType cmdType, String cmdText, DataSet ds, String tableName, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15006));

            if (cmdType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15044));

            ApplicationContext.HashObjectMap(4);
            // Both routes fill the table named tableName inside the caller's DataSet instead of
            // returning data.
            if (m_transaction == null)
            {
                DataHelper.FillDataSetFull(m_connection, cmdType, cmdText, ds, tableName, cmdParameters);
                // Without this return the transaction helper would also run and fill the same
                // table a second time.
                return;
            }

            DataHelper.FillTransactionDataSetFull(m_transaction, cmdType, cmdText, ds, tableName, cmdParameters);
        }

        /// <summary>
        /// Fill a dataset table from the database asynchronously. If a transaction already exists it is used, otherwise the connection is used.
        /// </summary>
        protected override async Task ExecuteDatasetAsync(CommandType cmdType, String cmdText, DataSet ds, String tableName, params IDataParameter[] cmdParameters)
        {
            // Returns a plain Task with no result. The DataSet is filled on the thread-pool
            // thread, so the caller should read its rows only after awaiting.
            await Task.Run(() =>
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20344));

                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20392));

                ApplicationContext.HashObjectMap(4);
                if (m_transaction == null)
                {
                    DataHelper.FillDataSetFull(m_connection, cmdType, cmdText, ds, tableName, cmdParameters);
                    // Returns from the lambda, not from the method, ending the task after the
                    // connection-route fill.
                    return;
                }

                DataHelper.FillTransactionDataSetFull(m_transaction, cmdType, cmdText, ds, tableName, cmdParameters);
            });
        }

        /// <summary>
        /// Execute a query on the database and return the rows as a list of objects.
        /// </summary>
        protected override IEnumerable<T> Execute<T>(CommandType cmdType, String cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15080));
            }

            if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15110));
            }

            ApplicationContext.HashObjectMap(4);
            // Same null test as the other methods, so a typed query inside a transaction sees that
            // transaction's uncommitted changes.
            if (m_transaction == null)
            {
                // The rows come back as IEnumerable<T> built by the helper; how columns map onto T
                // is decided inside DataHelper.
                return DataHelper.QueryListWithParams<T>(m_connection, cmdType, cmdText, Params);
            }

            return DataHelper.QueryTransactionListWithParams<T>(m_transaction, cmdType, cmdText, Params);
        }

        /// <summary>
        /// Execute a query on the database asynchronously and return the rows as a list of objects.
        /// </summary>
        protected override async Task<IEnumerable<T>> ExecuteAsync<T>(CommandType cmdType, String cmdText, params IDataParameter[] Params)
        {
            // Mirrors Execute<T> with separate resource strings, and returns the helper's sequence
            // as the task result.
            return await Task.Run(() =>
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20438));

                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20478));

                ApplicationContext.HashObjectMap(4);
                if (m_transaction == null)
                    return DataHelper.QueryListWithParams<T>(m_connection, cmdType, cmdText, Params);

                return DataHelper.QueryTransactionListWithParams<T>(m_transaction, cmdType, cmdText, Params);
            });
        }

        /// <summary>
        /// Integer-returning Execute, shaped like ExecuteNonQuery but sending the work to
        /// DataHelper's ExecuteCommandNonQuery helpers instead, with its own pair of resource
        /// strings.
        /// </summary>
        protected override Int32 Execute(CommandType cmdType, String cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15138));

            if (cmdType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15162));

            ApplicationContext.HashObjectMap(4);
            // Without a transaction the connection route runs, and its effect is not undone by a
            // later TransactionRollBack.
            if (m_transaction == null)
                return DataHelper.ExecuteCommandNonQueryWithParams(m_connection, cmdType, cmdText, Params);

            return DataHelper.ExecuteTransactionCommandNonQueryWithParams(m_transaction, cmdType, cmdText, Params);
        }

        /// <summary>
        /// Async form of the integer Execute; like the other async methods, it picks the route from
        /// m_transaction when the task runs.
        /// </summary>
        protected override async Task<Int32> ExecuteAsync(CommandType cmdType, String cmdText, params IDataParameter[] Params)
        {
            return await Task.Run(() =>
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20516));

                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15184), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20550));

                ApplicationContext.HashObjectMap(4);
                // The count returned by either helper becomes the result of the awaited task
                // unchanged.
                if (m_transaction == null)
                    return DataHelper.ExecuteCommandNonQueryWithParams(m_connection, cmdType, cmdText, Params);

                return DataHelper.ExecuteTransactionCommandNonQueryWithParams(m_transaction, cmdType, cmdText, Params);
            });
        }
        #endregion
    }
}
