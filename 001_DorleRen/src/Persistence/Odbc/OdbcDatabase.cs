/*
 * Implements DatabaseBase over ODBC: each query method logs a message picked by command type, runs
 * the shared usage check, then passes the command to a DataAccess.DbHelper routine. Each routine
 * comes in two forms, and the transaction field picks one: while it is null the connection is
 * used, otherwise the transaction. TransactionBegin opens the connection and starts a transaction,
 * and TransactionCommit or TransactionRollBack ends it, clears the field and closes the
 * connection. Static fields hold a call counter, a call limit and an expiry moment that all
 * instances share, and CheckUsage checks them before any database work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;

namespace Persistence.Odbc
{
    sealed class OdbcDatabase : DatabaseBase
    {
        /// <summary>
        /// Returned as-is by the ConnectionString property.
        /// </summary>
        private string connectionString;

        /// <summary>
        /// Target of every non-transaction call; opened by TransactionBegin and closed when a
        /// transaction ends.
        /// </summary>
        private OdbcConnection connection;

        /// <summary>
        /// Non-null only between TransactionBegin and the next commit or rollback; each Execute
        /// method and CreateParameter checks it to choose between the connection and transaction
        /// helpers.
        /// </summary>
        private OdbcTransaction transaction;

        /// <summary>
        /// Static, so calls made through any instance raise the same counter; it is only ever
        /// incremented, never reset after the static constructor.
        /// </summary>
        private static int callCount;

        /// <summary>
        /// Upper bound for callCount in CheckUsage; internal, so other code in the assembly can
        /// change it at run time.
        /// </summary>
        internal static int attemptLimit;

        /// <summary>
        /// Moment after which CheckUsage rejects every call.
        /// </summary>
        internal static DateTime expiryDate;

        public override DorleRen.Framework.QueryEngine.DatabaseType DatabaseType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return DorleRen.Framework.QueryEngine.DatabaseType.Odbc; }
        }

        public override string ConnectionString
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return connectionString; }
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataParameter CreateParameter(string name, DbType dbType, int size, ParameterDirection direction, object value)
        {
            // The choice is made when the parameter is built, so a parameter created before
            // TransactionBegin comes from the connection builder even if the command later runs in
            // the transaction.
            if(transaction == null) 
                return (IDataParameter) CreateOdbcParameter(connection, name, dbType, size, direction, value);
            return DataAccess.DbHelper.BuildTransactionParameter(transaction, name, dbType, size, direction, value);
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionBegin()
        {
            Logger.Log((string)ResolveString(13466), (string)ResolveString(13542), Logger.LogSource.Method, StringResources.Resources.GetString(13574));
            // Any state other than Open leads to an Open call, so an already open connection is
            // reused rather than reopened.
            if(!connection.State.Equals(ConnectionState.Open)) 
            {
                connection.Open();
            }
            // A second TransactionBegin while one is open keeps the existing transaction instead
            // of starting another.
            if(transaction == null) 
                transaction = connection.BeginTransaction();
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionCommit()
        {
            if(transaction != null) 
            {
                try
                {
                    transaction.Commit();
                }
                finally
                {
                    // Cleared in finally so that a failed Commit still drops the transaction; the
                    // exception then propagates and the Close below is skipped.
                    transaction = null;
                }
            }
            // Runs when Commit succeeded or no transaction was open, so calling this with no
            // transaction simply closes the connection.
            if(!connection.State.Equals(ConnectionState.Closed)) 
                connection.Close();
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionRollBack()
        {
            if(transaction != null)
            {
                try
                {
                    transaction.Rollback();
                }
                finally
                {
                    // Same clearing rule as in TransactionCommit: a failing Rollback still leaves
                    // the field null, and the connection stays open.
                    transaction = null;
                }
            }
            if(!connection.State.Equals(ConnectionState.Closed)) 
                connection.Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int ExecuteNonQuery(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            // Only Text and StoredProcedure get a log entry; CommandType.TableDirect goes straight
            // to the usage check.
            if(commandType == CommandType.Text) 
            {
                LogEvent(ResolveString(13466), StringResources.Resources.GetString(13542), Logger.LogSource.Method, ResolveString(13610));
            }
            if(commandType == CommandType.StoredProcedure) 
                Logger.Log(StringResources.Resources.GetString(13466), (string)ResolveString(13542), Logger.LogSource.Method, StringResources.Resources.GetString(13650));
            // Placed after logging and before dispatch, so a call rejected by the limit or expiry
            // is still logged but never reaches the database.
            CheckUsage();
            if(transaction == null) 
                return DataAccess.DbHelper.ExecuteNonQueryWithParams(connection, commandType, commandText, cmdParameters);
            else return DataAccess.DbHelper.ExecuteNonQueryInTransactionWithParams(transaction, commandType, commandText, cmdParameters);
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataReader ExecuteReader(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            if(commandType == CommandType.Text) 
                Logger.Log((string)ResolveString(13466), (string)ResolveString(13542), Logger.LogSource.Method, (string)ResolveString(13688));
            if(commandType == CommandType.StoredProcedure) 
                Logger.Log(StringResources.Resources.GetString(13466), StringResources.Resources.GetString(13542), Logger.LogSource.Method, (string)ResolveString(13724));
            // PauseBeforeRetry only calls CheckUsage, so readers count against the same limit as
            // the other methods.
            PauseBeforeRetry();
            if(transaction == null) 
                return DataAccess.DbHelper.ExecuteReaderWithParams(connection, commandType, commandText, cmdParameters);
            else return DataAccess.DbHelper.ExecuteReaderInTransactionWithParams(transaction, commandType, commandText, cmdParameters);
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override object ExecuteScalar(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            if(commandType == CommandType.Text) 
                Logger.Log((string)ResolveString(13466), (string)ResolveString(13542), Logger.LogSource.Method, (string)ResolveString(13758));
            if(commandType == CommandType.StoredProcedure) 
                Logger.Log(StringResources.Resources.GetString(13466), StringResources.Resources.GetString(13542), Logger.LogSource.Method, StringResources.Resources.GetString(13794));
            CheckUsage();
            if(transaction == null) 
                return DataAccess.DbHelper.ExecuteScalarWithParams(connection, commandType, commandText, cmdParameters);
            else return DataAccess.DbHelper.ExecuteScalarInTransactionWithParams(transaction, commandType, commandText, cmdParameters);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void FillDataSet(CommandType commandType, string commandText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
        {
            if(commandType == CommandType.Text) 
                Logger.Log(StringResources.Resources.GetString(13466), (string)ResolveString(13542), Logger.LogSource.Method, StringResources.Resources.GetString(13828));
            if(commandType == CommandType.StoredProcedure) 
                LogEvent(StringResources.Resources.GetString(13466), StringResources.Resources.GetString(13542), Logger.LogSource.Method, StringResources.Resources.GetString(13866));
            CheckUsage();
            if(transaction == null) 
                DataAccess.DbHelper.FillDataSetCore(connection, commandType, commandText, dataSet, tableName, cmdParameters);
            else DataAccess.DbHelper.FillDataSetInTransactionCore(transaction, commandType, commandText, dataSet, tableName, cmdParameters);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IEnumerable<T> ExecuteEnumerable<T>(CommandType commandType, string commandText, params IDataParameter[] Params)
        {
            if(commandType == CommandType.Text) 
                Logger.Log(StringResources.Resources.GetString(13466), StringResources.Resources.GetString(13542), Logger.LogSource.Method, StringResources.Resources.GetString(13902));
            if(commandType == CommandType.StoredProcedure) 
                Logger.Log(StringResources.Resources.GetString(13466), StringResources.Resources.GetString(13542), Logger.LogSource.Method, StringResources.Resources.GetString(13932));
            CheckUsage();
            if(transaction == null) 
                return DataAccess.DbHelper.QueryListWithParams<T>(connection, commandType, commandText, Params);
            else return DataAccess.DbHelper.QueryListInTransactionWithParams<T>(transaction, commandType, commandText, Params);
        }

		/// <summary>
		/// Overload returning an int: the connection path calls ExecuteNonQueryAndCloseWithParams
		/// and the transaction path ExecuteNonQueryTransactionalWithParams, and the helper's result
		/// is returned unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int ExecuteEnumerable(CommandType commandType, string commandText, params IDataParameter[] Params)
        {
            if(commandType == CommandType.Text) 
            {
                Logger.Log(StringResources.Resources.GetString(13466), StringResources.Resources.GetString(13542), Logger.LogSource.Method, (string)ResolveString(13960));
            }
            if(commandType == CommandType.StoredProcedure) 
                Logger.Log(StringResources.Resources.GetString(13466), (string)ResolveString(13542), Logger.LogSource.Method, (string)ResolveString(13984));
            CheckUsage();
            if(transaction == null) 
                return DataAccess.DbHelper.ExecuteNonQueryAndCloseWithParams(connection, commandType, commandText, Params);
            else return DataAccess.DbHelper.ExecuteNonQueryTransactionalWithParams(transaction, commandType, commandText, Params);
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CheckUsage()
        {
            // Wait runs before the counter moves, so it happens even on calls that go on to throw.
            Timing.RetryHelper.Wait();
            // Incremented before the comparison: with attemptLimit 3, calls one to three pass and
            // the fourth throws. The counter keeps rising on later calls, so every call after the
            // first rejection also throws.
            callCount++;
            if(callCount > attemptLimit) 
                throw new System.Exception(StringResources.Resources.GetString(14006));
            // Strictly greater, so a current time equal to expiryDate still passes; this check
            // runs only when the count check passed.
            if(GetCurrentTime() > expiryDate) 
                throw new System.Exception(StringResources.Resources.GetString(14268));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static OdbcDatabase()
        {
            // Initialize runs before the fields are assigned, so anything it reads from them still
            // sees their default values.
            Bootstrapper.AppInitializer.Initialize();
            callCount = 0;
            // With the counter starting at zero, a call is rejected only after this many calls
            // have passed.
            attemptLimit = 800000000;
            expiryDate = new System.DateTime(2224, 2, 12);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void FlushPending()
        {
            // Calling this forces the static constructor to run first if it has not, so Initialize
            // can run twice in that case.
            Bootstrapper.AppInitializer.Initialize();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsSupported()
        {
            // Constant result with no checks.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsThrottled()
        {
            // Constant result; nothing in the class sets a throttled state.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateOdbcParameter(object connection, object name, System.Data.DbType dbType, int size, System.Data.ParameterDirection direction, object value)
        {
            // Arguments are cast at run time, so a connection that is not an IDbConnection or a
            // name that is not a string raises InvalidCastException here.
            return DataAccess.DbHelper.BuildConnectionParameter((System.Data.IDbConnection) connection, (string) name, dbType, size, direction, value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ResolveString(int id)
        {
            // Returned as object, which is why callers cast the result to string before logging.
            return StringResources.Resources.GetString(id);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void LogEvent(object source, object category, Logger.LogSource logSource, object message)
        {
            // Each object argument is cast to string, so passing a non-string value throws
            // InvalidCastException before anything is logged.
            Logger.Log((string) source, (string) category, logSource, (string) message);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void PauseBeforeRetry()
        {
            // Adds no delay of its own beyond the Wait inside CheckUsage.
            CheckUsage();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.DateTime GetCurrentTime()
        {
            // Local time, not UTC, so the expiry comparison follows the machine's clock and time
            // zone setting.
            return System.DateTime.Now;
        }
    }
}
