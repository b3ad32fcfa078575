/*
 * Runs commands against PostgreSQL through an Npgsql connection, either directly on the connection
 * or inside one shared transaction held in a field. Every execute method follows the same path. It
 * calls ApplicationContext.PlatformCulture with resource strings picked by command type, then
 * calls HashObjectMap(10), then hands the command to an NpgsqlCommandExecutor method. It uses the
 * connection overload when the transaction field is null and the transaction overload otherwise.
 * TransactionBegin opens the connection and starts the transaction, and TransactionCommit and
 * TransactionRollBack end it, clear the field and close the connection. Each async method runs the
 * matching synchronous body on the thread pool.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using DorleRen.Framework.QueryEngine;
namespace DatabaseAccess
{
    /// <summary>
    /// Overrides the members of riyfSner7k3Hhj658R.DatabaseBase for PostgreSQL. Its only state is
    /// the three fields below, which all instance methods share, so one instance holds at most one
    /// transaction at a time.
    /// </summary>
    internal sealed class PostgresDatabase : riyfSner7k3Hhj658R.DatabaseBase
    {
        /// <summary>
        /// Backing value for the ConnectionString override, returned as stored.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Connection used by every command when no transaction is active. TransactionBegin opens
        /// it, and the commit and rollback methods close it.
        /// </summary>
        private Npgsql.NpgsqlConnection connection;
        /// <summary>
        /// Set only by TransactionBegin and cleared by commit or rollback. Every execute method and
        /// CreateParameter test this field to choose the transaction overload over the connection
        /// one.
        /// </summary>
        private Npgsql.NpgsqlTransaction transaction;
        /// <summary>
        /// Always reports DatabaseType.PostgreSql, whatever the connection string holds.
        /// </summary>
        public override DorleRen.Framework.QueryEngine.DatabaseType DatabaseType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return DorleRen.Framework.QueryEngine.DatabaseType.PostgreSql;
            }
        }
        public override string ConnectionString
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return connectionString;
            }
        }
        /// <summary>
        /// Builds the parameter through CreateTransactionParameter when a transaction is active,
        /// else through CreateConnectionParameter. Both return object, so the result is cast to
        /// IDataParameter. A parameter created before TransactionBegin is therefore built against
        /// the bare connection, even if the command later runs in the transaction.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataParameter CreateParameter(string parameterName, DbType dbType, int size, ParameterDirection direction, object value)
        {
            if (transaction == null)
            {
                return ((IDataParameter)(CreateConnectionParameter(connection, parameterName, dbType, size, direction, value)));
            }
            return ((IDataParameter)(CreateTransactionParameter(transaction, parameterName, dbType, size, direction, value)));
        }
        /// <summary>
        /// Opens the connection if needed and starts a transaction only when none exists. A second
        /// call while a transaction is active reuses the current one instead of nesting.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionBegin()
        {
            System.Data.ConnectionState state = default;
            // Runs before the connection state is checked, so it happens even if Open later
            // throws.
            System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13864));
            // The state is read through GetConnectionState, which casts to DbConnection. Only an
            // exact Open value skips the Open call, so any other state, Closed included, leads to
            // connection.Open().
            state = GetConnectionState(connection);
            if (!state.Equals(((System.Data.ConnectionState)(System.Data.ConnectionState.Open))))
            {
                connection.Open();
            }
            // BeginTransaction needs an open connection, which is why the open step above comes
            // first.
            if (transaction == null)
            {
                transaction = connection.BeginTransaction();
            }
        }
        /// <summary>
        /// Commits the active transaction if there is one, then closes the connection unless it
        /// already reports Closed. With no transaction, the call just closes the connection. If
        /// Commit throws, the finally clears the field and the exception leaves the method, so the
        /// close step below is skipped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionCommit()
        {
            System.Data.ConnectionState state = default;
            if (transaction != null)
            {
                try
                {
                    transaction.Commit();
                }
                finally
                {
                    // The field is cleared right after the commit, even one that throws. From then
                    // on, commands and parameters take the connection path instead of the finished
                    // transaction.
                    transaction = null;
                }
            }
            state = GetConnectionState(connection);
            if (!state.Equals(((System.Data.ConnectionState)(System.Data.ConnectionState.Closed))))
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Rolls back through RollbackTransaction, which casts the field to DbTransaction and calls
        /// Rollback, then closes the connection unless it is Closed. As with commit, a rollback
        /// that throws skips the close, and a call without a transaction only closes the
        /// connection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionRollBack()
        {
            System.Data.ConnectionState state = default;
            if (transaction != null)
            {
                try
                {
                    RollbackTransaction(transaction);
                }
                finally
                {
                    // The field is cleared, even when the rollback throws, so that later calls stop
                    // using the rolled-back transaction.
                    transaction = null;
                }
            }
            // Reads State directly on the NpgsqlConnection. This gives the same value
            // GetConnectionState returns in the commit path.
            state = connection.State;
            if (!state.Equals(((System.Data.ConnectionState)(System.Data.ConnectionState.Closed))))
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Returns the int produced by NpgsqlCommandExecutor.zMJO2LhJe2 on the connection, or by
        /// xi4OxWmEu6 on the transaction.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int ExecuteNonQuery(System.Data.CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // The two checks pick different resource strings for Text and StoredProcedure. Any
            // other CommandType, such as TableDirect, skips both calls but still reaches
            // HashObjectMap and the executor.
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754))), ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(GetResourceString(13900))));
            }
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754))), ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13940))));
            }
            // Called with the fixed argument 10 before every command, on both the connection and
            // the transaction path.
            System.Base.ApplicationContext.HashObjectMap(10);
            // This null test is the only switch between running on the bare connection and running
            // inside the transaction started by TransactionBegin.
            if (transaction == null)
            {
                return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.zMJO2LhJe2(connection, cmdType, cmdText, cmdParameters));
            }
            return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.xi4OxWmEu6(transaction, cmdType, cmdText, cmdParameters));
        }
        /// <summary>
        /// Wraps the ExecuteNonQuery body in Task.Run, with its own resource ids for the
        /// PlatformCulture call. The transaction field is read inside the lambda when the task
        /// runs, not when this method is called. A commit or rollback in between therefore sends
        /// the command down the connection path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<int> ExecuteNonQueryAsync(System.Data.CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            return (Task.Run<int>((()  =>
            {
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
                {
                    System.Base.ApplicationContext.PlatformCulture(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754), kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398), System.Base.ApplicationContext.TypeId.Method, ((string)(GetResourceString(19246))));
                }
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
                {
                    System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(19296));
                }
                System.Base.ApplicationContext.HashObjectMap(10);
                if (transaction == null)
                {
                    return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.zMJO2LhJe2(connection, cmdType, cmdText, cmdParameters));
                }
                return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.xi4OxWmEu6(transaction, cmdType, cmdText, cmdParameters));
            })));
        }
        /// <summary>
        /// Returns the reader produced by ILyOkumaAg for the connection, or by SNFORhLmx2 for the
        /// transaction. The reader belongs to the caller, and a later commit or rollback closes the
        /// connection it reads from.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataReader ExecuteReader(System.Data.CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398), System.Base.ApplicationContext.TypeId.Method, ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13978))));
            }
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398), System.Base.ApplicationContext.TypeId.Method, ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14014))));
            }
            System.Base.ApplicationContext.HashObjectMap(10);
            if (transaction == null)
            {
                return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.ILyOkumaAg(connection, cmdType, cmdText, cmdParameters));
            }
            return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.SNFORhLmx2(transaction, cmdType, cmdText, cmdParameters));
        }
        /// <summary>
        /// Async form of ExecuteReader. The reader is created on a thread-pool thread, and the
        /// transaction field is read late, as in the other async methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<IDataReader> ExecuteReaderAsync(System.Data.CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            return (Task.Run<IDataReader>((()  =>
            {
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
                {
                    System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(GetResourceString(19344))));
                }
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
                {
                    System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(19390));
                }
                System.Base.ApplicationContext.HashObjectMap(10);
                if (transaction == null)
                {
                    return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.ILyOkumaAg(connection, cmdType, cmdText, cmdParameters));
                }
                return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.SNFORhLmx2(transaction, cmdType, cmdText, cmdParameters));
            })));
        }
        /// <summary>
        /// Follows the ExecuteNonQuery pattern but returns the object from YWROg30HIb or
        /// KIkOogdHNJ. Here the StoredProcedure check comes before the Text check, but the two
        /// cases exclude each other, so the order changes nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override object ExecuteScalar(System.Data.CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(GetResourceString(14084))));
            }
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(GetResourceString(14048))));
            }
            System.Base.ApplicationContext.HashObjectMap(10);
            if (transaction == null)
            {
                return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.YWROg30HIb(connection, cmdType, cmdText, cmdParameters));
            }
            return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.KIkOogdHNJ(transaction, cmdType, cmdText, cmdParameters));
        }
        /// <summary>
        /// Thread-pool form of ExecuteScalar. Unlike the synchronous one it tests Text first, which
        /// again makes no difference.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<object> ExecuteScalarAsync(System.Data.CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            return (Task.Run<object>((()  =>
            {
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
                {
                    System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(GetResourceString(19434))));
                }
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
                {
                    System.Base.ApplicationContext.PlatformCulture(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(19480));
                }
                System.Base.ApplicationContext.HashObjectMap(10);
                if (transaction == null)
                {
                    return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.YWROg30HIb(connection, cmdType, cmdText, cmdParameters));
                }
                return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.KIkOogdHNJ(transaction, cmdType, cmdText, cmdParameters));
            })));
        }
        /// <summary>
        /// Passes ds and tableName unchanged to MxpOPSY2Fa on the connection or JtSOtotkGX on the
        /// transaction, and returns nothing. Any work on the DataSet happens inside those executor
        /// methods, on the instance the caller passed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void FillDataSet(System.Data.CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754))), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14118))));
            }
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(GetResourceString(14156))));
            }
            System.Base.ApplicationContext.HashObjectMap(10);
            if (transaction == null)
            {
                XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.MxpOPSY2Fa(connection, cmdType, cmdText, ds, tableName, cmdParameters);
                // The early return keeps the transaction overload below from also running on the
                // same DataSet.
                return;
            }
            XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.JtSOtotkGX(transaction, cmdType, cmdText, ds, tableName, cmdParameters);
        }
        /// <summary>
        /// Builds an Action holding the FillDataSet body and starts it through RunTask, whose
        /// object result is cast back to Task. The if/else inside the lambda takes the place of the
        /// early return in the synchronous version.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task FillDataSetAsync(System.Data.CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            return ((Task)(RunTask(new Action(()  =>
            {
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
                {
                    System.Base.ApplicationContext.PlatformCulture(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754), kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398), System.Base.ApplicationContext.TypeId.Method, ((string)(GetResourceString(19524))));
                }
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
                {
                    System.Base.ApplicationContext.PlatformCulture(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(19572));
                }
                System.Base.ApplicationContext.HashObjectMap(10);
                if (transaction == null)
                {
                    XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.MxpOPSY2Fa(connection, cmdType, cmdText, ds, tableName, cmdParameters);
                }
                else
                {
                    XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.JtSOtotkGX(transaction, cmdType, cmdText, ds, tableName, cmdParameters);
                }
            }))));
        }
        /// <summary>
        /// Generic overload that passes the command to VMgOz1hQyX&lt;T&gt; or TMq0OBsO55&lt;T&gt;
        /// and returns their sequence. The type argument is forwarded unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override System.Collections.Generic.IEnumerable<T> ExecuteRowCount<T>(System.Data.CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754))), ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14192))));
            }
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754))), ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14222))));
            }
            System.Base.ApplicationContext.HashObjectMap(10);
            if (transaction == null)
            {
                return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.VMgOz1hQyX<T>(connection, cmdType, cmdText, Params));
            }
            return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.TMq0OBsO55<T>(transaction, cmdType, cmdText, Params));
        }
        /// <summary>
        /// Task.Run form of the generic overload. The sequence is obtained on the pool thread and
        /// becomes the task result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<System.Collections.Generic.IEnumerable<T>> ExecuteRowCountAsync<T>(System.Data.CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            return (Task.Run<System.Collections.Generic.IEnumerable<T>>((()  =>
            {
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
                {
                    System.Base.ApplicationContext.PlatformCulture(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754), kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398), System.Base.ApplicationContext.TypeId.Method, ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(19618))));
                }
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
                {
                    System.Base.ApplicationContext.PlatformCulture(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754), kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398), System.Base.ApplicationContext.TypeId.Method, ((string)(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(19658))));
                }
                System.Base.ApplicationContext.HashObjectMap(10);
                if (transaction == null)
                {
                    return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.VMgOz1hQyX<T>(connection, cmdType, cmdText, Params));
                }
                return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.TMq0OBsO55<T>(transaction, cmdType, cmdText, Params));
            })));
        }
        /// <summary>
        /// Non-generic overload that returns an int through H6B0rtS11N or f5305Fpxbb. T appears in
        /// no parameter of the generic overload, so a call without an explicit type argument binds
        /// here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int ExecuteRowCount(System.Data.CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(GetResourceString(14250))));
            }
            if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
            {
                System.Base.ApplicationContext.PlatformCulture(((string)(GetResourceString(13754))), kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398), System.Base.ApplicationContext.TypeId.Method, ((string)(GetResourceString(14274))));
            }
            System.Base.ApplicationContext.HashObjectMap(10);
            if (transaction == null)
            {
                return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.H6B0rtS11N(connection, cmdType, cmdText, Params));
            }
            return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.f5305Fpxbb(transaction, cmdType, cmdText, Params));
        }
        /// <summary>
        /// Thread-pool form of the int overload, with its own resource ids for the PlatformCulture
        /// call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<int> ExecuteRowCountAsync(System.Data.CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            return (Task.Run<int>((()  =>
            {
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.Text)))
                {
                    System.Base.ApplicationContext.PlatformCulture(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754), ((string)(GetResourceString(14398))), System.Base.ApplicationContext.TypeId.Method, ((string)(GetResourceString(19696))));
                }
                if (cmdType == ((System.Data.CommandType)(System.Data.CommandType.StoredProcedure)))
                {
                    System.Base.ApplicationContext.PlatformCulture(kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(13754), kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(14398), System.Base.ApplicationContext.TypeId.Method, kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(19730));
                }
                System.Base.ApplicationContext.HashObjectMap(10);
                if (transaction == null)
                {
                    return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.H6B0rtS11N(connection, cmdType, cmdText, Params));
                }
                return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.f5305Fpxbb(transaction, cmdType, cmdText, Params));
            })));
        }
        /// <summary>
        /// Calls iGe8msu2GRe5QFlF0KH.TypeInitializer.l8fDhaYzWauP1 and nothing else. Because it is
        /// static, it needs no instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnsureInitialized()
        {
            iGe8msu2GRe5QFlF0KH.TypeInitializer.l8fDhaYzWauP1();
        }
        /// <summary>
        /// Casts connection to IDbConnection and parameterName to string before forwarding to
        /// R4FOXC3yME. A value of any other type fails the cast with InvalidCastException, and a
        /// null passes through as null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateConnectionParameter(object connection, object parameterName, DbType dbType, int size, ParameterDirection direction, object value)
        {
            return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.R4FOXC3yME(((System.Data.IDbConnection)(connection)), ((string)(parameterName)), dbType, size, direction, value));
        }
        /// <summary>
        /// Transaction counterpart of the method above. It casts to IDbTransaction and forwards to
        /// nhCOV2lwwI with the same remaining arguments.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateTransactionParameter(object transaction, object parameterName, DbType dbType, int size, ParameterDirection direction, object value)
        {
            return (XGl4ABZB1XWTUlwt2J.NpgsqlCommandExecutor.nhCOV2lwwI(((System.Data.IDbTransaction)(transaction)), ((string)(parameterName)), dbType, size, direction, value));
        }
        /// <summary>
        /// Returns the ACmrldZ3BL result for id typed as object, which is why callers cast it to
        /// string. Other call sites use ACmrldZ3BL directly with the same ids.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResourceString(int id)
        {
            return (kTGdmQuu80Xmve2RE4b.ResourceStrings.ACmrldZ3BL(id));
        }
        /// <summary>
        /// Reads State through a DbConnection cast. NpgsqlConnection derives from DbConnection, so
        /// the cast holds for the connection field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Data.ConnectionState GetConnectionState(object connection)
        {
            return (((System.Data.Common.DbConnection)(connection)).State);
        }
        /// <summary>
        /// Casts to DbTransaction and calls Rollback. A null argument would throw
        /// NullReferenceException, and TransactionRollBack avoids that by checking the field first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RollbackTransaction(object transaction)
        {
            ((System.Data.Common.DbTransaction)(transaction)).Rollback();
        }
        /// <summary>
        /// Starts the Action on the thread pool through Task.Run and returns the Task as object,
        /// which the caller casts back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object RunTask(object action)
        {
            return (System.Threading.Tasks.Task.Run(((Action)(action))));
        }
    }
}
