/*
 * Runs Oracle commands for the data access layer through one connection built from the connection
 * string. Every execute method, sync or async, first calls ApplicationContext.PlatformCulture with
 * a resource string chosen by command type, then calls ApplicationContext.HashObjectMap(6), then
 * hands the work to a DataHelper routine. That routine gets the open transaction if there is one,
 * otherwise the plain connection. TransactionBegin sets the shared transaction field, and
 * TransactionCommit or TransactionRollBack clears it and closes the connection, so every call made
 * in between joins the same transaction.
 */
using System.Base;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Threading.Tasks;
using DataAccess;
using Resources;

namespace OracleDataAccess {
    /// <summary>
    /// Overrides the DataAccessBase members. Transaction state lives in the instance, so the
    /// instance is meant to serve one unit of work at a time.
    /// </summary>
    internal sealed class OracleDatabase : DataAccess2.DataAccessBase {
        /// <summary>
        /// Kept only so the ConnectionString property can return it.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Created once and reused for every command. Commit and rollback close it but never
        /// replace it, so the same object can be reopened by a later TransactionBegin.
        /// </summary>
        private OracleConnection connection;
        /// <summary>
        /// A null value means no transaction is active, and each execute method then works on the
        /// bare connection instead.
        /// </summary>
        private OracleTransaction transaction;

        /// <summary>
        /// Keeps the connection string and builds from it the one connection every call uses.
        /// </summary>
        public OracleDatabase(string connectionString)
        {
            this.connectionString = connectionString;
            // The connection is not opened here; in this class, only TransactionBegin opens it.
            this.connection = new OracleConnection(connectionString);
        }
        /// <summary>
        /// Lets shared query code tell which database type this engine is.
        /// </summary>
        public override DorleRen.Framework.QueryEngine.DatabaseType DatabaseType { get { return DorleRen.Framework.QueryEngine.DatabaseType.Oracle; } }
        public override string ConnectionString { get { return connectionString; } }
        protected override IDataParameter CreateParameter(string name, DbType dbType, int size, ParameterDirection direction, object value) {
            // The choice is made when the parameter is created. A parameter built before
            // TransactionBegin goes through the connection helper even if it is later used inside
            // the transaction.
            if (transaction == null) { return DataHelper.BuildConnectionParameter(connection, name, dbType, size, direction, value); }
            return DataHelper.BuildTransactionParameter(transaction, name, dbType, size, direction, value);
        }
        public override void TransactionBegin() {
            // Runs before the connection is touched, on every call, including calls made while a
            // transaction is already active.
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14752));
            // Only opens the connection when it is not already open, so calling this twice does
            // not fail on an open connection.
            if (connection.State != ConnectionState.Open) { connection.Open(); }
            // A second TransactionBegin keeps the existing transaction rather than starting
            // another, so calls after it join the first one.
            if (transaction == null) { transaction = connection.BeginTransaction(); }
        }
        public override void TransactionCommit() {
            // The finally block clears the field even when Commit throws, so later calls fall back
            // to the connection rather than reusing a finished transaction.
            if (transaction != null) { try { transaction.Commit(); } finally { transaction = null; } }
            // Closes the connection after the transaction ends. The next transaction must
            // therefore start with TransactionBegin, which reopens it.
            if (connection.State != ConnectionState.Closed) { connection.Close(); }
        }
        public override void TransactionRollBack() {
            // Mirrors TransactionCommit. Rollback runs only when a transaction exists, and the
            // field is cleared whatever Rollback does.
            if (transaction != null) { try { transaction.Rollback(); } finally { transaction = null; } }
            if (connection.State != ConnectionState.Closed) { connection.Close(); }
        }
        /// <summary>
        /// Picks the resource string by command type. For any other type, such as TableDirect,
        /// neither PlatformCulture call runs, but HashObjectMap and the execution still do.
        /// </summary>
        protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14788)); }
            if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14828)); }
            // Called with the same argument, 6, in every execute method here, after the
            // PlatformCulture step.
            ApplicationContext.HashObjectMap(6);
            // Returns the helper's integer result unchanged, whether or not a transaction is
            // active.
            if (transaction == null) { return DataHelper.ExecuteNonQueryWithParams(connection, cmdType, cmdText, cmdParameters); }
            return DataHelper.ExecuteTransactionNonQueryWithParams(transaction, cmdType, cmdText, cmdParameters);
        }
        protected override Task<int> ExecuteNonQueryAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            // Runs the same steps as ExecuteNonQuery on a thread-pool thread, passing its own
            // resource strings to PlatformCulture. The delegate reads the transaction field only
            // when the task runs, not when this method is called.
            return Task.Run(delegate() {
                if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20066)); }
                if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20116)); }
                ApplicationContext.HashObjectMap(6);
                // A transaction begun or ended between the call and the task's start decides which
                // branch is taken here.
                if (transaction == null) { return DataHelper.ExecuteNonQueryWithParams(connection, cmdType, cmdText, cmdParameters); }
                return DataHelper.ExecuteTransactionNonQueryWithParams(transaction, cmdType, cmdText, cmdParameters);
            });
        }
        /// <summary>
        /// Has the same routing as ExecuteNonQuery, but returns an IDataReader from the helper, so
        /// the caller is left holding the reader.
        /// </summary>
        protected override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14866)); }
            if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14902)); }
            ApplicationContext.HashObjectMap(6);
            // Inside a transaction the reader comes from the transaction helper, which ties it to
            // the transaction that TransactionCommit or TransactionRollBack will end.
            if (transaction == null) { return DataHelper.ExecuteReaderWithParams(connection, cmdType, cmdText, cmdParameters); }
            return DataHelper.ExecuteTransactionReaderWithParams(transaction, cmdType, cmdText, cmdParameters);
        }
        /// <summary>
        /// Async form of ExecuteReader. The branch is chosen inside Task.Run from the transaction
        /// field as it stands at run time.
        /// </summary>
        protected override Task<IDataReader> ExecuteReaderAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            return Task.Run(delegate() {
                if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20164)); }
                if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20210)); }
                ApplicationContext.HashObjectMap(6);
                if (transaction == null) { return DataHelper.ExecuteReaderWithParams(connection, cmdType, cmdText, cmdParameters); }
                return DataHelper.ExecuteTransactionReaderWithParams(transaction, cmdType, cmdText, cmdParameters);
            });
        }
        /// <summary>
        /// Returns whatever single value the scalar helper yields, as an object, for the caller to
        /// cast.
        /// </summary>
        protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14936)); }
            if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14972)); }
            ApplicationContext.HashObjectMap(6);
            if (transaction == null) { return DataHelper.ExecuteScalarWithParams(connection, cmdType, cmdText, cmdParameters); }
            return DataHelper.ExecuteTransactionScalarWithParams(transaction, cmdType, cmdText, cmdParameters);
        }
        /// <summary>
        /// Async form of ExecuteScalar, with its own resource strings and the same
        /// connection-or-transaction choice made at run time.
        /// </summary>
        protected override Task<object> ExecuteScalarAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            return Task.Run(delegate() {
                if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20254)); }
                if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20300)); }
                ApplicationContext.HashObjectMap(6);
                if (transaction == null) { return DataHelper.ExecuteScalarWithParams(connection, cmdType, cmdText, cmdParameters); }
                return DataHelper.ExecuteTransactionScalarWithParams(transaction, cmdType, cmdText, cmdParameters);
            });
        }
        /// <summary>
        /// Returns nothing. The results go into the caller's DataSet under tableName, so the caller
        /// owns ds and sees the filled table after the call.
        /// </summary>
        protected override void ExecuteDataset(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters) {
            if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15006)); }
            if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15044)); }
            ApplicationContext.HashObjectMap(6);
            // Both branches fill the same ds and tableName. Only the helper changes, by whether a
            // transaction is active.
            if (transaction == null) { DataHelper.FillDataSetFull(connection, cmdType, cmdText, ds, tableName, cmdParameters); }
            else { DataHelper.FillTransactionDataSetFull(transaction, cmdType, cmdText, ds, tableName, cmdParameters); }
        }
        /// <summary>
        /// Fills ds on a thread-pool thread. The caller should await the task before reading ds.
        /// </summary>
        protected override Task ExecuteDatasetAsync(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters) {
            return Task.Run(delegate() {
                if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20344)); }
                if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20392)); }
                ApplicationContext.HashObjectMap(6);
                if (transaction == null) { DataHelper.FillDataSetFull(connection, cmdType, cmdText, ds, tableName, cmdParameters); }
                else { DataHelper.FillTransactionDataSetFull(transaction, cmdType, cmdText, ds, tableName, cmdParameters); }
            });
        }
        /// <summary>
        /// Maps results to a sequence of T through QueryListWithParams. The array is named Params
        /// here, but it is passed on just as cmdParameters is elsewhere.
        /// </summary>
        protected override IEnumerable<T> Execute<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params) {
            if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15080)); }
            if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15110)); }
            ApplicationContext.HashObjectMap(6);
            // Chooses the list helper for the transaction or the connection, matching the pattern
            // of every other execute method.
            if (transaction == null) { return DataHelper.QueryListWithParams<T>(connection, cmdType, cmdText, Params); }
            return DataHelper.QueryTransactionListWithParams<T>(transaction, cmdType, cmdText, Params);
        }
        /// <summary>
        /// Async form of Execute&lt;T&gt;. The sequence returned by the helper becomes the task
        /// result as it is.
        /// </summary>
        protected override Task<IEnumerable<T>> ExecuteAsync<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params) {
            return Task.Run(delegate() {
                if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20438)); }
                if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20478)); }
                ApplicationContext.HashObjectMap(6);
                if (transaction == null) { return DataHelper.QueryListWithParams<T>(connection, cmdType, cmdText, Params); }
                return DataHelper.QueryTransactionListWithParams<T>(transaction, cmdType, cmdText, Params);
            });
        }
        /// <summary>
        /// Uses ExecuteCommandNonQueryWithParams, a different DataHelper routine from the one
        /// ExecuteNonQuery uses, and has its own resource strings. The integer result comes
        /// straight from that helper.
        /// </summary>
        protected override int Execute(CommandType cmdType, string cmdText, params IDataParameter[] Params) {
            if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15138)); }
            if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(15162)); }
            ApplicationContext.HashObjectMap(6);
            if (transaction == null) { return DataHelper.ExecuteCommandNonQueryWithParams(connection, cmdType, cmdText, Params); }
            return DataHelper.ExecuteTransactionCommandNonQueryWithParams(transaction, cmdType, cmdText, Params);
        }
        /// <summary>
        /// Async form of Execute, the last of the paired members. Like the others, it reads the
        /// transaction field inside the task.
        /// </summary>
        protected override Task<int> ExecuteAsync(CommandType cmdType, string cmdText, params IDataParameter[] Params) {
            return Task.Run(delegate() {
                if (cmdType == CommandType.Text) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20516)); }
                if (cmdType == CommandType.StoredProcedure) { ApplicationContext.PlatformCulture(ResourceStrings.GetString(14642), ResourceStrings.GetString(15250), ApplicationContext.TypeId.Method, ResourceStrings.GetString(20550)); }
                ApplicationContext.HashObjectMap(6);
                // The same transaction field decides the helper here as in every member above, so
                // all commands between TransactionBegin and commit or rollback share one
                // transaction.
                if (transaction == null) { return DataHelper.ExecuteCommandNonQueryWithParams(connection, cmdType, cmdText, Params); }
                return DataHelper.ExecuteTransactionCommandNonQueryWithParams(transaction, cmdType, cmdText, Params);
            });
        }
    }
}
