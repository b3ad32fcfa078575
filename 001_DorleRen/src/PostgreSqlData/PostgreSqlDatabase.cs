/*
 * Runs PostgreSQL commands for the data-access layer through one shared NpgsqlConnection and an
 * optional NpgsqlTransaction, both held in fields. Every execute, fill and query method passes its
 * command type, text and parameters to a CommandForwarder method, using the transaction overload
 * when a transaction is open and the connection overload otherwise; parameter creation is routed
 * the same way. TransactionBegin opens the connection and starts the transaction.
 * TransactionCommit or TransactionRollBack then ends it, clears the field and closes the
 * connection, so commands issued between those calls share one transaction. Each async variant
 * runs the body of its synchronous twin inside a Task.Factory.StartNew task.
 */
namespace PostgreSqlData
{
    using System.Base;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Threading.Tasks;
    using DorleRen.Framework.QueryEngine;
    using Npgsql;
    using Dispatch;
    using Resources;
    
    /// <summary>
    /// Implements the PostgreSQL case of DataAccessCore.DatabaseBase. State lives in the three
    /// fields below and is shared by all members, including the lambdas run by the async methods.
    /// </summary>
    internal sealed class PostgreSqlDatabase : DataAccessCore.DatabaseBase
    {
        #region Private Properties

        private string connectionString;
        /// <summary>
        /// The single connection all commands go through. TransactionBegin opens it, and the commit
        /// and rollback methods close it.
        /// </summary>
        private NpgsqlConnection connection;
        /// <summary>
        /// Non-null only between TransactionBegin and the next commit or rollback. Each command
        /// method reads it to choose between the transaction and connection overloads of
        /// CommandForwarder.
        /// </summary>
        private NpgsqlTransaction transaction;
        #endregion

        #region Public Properties

        /// <summary>
        /// Always reports DatabaseType.PostgreSql, whatever the connection state.
        /// </summary>
        public override DatabaseType DatabaseType
        {
            // NoInlining, used on every member here, makes the JIT keep this accessor as its own
            // call instead of copying its body into callers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return DatabaseType.PostgreSql; }
        }

        /// <summary>
        /// Returns the stored connectionString field unchanged.
        /// </summary>
        public override string ConnectionString
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return connectionString; }
        }

        #endregion

        #region Custom Methods

        /// <summary>
        /// Builds a parameter through CommandForwarder. It passes the open transaction when there
        /// is one and the bare connection otherwise, the same choice the command methods make.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataParameter CreateParameter(string name, DbType dbType, int size, ParameterDirection direction, object value)
        {
            if (transaction == null) return CommandForwarder.t8f4RqXwWg(connection, name, dbType, size, direction, value);
            return CommandForwarder.PaU4e22cgE(transaction, name, dbType, size, direction, value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionBegin()
        {
            // Runs before the connection is touched. It uses the same first two string keys and
            // TypeId.Method as the command methods; only the last key differs from method to
            // method.
            ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14088));

            // Any state other than Open, including Closed, leads to an Open() call.
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            // A second TransactionBegin before commit or rollback keeps the existing transaction
            // instead of starting another. All those calls then share one transaction, and the
            // first commit or rollback ends it for every caller.
            if (transaction == null)
            {
                transaction = connection.BeginTransaction();
            }
        }

        /// <summary>
        /// With no transaction open, this only closes the connection. With one open, it commits,
        /// then clears the field and closes the connection even if Commit throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionCommit()
        {
            if (transaction != null)
            {
                try
                {
                    transaction.Commit();
                }
                finally
                {
                    // Cleared in finally so that a failed Commit still leaves no transaction
                    // behind, and the exception then propagates. Later commands use the connection
                    // overloads, and the next TransactionBegin starts a fresh transaction.
                    transaction = null;
                    if (connection.State != ConnectionState.Closed)
                    {
                        connection.Close();
                    }
                }
            }

            // Reached on every path that does not throw. It closes the connection when there was
            // no transaction, and finds it already closed when the finally block ran.
            if (connection.State != ConnectionState.Closed)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Mirrors TransactionCommit but calls Rollback. Afterwards the transaction field is null
        /// and the connection is closed, whether or not Rollback throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionRollBack()
        {
            if (transaction != null)
            {
                try
                {
                    transaction.Rollback();
                }
                finally
                {
                    // Cleared before the exception, if any, leaves the method, so a failed
                    // Rollback does not leave a dead transaction in the field.
                    transaction = null;
                    if (connection.State != ConnectionState.Closed)
                    {
                        connection.Close();
                    }
                }
            }

            // Also covers a rollback with no open transaction, which then just closes the
            // connection.
            if (connection.State != ConnectionState.Closed)
            {
                connection.Close();
            }
        }
        
        /// <summary>
        /// Returns the int from the CommandForwarder call unchanged. The command-type checks only
        /// choose which PlatformCulture key is passed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Only Text and StoredProcedure pick a key; CommandType.TableDirect skips both
            // PlatformCulture calls and goes straight on.
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14124));
            }
            if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14164));
            }
            // Runs for every command type, after any PlatformCulture call and before the command
            // is sent. Every command method here passes the same value.
            ApplicationContext.HashObjectMap(10);
            // Chooses the overload from the field at this moment, so a command issued after
            // TransactionBegin joins that transaction.
            if (transaction == null)
                return CommandForwarder.HLa4heOTiQ(connection, cmdType, cmdText, cmdParameters);
            else
                return CommandForwarder.Qfn4UBbYZY(transaction, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// The lambda reads the transaction field when the task runs, not when this method is
        /// called. A TransactionBegin, commit or rollback in between therefore changes which
        /// overload is used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<int> ExecuteNonQueryAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // StartNew with no scheduler argument queues the work on the default scheduler. An
            // exception from the forwarder surfaces through the returned task, not from this call.
            return Task.Factory.StartNew<int>(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(19866));
                }
                if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(19916));
                }
                ApplicationContext.HashObjectMap(10);
                if (transaction == null)
                    return CommandForwarder.HLa4heOTiQ(connection, cmdType, cmdText, cmdParameters);
                else
                    return CommandForwarder.Qfn4UBbYZY(transaction, cmdType, cmdText, cmdParameters);
            });
        }

        /// <summary>
        /// Hands back the reader from CommandForwarder as is. A later commit or rollback closes the
        /// connection that reader reads from.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14202));
            }
            if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14238));
            }
            ApplicationContext.HashObjectMap(10);
            // Same routing rule as the other commands: a transaction when one is open, otherwise
            // the connection.
            if (transaction == null)
                return CommandForwarder.rFe4OpoiUL(connection, cmdType, cmdText, cmdParameters);
            else
                return CommandForwarder.rey4qTvkCI(transaction, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// Same work as ExecuteReader, run on a task, with its own pair of PlatformCulture keys.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<IDataReader> ExecuteReaderAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            return Task.Factory.StartNew<IDataReader>(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(19964));
                }
                if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(20010));
                }
                ApplicationContext.HashObjectMap(10);
                // The task's result is whichever reader the chosen overload returns.
                if (transaction == null)
                    return CommandForwarder.rFe4OpoiUL(connection, cmdType, cmdText, cmdParameters);
                else
                    return CommandForwarder.rey4qTvkCI(transaction, cmdType, cmdText, cmdParameters);
            });
        }

        /// <summary>
        /// Returns whatever object the CommandForwarder call yields, without conversion.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14272));
            }
            if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14308));
            }
            ApplicationContext.HashObjectMap(10);
            if (transaction == null)
                return CommandForwarder.gfX4NBQ8NU(connection, cmdType, cmdText, cmdParameters);
            else
                return CommandForwarder.HA54Pw63uI(transaction, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// Async form of ExecuteScalar. Its lambda reads the transaction field only when the task
        /// runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<object> ExecuteScalarAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            return Task.Factory.StartNew<object>(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(20054));
                }
                if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(20100));
                }
                ApplicationContext.HashObjectMap(10);
                if (transaction == null)
                    return CommandForwarder.gfX4NBQ8NU(connection, cmdType, cmdText, cmdParameters);
                else
                    return CommandForwarder.HA54Pw63uI(transaction, cmdType, cmdText, cmdParameters);
            });
        }

        /// <summary>
        /// Fills the caller's DataSet in place under tableName and returns nothing. The caller sees
        /// the rows only through ds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void FillDataSet(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14342));
            }
            if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14380));
            }
            ApplicationContext.HashObjectMap(10);
            // The transaction overload receives the same ds and tableName, so both paths write
            // into the same object.
            if (transaction == null)
                CommandForwarder.jr2KKIHVAf(connection, cmdType, cmdText, ds, tableName, cmdParameters);
            else
                CommandForwarder.hbxK2OAWuN(transaction, cmdType, cmdText, ds, tableName, cmdParameters);
        }

        /// <summary>
        /// Uses the non-generic StartNew, so the returned Task completes once the fill has finished
        /// or failed, and carries no value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task FillDataSetAsync(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            return Task.Factory.StartNew(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(20144));
                }
                if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(20192));
                }
                ApplicationContext.HashObjectMap(10);
                if (transaction == null)
                    CommandForwarder.jr2KKIHVAf(connection, cmdType, cmdText, ds, tableName, cmdParameters);
                else
                    CommandForwarder.hbxK2OAWuN(transaction, cmdType, cmdText, ds, tableName, cmdParameters);
            });
        }

        /// <summary>
        /// Returns the IEnumerable&lt;T&gt; from CommandForwarder as is. The parameter array here
        /// is named Params rather than cmdParameters, but it is passed on the same way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IEnumerable<T> Query<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14416));
            }
            if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14446));
            }
            ApplicationContext.HashObjectMap(10);
            if (transaction == null)
                return CommandForwarder.P1AKMj6sAa<T>(connection, cmdType, cmdText, Params);
            else
                return CommandForwarder.YbbK00VYnY<T>(transaction, cmdType, cmdText, Params);

        }

        /// <summary>
        /// Generic async query. It runs Query&lt;T&gt;'s steps on a task, with its own
        /// PlatformCulture keys.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<IEnumerable<T>> QueryAsync<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            return Task.Factory.StartNew<IEnumerable<T>>(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(20238));
                }
                if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(20278));
                }
                ApplicationContext.HashObjectMap(10);
                if (transaction == null)
                    return CommandForwarder.P1AKMj6sAa<T>(connection, cmdType, cmdText, Params);
                else
                    return CommandForwarder.YbbK00VYnY<T>(transaction, cmdType, cmdText, Params);
            });
        }

        /// <summary>
        /// Non-generic Query returns an int from a different pair of CommandForwarder methods than
        /// Query&lt;T&gt;.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int Query(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14474));
            }
            if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(14498));
            }
            ApplicationContext.HashObjectMap(10);
            if (transaction == null)
                return CommandForwarder.PRtKtl0u9d(connection, cmdType, cmdText, Params);
            else
                return CommandForwarder.KXgKnkW9Sj(transaction, cmdType, cmdText, Params);
        }
        
        /// <summary>
        /// Async form of the int-returning Query. As with every async method here, the transaction
        /// check happens inside the task.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<int> QueryAsync(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            return Task.Factory.StartNew<int>(() =>
            {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(20316));
                }
                if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(Strings.w2sfhvoKrk(13980), Strings.w2sfhvoKrk(14590), ApplicationContext.TypeId.Method, Strings.w2sfhvoKrk(20350));
                }
                ApplicationContext.HashObjectMap(10);
                if (transaction == null)
                    return CommandForwarder.PRtKtl0u9d(connection, cmdType, cmdText, Params);
                else
                    return CommandForwarder.KXgKnkW9Sj(transaction, cmdType, cmdText, Params);
            });

        }
        #endregion


    }
}
