/*
 * Implements a SQLite database provider in which every command method runs either on the plain
 * connection or inside the open transaction, depending on whether the transaction field is null
 * when it runs. TransactionBegin opens the connection and starts a single transaction.
 * TransactionCommit and TransactionRollBack end that transaction, clear the field and close the
 * connection, so calls made between them share one transaction. Each synchronous method calls
 * ApplicationContext first, then hands its arguments to a CommandExecutor method. Each
 * asynchronous method copies its arguments into a small context object and runs that object's
 * method on a task, which repeats the same steps.
 */
using System;
using System.Base;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace SQLiteProvider
{
    /// <summary>
    /// Sealed provider built on ProviderCore.DatabaseBase. Its whole state is one connection, an
    /// optional transaction on that connection, and the string that ConnectionString reports.
    /// </summary>
    internal sealed class SQLiteDatabase : ProviderCore.DatabaseBase
    {
        /// <summary>
        /// Returned as is by the ConnectionString getter.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Used by every command run outside a transaction. TransactionBegin opens it unless it is
        /// already Open, and commit or rollback close it unless it is already Closed.
        /// </summary>
        private SQLiteConnection connection;
        /// <summary>
        /// Null means no transaction is active, and each command method tests it at the moment it
        /// runs to choose the connection or the transaction overload. Only TransactionBegin sets
        /// it, and only TransactionCommit and TransactionRollBack clear it.
        /// </summary>
        private SQLiteTransaction transaction;

        /// <summary>
        /// Always reports SQLite, whatever the connection string holds.
        /// </summary>
        public override global::DorleRen.Framework.QueryEngine.DatabaseType DatabaseType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return DorleRen.Framework.QueryEngine.DatabaseType.SQLite;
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

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataParameter CreateParameter(string parameterName, DbType dbType, int size, ParameterDirection direction, object value)
        {
            // Parameters come from the transaction overload while a transaction is active and from
            // the connection overload otherwise. A parameter made before TransactionBegin
            // therefore goes through a different executor method than one made after it.
            if (transaction == null)
                return (IDataParameter)Execution.CommandExecutor.s8MjApnYjh(connection, parameterName, dbType, size, direction, value);
            else
                return (IDataParameter)Execution.CommandExecutor.abIjUC0Rtb(transaction, parameterName, dbType, size, direction, value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionBegin()
        {
            // Runs before the connection state is checked, and its result is not used.
            ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13546));

            // Open is called only when the state is not Open, so a second Begin on an already open
            // connection does not try to open it again; any other state, such as Closed, leads to
            // Open.
            ConnectionState state = connection.State;

            if (state.Equals(ConnectionState.Open)) { }
            else connection.Open();

            // A Begin while a transaction is already active keeps that transaction and does not
            // nest a new one. One Commit or RollBack then ends the work started after both Begins.
            if (transaction == null)
                transaction = connection.BeginTransaction();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionCommit()
        {
            // Commit without a prior Begin skips straight to closing the connection.
            if (transaction != null)
            {
                try
                {
                    transaction.Commit();
                }
                finally
                {
                    // Cleared in finally, so a commit that throws still leaves no active
                    // transaction. The exception then propagates, and the connection close below
                    // is not reached.
                    transaction = null;
                }
            }

            // Reached only when the commit did not throw. The connection is closed unless it is
            // already Closed, so the next TransactionBegin has to open it again.
            ConnectionState state = connection.State;

            if (state.Equals(ConnectionState.Closed)) { }
            else
                connection.Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionRollBack()
        {
            // As with commit, a rollback with no active transaction only closes the connection.
            if (transaction != null)
            {
                try
                {
                    transaction.Rollback();
                }
                finally
                {
                    // The field is cleared after the rollback, even a failed one that throws, so the
                    // next TransactionBegin starts a fresh transaction.
                    transaction = null;
                }
            }

            // Reached only when the rollback did not throw; a failing rollback leaves the
            // connection in whatever state it had.
            ConnectionState state = connection.State;

            if (state.Equals(ConnectionState.Closed)) { }
            else
                connection.Close();
        }

        /// <summary>
        /// Text and StoredProcedure each pass their own message resource to PlatformCulture. A
        /// TableDirect command matches neither test and skips that call, but it still reaches
        /// HashObjectMap and the executor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int ExecuteNonQuery(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            if (commandType == CommandType.Text)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13582));
            if (commandType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13622));
            // Called with the constant 9 for every command type, before the executor is chosen.
            ApplicationContext.HashObjectMap(9);
            // With a transaction active, the executor receives the transaction object in place of
            // the connection.
            if (transaction == null)
                return Execution.CommandExecutor.GhKjhpSBn1(connection, commandType, commandText, cmdParameters);
            else
                return Execution.CommandExecutor.nncjKwXYYQ(transaction, commandType, commandText, cmdParameters);
        }

        /// <summary>
        /// Copies the arguments into a NonQueryContext so the task keeps them after this method
        /// returns. The transaction field is not copied, so the choice between connection and
        /// transaction happens when the task runs, not when this method is called.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<int> ExecuteNonQueryAsync(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            NonQueryContext context = new NonQueryContext();
            context.Owner = this;
            context.cmdType = commandType;
            context.cmdText = commandText;
            context.cmdParameters = cmdParameters;
            // Queues Execute as a new task and returns at once. Work meant to run inside a
            // transaction needs this task finished before TransactionCommit or TransactionRollBack
            // clears the field and closes the connection.
            return Task.Factory.StartNew<int>(new Func<int>(context.Execute));
        }

        /// <summary>
        /// Same message, hash and overload steps as ExecuteNonQuery, with its own message
        /// resources. The reader comes back from the executor unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataReader ExecuteReader(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            if (commandType == CommandType.Text)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13660));
            if (commandType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13696));
            ApplicationContext.HashObjectMap(9);
            if (transaction == null)
            {
                return Execution.CommandExecutor.JnijtraRZN(connection, commandType, commandText, cmdParameters);
            }
            else
            {
                return Execution.CommandExecutor.v3ejNeQpFB(transaction, commandType, commandText, cmdParameters);
            }
        }

        /// <summary>
        /// ReaderContext carries the same four values. The reader is created on the task's thread
        /// and handed back as the task result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<IDataReader> ExecuteReaderAsync(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            ReaderContext context = new ReaderContext();
            context.Owner = this;
            context.cmdType = commandType;
            context.cmdText = commandText;
            context.cmdParameters = cmdParameters;
            return Task.Factory.StartNew<IDataReader>(new Func<IDataReader>(context.Execute));
        }

        /// <summary>
        /// Returns whatever object the executor yields, without conversion, so callers cast it
        /// themselves.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override object ExecuteScalar(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            if (commandType == CommandType.Text)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13730));
            if (commandType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13766));
            // Same call and constant as in the other synchronous methods.
            ApplicationContext.HashObjectMap(9);
            if (transaction == null)
                return Execution.CommandExecutor.Q2HjdGk6Et(connection, commandType, commandText, cmdParameters);
            else
                return Execution.CommandExecutor.RFTjaY9RD7(transaction, commandType, commandText, cmdParameters);
        }

        /// <summary>
        /// Packs the arguments into a ScalarContext, whose Execute becomes the task body.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<object> ExecuteScalarAsync(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            ScalarContext context = new ScalarContext();
            context.Owner = this;
            context.cmdType = commandType;
            context.cmdText = commandText;
            context.cmdParameters = cmdParameters;
            return Task.Factory.StartNew<object>(new Func<object>(context.Execute));
        }

        /// <summary>
        /// Passes the caller's dataSet and tableName through to the executor and returns nothing,
        /// so any result lands in that DataSet.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void FillDataSet(CommandType commandType, string commandText, System.Data.DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
        {
            if (commandType == CommandType.Text)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13800));
            if (commandType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13838));
            ApplicationContext.HashObjectMap(9);
            if (transaction == null)
                Execution.CommandExecutor.RGjjH2qIog(connection, commandType, commandText, dataSet, tableName, cmdParameters);
            else
                Execution.CommandExecutor.XkIvvo1ACA(transaction, commandType, commandText, dataSet, tableName, cmdParameters);
        }

        /// <summary>
        /// Uses the Action overload of StartNew because Fill has no result. The caller's DataSet is
        /// filled on the task's thread, so it should not be read until the task completes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task FillDataSetAsync(CommandType commandType, string commandText, System.Data.DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
        {
            FillContext context = new FillContext();
            context.Owner = this;
            context.cmdType = commandType;
            context.cmdText = commandText;
            // The reference is stored, not a copy, so the task writes into the caller's DataSet
            // object.
            context.DataSet = dataSet;
            context.tableName = tableName;
            context.cmdParameters = cmdParameters;
            return Task.Factory.StartNew(new Action(context.Fill));
        }

        /// <summary>
        /// Generic overload that returns a sequence of T. The non-generic ExecuteQuery below takes
        /// the same parameters and returns an int; C# tells the two apart by the type argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IEnumerable<T> ExecuteQuery<T>(CommandType commandType, string commandText, params IDataParameter[] Params)
        {
            if (commandType == CommandType.Text)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13874));
            if (commandType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13904));
            // Runs for Text, StoredProcedure and every other command type alike.
            ApplicationContext.HashObjectMap(9);
            if (transaction == null)
                return Execution.CommandExecutor.npgvRyeyAa<T>(connection, commandType, commandText, Params);
            else
                return Execution.CommandExecutor.Ix8vkHuPsB<T>(transaction, commandType, commandText, Params);
        }

        /// <summary>
        /// QueryContext&lt;T&gt; requires T to be a reference type with a parameterless
        /// constructor, so this override compiles only because the base method places those
        /// constraints on T.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<IEnumerable<T>> ExecuteQueryAsync<T>(CommandType commandType, string commandText, params IDataParameter[] Params)
        {
            QueryContext<T> context = new QueryContext<T>();
            context.Owner = this;
            context.cmdType = commandType;
            context.cmdText = commandText;
            // Stored in a field named Params rather than cmdParameters, matching this method's
            // parameter name.
            context.Params = Params;
            return Task.Factory.StartNew<IEnumerable<T>>(new Func<IEnumerable<T>>(context.Execute));
        }

        /// <summary>
        /// Non-generic twin of ExecuteQuery&lt;T&gt;; it returns the int produced by the executor
        /// rather than rows.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int ExecuteQuery(CommandType commandType, string commandText, params IDataParameter[] Params)
        {
            if (commandType == CommandType.Text)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13932));
            if (commandType == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(13956));
            ApplicationContext.HashObjectMap(9);
            if (transaction == null)
                return Execution.CommandExecutor.Ka8vmcjOBH(connection, commandType, commandText, Params);
            else
                return Execution.CommandExecutor.fkivpB1hiw(transaction, commandType, commandText, Params);
        }

        /// <summary>
        /// QueryCountContext is the non-generic counterpart of QueryContext&lt;T&gt; and returns an
        /// int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<int> ExecuteQueryAsync(CommandType commandType, string commandText, params IDataParameter[] Params)
        {
            QueryCountContext context = new QueryCountContext();
            context.Owner = this;
            context.cmdType = commandType;
            context.cmdText = commandText;
            context.Params = Params;
            return Task.Factory.StartNew<int>(new Func<int>(context.Execute));
        }

        /// <summary>
        /// Holds one ExecuteNonQueryAsync call's arguments plus the instance that made the call;
        /// Execute is the task body.
        /// </summary>
        private sealed class NonQueryContext
        {
            public CommandType cmdType;
            public string cmdText;
            public IDataParameter[] cmdParameters;
            /// <summary>
            /// Gives the nested class access to the private connection and transaction fields of
            /// the owning instance.
            /// </summary>
            public SQLiteDatabase Owner;

            /// <summary>
            /// Repeats the steps of ExecuteNonQuery with different message resources, but reads the
            /// owner's fields on the task thread.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal int Execute()
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(18866));
                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(18916));
                ApplicationContext.HashObjectMap(9);
                // Because Owner.transaction is read here and not at queue time, a TransactionBegin
                // or commit made after ExecuteNonQueryAsync returned can still change which
                // overload runs.
                if (Owner.transaction == null)
                    return Execution.CommandExecutor.GhKjhpSBn1(Owner.connection, cmdType, cmdText, cmdParameters);
                else
                    return Execution.CommandExecutor.nncjKwXYYQ(Owner.transaction, cmdType, cmdText, cmdParameters);
            }
        }

        /// <summary>
        /// Task body for ExecuteReaderAsync, with its own message resources and the same run-time
        /// choice between connection and transaction.
        /// </summary>
        private sealed class ReaderContext
        {
            public CommandType cmdType;
            public string cmdText;
            public IDataParameter[] cmdParameters;
            public SQLiteDatabase Owner;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal IDataReader Execute()
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(18964));
                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(19010));
                ApplicationContext.HashObjectMap(9);
                // The reader returned here becomes the result of the task started by
                // ExecuteReaderAsync.
                if (Owner.transaction == null)
                {
                    return Execution.CommandExecutor.JnijtraRZN(Owner.connection, cmdType, cmdText, cmdParameters);
                }
                else
                {
                    return Execution.CommandExecutor.v3ejNeQpFB(Owner.transaction, cmdType, cmdText, cmdParameters);
                }
            }
        }

        /// <summary>
        /// Task body for ExecuteScalarAsync. The scalar is returned as an object and becomes the
        /// Task&lt;object&gt; result.
        /// </summary>
        private sealed class ScalarContext
        {
            public CommandType cmdType;
            public string cmdText;
            public IDataParameter[] cmdParameters;
            public SQLiteDatabase Owner;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal object Execute()
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(19054));
                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(19100));
                ApplicationContext.HashObjectMap(9);
                // Same run-time choice as in the other contexts, with the scalar executors
                // RFTjaY9RD7 and Q2HjdGk6Et.
                if (Owner.transaction == null)
                    return Execution.CommandExecutor.Q2HjdGk6Et(Owner.connection, cmdType, cmdText, cmdParameters);
                else
                    return Execution.CommandExecutor.RFTjaY9RD7(Owner.transaction, cmdType, cmdText, cmdParameters);
            }
        }

        /// <summary>
        /// Unlike the other contexts, this one also carries the target DataSet and table name, and
        /// its method is a void Fill run as an Action.
        /// </summary>
        private sealed class FillContext
        {
            public CommandType cmdType;
            public string cmdText;
            public System.Data.DataSet DataSet;
            public string tableName;
            public IDataParameter[] cmdParameters;
            public SQLiteDatabase Owner;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void Fill()
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(19144));
                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(19192));
                ApplicationContext.HashObjectMap(9);
                // The DataSet field holds the caller's object, so both branches write into the
                // same DataSet the caller passed to FillDataSetAsync.
                if (Owner.transaction == null)
                    Execution.CommandExecutor.RGjjH2qIog(Owner.connection, cmdType, cmdText, DataSet, tableName, cmdParameters);
                else
                    Execution.CommandExecutor.XkIvvo1ACA(Owner.transaction, cmdType, cmdText, DataSet, tableName, cmdParameters);
            }
        }

        /// <summary>
        /// Generic task body for ExecuteQueryAsync&lt;T&gt;. Its class and new() constraints are
        /// the ones the override's T has to meet.
        /// </summary>
        private sealed class QueryContext<T> where T : class, new()
        {
            public CommandType cmdType;
            public string cmdText;
            public IDataParameter[] Params;
            public SQLiteDatabase Owner;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal IEnumerable<T> Execute()
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(19238));
                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(19278));
                ApplicationContext.HashObjectMap(9);
                // The sequence is handed back as the task result exactly as the executor returns
                // it.
                if (Owner.transaction == null)
                    return Execution.CommandExecutor.npgvRyeyAa<T>(Owner.connection, cmdType, cmdText, Params);
                else
                    return Execution.CommandExecutor.Ix8vkHuPsB<T>(Owner.transaction, cmdType, cmdText, Params);
            }
        }

        /// <summary>
        /// Task body for the int-returning ExecuteQueryAsync. Like QueryContext, it keeps its
        /// parameters in Params rather than cmdParameters.
        /// </summary>
        private sealed class QueryCountContext
        {
            public CommandType cmdType;
            public string cmdText;
            public IDataParameter[] Params;
            public SQLiteDatabase Owner;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal int Execute()
            {
                if (cmdType == CommandType.Text)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(19316));
                if (cmdType == CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(Resources.Messages.uVkW5NvGRQ(13438), Resources.Messages.uVkW5NvGRQ(14092), ApplicationContext.TypeId.Method, Resources.Messages.uVkW5NvGRQ(19350));
                ApplicationContext.HashObjectMap(9);
                // The transaction is read on the task thread, the same as in every other context.
                if (Owner.transaction == null)
                    return Execution.CommandExecutor.Ka8vmcjOBH(Owner.connection, cmdType, cmdText, Params);
                else
                    return Execution.CommandExecutor.fkivpB1hiw(Owner.transaction, cmdType, cmdText, Params);
            }
        }
    }
}
