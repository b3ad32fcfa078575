/*
 * Wraps one SQLite connection and at most one active transaction, and sends every parameter,
 * command and dataset fill either to the connection or to that transaction. TransactionBegin opens
 * the connection if needed and starts the transaction. TransactionCommit and TransactionRollBack
 * end the transaction, clear the shared transaction field and close the connection. Each command
 * method first makes the same ApplicationContext calls, with a message id chosen by command type,
 * then checks the transaction field to pick a connection-level or transaction-level DataHelper
 * call. The async variants run that same body on the thread pool, so they read the transaction
 * field when the task runs rather than when they are called.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Base;
using System.Data.Common;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using Resources;
using DorleRen.Framework.QueryEngine;
using DataAccess2;
using DataAccess;

namespace SQLiteProvider
{
    /// <summary>
    /// One instance holds the connection and transaction state, and every method of that instance
    /// reads and changes the same fields.
    /// </summary>
    internal sealed class SQLiteDatabase : DataAccessBase
    {
#pragma warning disable CS0169, CS0414, CS0649
        /// <summary>
        /// Returned unchanged by ConnectionString and kept apart from the connection object.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Created once in the constructor and never replaced. Commands outside a transaction run
        /// on it, and TransactionCommit and TransactionRollBack close it.
        /// </summary>
        private SQLiteConnection connection;
        /// <summary>
        /// Null means no transaction is active. Only TransactionBegin sets it, commit and rollback
        /// clear it, and every command method checks it to choose between the connection and
        /// transaction helpers.
        /// </summary>
        private SQLiteTransaction transaction;

        /// <summary>
        /// Keeps the connection string and builds from it the one connection every call uses.
        /// </summary>
        public SQLiteDatabase(string connectionString)
        {
            this.connectionString = connectionString;
            // The connection is created but not opened here; within this class only
            // TransactionBegin opens it.
            this.connection = new SQLiteConnection(connectionString);
        }

        /// <summary>
        /// A fixed provider tag, the same whatever the connection string says.
        /// </summary>
        public sealed override DatabaseType DatabaseType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return DatabaseType.SQLite; }
        }

        /// <summary>
        /// Returns the string passed to the constructor, not the connection object's own
        /// ConnectionString property.
        /// </summary>
        public sealed override string ConnectionString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.connectionString; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override IDataParameter CreateParameter(string name, DbType type, int size, ParameterDirection direction, object value)
        {
            // With no active transaction, the parameter is built from the connection through
            // CreateConnectionParameter, which casts it to IDbConnection and returns object. The
            // result is then cast back to IDataParameter. Otherwise it is built from the
            // transaction.
            if (transaction == null)
            {
                return (IDataParameter)CreateConnectionParameter(connection, name, type, size, direction, value);
            }

            return DataHelper.BuildTransactionParameter(transaction, name, type, size, direction, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override void TransactionBegin()
        {
            ConnectionState connectionState;

            // This call comes before any state check, so it runs on every TransactionBegin, even
            // when a transaction is already active.
            ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(14752));

            connectionState = GetConnectionState(connection);
            // Any state other than Open leads to an Open call, not only Closed.
            if (!connectionState.Equals(ConnectionState.Open))
            {
                OpenConnection(connection);
            }

            // A second TransactionBegin while a transaction is active reuses that transaction
            // instead of nesting a new one. One commit or rollback then ends all work begun since
            // the first call.
            if (transaction == null)
            {
                transaction = connection.BeginTransaction();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override void TransactionCommit()
        {
            ConnectionState connectionState;

            // With no active transaction, commit skips straight to closing the connection.
            if (transaction != null)
            {
                // The field is cleared even when Commit throws, so later commands don't keep
                // running inside the failed transaction.
                try
                {
                    transaction.Commit();
                }
                finally
                {
                    transaction = null;
                }
            }

            // If Commit threw, the exception leaves the method after the finally block, so this
            // close is skipped and the connection stays open. After a successful commit the
            // connection is closed, and the next transaction needs TransactionBegin to reopen it.
            connectionState = GetConnectionState(connection);
            if (!connectionState.Equals(ConnectionState.Closed))
            {
                connection.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override void TransactionRollBack()
        {
            ConnectionState connectionState;

            // Rollback follows the same path as commit: clear the field, then close the connection
            // unless it is already closed.
            if (transaction != null)
            {
                // As with commit, the field is cleared even when Rollback throws.
                try
                {
                    transaction.Rollback();
                }
                finally
                {
                    transaction = null;
                }
            }

            // Reads State directly where the other methods go through GetConnectionState; both
            // give the same value.
            connectionState = connection.State;
            if (!connectionState.Equals(ConnectionState.Closed))
            {
                connection.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Text and TableDirect each pass a different message id. StoredProcedure matches
            // neither branch and goes straight to HashObjectMap.
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(14788));
            }

            if (cmdType == CommandType.TableDirect)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(14828));
            }

            // Every command method calls this with the same argument, 9, whatever the command
            // type.
            ApplicationContext.HashObjectMap(9);

            // Outside a transaction the command runs on the connection; inside one it runs through
            // the transaction, so it takes part in the pending commit or rollback.
            if (transaction == null)
            {
                return DataHelper.ExecuteNonQueryWithParams(connection, cmdType, cmdText, cmdParameters);
            }

            return DataHelper.ExecuteTransactionNonQueryWithParams(transaction, cmdType, cmdText, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override Task<int> ExecuteNonQueryAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Task.Run runs the whole body on a thread-pool thread, including the
            // ApplicationContext calls. Exceptions come out when the task is awaited, not from
            // this call.
            return Task.Run<int>(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20066));
                }

                if (cmdType == CommandType.TableDirect)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20116));
                }

                ApplicationContext.HashObjectMap(9);

                // The field is read when the task runs. A begin, commit or rollback made after
                // this call but before the task starts changes which helper is used.
                if (transaction == null)
                {
                    return DataHelper.ExecuteNonQueryWithParams(connection, cmdType, cmdText, cmdParameters);
                }

                return DataHelper.ExecuteTransactionNonQueryWithParams(transaction, cmdType, cmdText, cmdParameters);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // The message ids here differ from those in ExecuteNonQuery, so each method and
            // command type pair passes its own id.
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(14866));
            }

            if (cmdType == CommandType.TableDirect)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(14902));
            }

            ApplicationContext.HashObjectMap(9);

            // The reader comes from the connection or transaction helper; this class keeps no
            // reference to it, so the caller owns it.
            if (transaction == null)
            {
                return DataHelper.ExecuteReaderWithParams(connection, cmdType, cmdText, cmdParameters);
            }

            return DataHelper.ExecuteTransactionReaderWithParams(transaction, cmdType, cmdText, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override Task<IDataReader> ExecuteReaderAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // The reader is created on a pool thread and handed to the caller through the task
            // result.
            return Task.Run<IDataReader>(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20164));
                }

                if (cmdType == CommandType.TableDirect)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20210));
                }

                ApplicationContext.HashObjectMap(9);

                if (transaction == null)
                {
                    return DataHelper.ExecuteReaderWithParams(connection, cmdType, cmdText, cmdParameters);
                }

                return DataHelper.ExecuteTransactionReaderWithParams(transaction, cmdType, cmdText, cmdParameters);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(14936));
            }

            if (cmdType == CommandType.TableDirect)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(14972));
            }

            ApplicationContext.HashObjectMap(9);

            // Returns whatever single value the scalar helper yields, boxed as object.
            if (transaction == null)
            {
                return DataHelper.ExecuteScalarWithParams(connection, cmdType, cmdText, cmdParameters);
            }

            return DataHelper.ExecuteTransactionScalarWithParams(transaction, cmdType, cmdText, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override Task<object> ExecuteScalarAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            return Task.Run<object>(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20254));
                }

                if (cmdType == CommandType.TableDirect)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20300));
                }

                ApplicationContext.HashObjectMap(9);

                if (transaction == null)
                {
                    return DataHelper.ExecuteScalarWithParams(connection, cmdType, cmdText, cmdParameters);
                }

                return DataHelper.ExecuteTransactionScalarWithParams(transaction, cmdType, cmdText, cmdParameters);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override void ExecuteDataset(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(15006));
            }

            if (cmdType == CommandType.TableDirect)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(15044));
            }

            ApplicationContext.HashObjectMap(9);

            // Fills the caller's DataSet under tableName instead of returning data. The early
            // return keeps the transaction path from also running.
            if (transaction == null)
            {
                DataHelper.FillDataSetFull(connection, cmdType, cmdText, ds, tableName, cmdParameters);
                return;
            }

            DataHelper.FillTransactionDataSetFull(transaction, cmdType, cmdText, ds, tableName, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override Task ExecuteDatasetAsync(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            // RunAsTask wraps Task.Run on an Action and returns the Task typed as object, which is
            // cast back here. The task has no result because the DataSet passed in is filled in
            // place.
            return (Task)RunAsTask(new Action(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20344));
                }

                if (cmdType == CommandType.TableDirect)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20392));
                }

                ApplicationContext.HashObjectMap(9);

                if (transaction == null)
                {
                    DataHelper.FillDataSetFull(connection, cmdType, cmdText, ds, tableName, cmdParameters);
                    // This return only leaves the lambda, ending the task's work before the
                    // transaction path.
                    return;
                }

                DataHelper.FillTransactionDataSetFull(transaction, cmdType, cmdText, ds, tableName, cmdParameters);
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override IEnumerable<T> Execute<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(15080));
            }

            if (cmdType == CommandType.TableDirect)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(15110));
            }

            ApplicationContext.HashObjectMap(9);

            // Returns the sequence of T that the QueryList helpers produce; the parameter array
            // here is named Params rather than cmdParameters.
            if (transaction == null)
            {
                return DataHelper.QueryListWithParams<T>(connection, cmdType, cmdText, Params);
            }

            return DataHelper.QueryTransactionListWithParams<T>(transaction, cmdType, cmdText, Params);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override Task<IEnumerable<T>> ExecuteAsync<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            return Task.Run<IEnumerable<T>>(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20438));
                }

                if (cmdType == CommandType.TableDirect)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20478));
                }

                ApplicationContext.HashObjectMap(9);

                if (transaction == null)
                {
                    return DataHelper.QueryListWithParams<T>(connection, cmdType, cmdText, Params);
                }

                return DataHelper.QueryTransactionListWithParams<T>(transaction, cmdType, cmdText, Params);
            });
        }

        /// <summary>
        /// This overload uses the ExecuteCommandNonQuery helpers, not the ExecuteNonQuery helpers
        /// that ExecuteNonQuery uses, though both return an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override int Execute(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(15138));
            }

            if (cmdType == CommandType.TableDirect)
            {
                ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(15162));
            }

            ApplicationContext.HashObjectMap(9);

            if (transaction == null)
            {
                return DataHelper.ExecuteCommandNonQueryWithParams(connection, cmdType, cmdText, Params);
            }

            return DataHelper.ExecuteTransactionCommandNonQueryWithParams(transaction, cmdType, cmdText, Params);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Task<int> ExecuteAsync(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            return Task.Run<int>(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20516));
                }

                if (cmdType == CommandType.TableDirect)
                {
                    ApplicationContext.PlatformCulture(LookupMessage(14642), LookupMessage(15330), ApplicationContext.TypeId.Method, LookupMessage(20550));
                }

                ApplicationContext.HashObjectMap(9);

                // As in the other async methods, the transaction field is checked on the pool
                // thread at run time.
                if (transaction == null)
                {
                    return DataHelper.ExecuteCommandNonQueryWithParams(connection, cmdType, cmdText, Params);
                }

                return DataHelper.ExecuteTransactionCommandNonQueryWithParams(transaction, cmdType, cmdText, Params);
            });
        }

        /// <summary>
        /// Takes object arguments and casts them. The connection must be an IDbConnection and the
        /// name a string or null; anything else makes the cast throw InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateConnectionParameter(object connection, object name, DbType type, int size, ParameterDirection direction, object value)
        {
            return DataHelper.BuildConnectionParameter((IDbConnection)connection, (string)name, type, size, direction, value);
        }

        /// <summary>
        /// Turns a numeric id into a string through ResourceStrings.qx67IuhTRW. Every
        /// ApplicationContext call in this class gets its string arguments from here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string LookupMessage(int i)
        {
            return ResourceStrings.qx67IuhTRW(i);
        }

        /// <summary>
        /// The argument must be a DbConnection, otherwise the cast throws; SQLiteConnection derives
        /// from DbConnection, so the field passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ConnectionState GetConnectionState(object connection)
        {
            return ((DbConnection)connection).State;
        }

        /// <summary>
        /// Casts to DbConnection and opens it. TransactionBegin calls this only after seeing a
        /// state other than Open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OpenConnection(object connection)
        {
            ((DbConnection)connection).Open();
        }

        /// <summary>
        /// Expects an Action; any other object makes the cast throw before a task is created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RunAsTask(object p)
        {
            return Task.Run((Action)p);
        }
    }
}
