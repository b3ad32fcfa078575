using System;
using System.Data;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Threading.Tasks;
namespace OleDbProvider
{
    #pragma warning disable 1591
    /// <summary>
    /// A class for common OleDB database operations
    /// </summary>
    internal sealed class OleDbDatabase : C57bY5ay7fI5S1Xeu7.DatabaseBase
    {
        /// <summary>
        /// Set only by code outside this file; the ConnectionString getter returns it unchanged,
        /// including null.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Shared by every call on this instance. TransactionBegin opens it and TransactionCommit
        /// and TransactionRollBack close it, so its state follows the transaction methods.
        /// </summary>
        private OleDbConnection connection;
        /// <summary>
        /// Non-null only between TransactionBegin and a commit or rollback. Every query method
        /// checks it to pick the connection overload or the transaction overload.
        /// </summary>
        private OleDbTransaction transaction;
        /// <summary>
        /// Gets the Database Type
        /// </summary>
        /// <value>The database engine type - OleDb</value>
        public override DorleRen.Framework.QueryEngine.DatabaseType DatabaseType
        {
            // NoInlining keeps this getter a real call, so the member keeps its own stack frame
            // and is not folded into callers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return DorleRen.Framework.QueryEngine.DatabaseType.OleDb; }
        }
        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public override string ConnectionString
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.connectionString; }
        }
        #region Parameter Creator
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataParameter lM80JMER1s(string parameterName, DbType dbType, int size, ParameterDirection direction, object value)
        {
            // Parameters are built through the transaction while one is active, so they come from
            // the same source as the commands that will use them.
            if (this.transaction == null)
                return rfrqHXIAXyhlFg9iwK.OleDbApi.CGolLu7OpG(this.connection, parameterName, dbType, size, direction, value);

            return rfrqHXIAXyhlFg9iwK.OleDbApi.hvSlWZ15Be(this.transaction, parameterName, dbType, size, direction, value);
        }
        #endregion
        #region Transaction Methods
        /// <summary>
        /// Initializes a Transaction state of the current object. This method should be used in conjunction with the Transaction commit and rollback methods
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionBegin()
        {
            // The connection is opened before the duplicate-transaction check, so a second
            // TransactionBegin while one is active still leaves the connection open.
            if (this.connection.State.Equals(ConnectionState.Closed))
                this.connection.Open();
            // Only one transaction may be active at a time. A second call logs a notice and
            // returns, keeping the existing transaction. It does not throw, so callers cannot tell
            // from the return that no new transaction was started.
            if (this.transaction != null)
            {
                System.Base.ApplicationContext.PlatformCulture( @"DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, @"Processing Transaction request - A database transaction is in progress. Commit or rollback the active transaction to begin a new Transaction");
                return;
            }
            // BeginTransaction needs an open connection, which the first check ensures. From here
            // until commit or rollback, every command goes through this transaction.
            this.transaction = this.connection.BeginTransaction();
        }
        /// <summary>
        /// Commits the Transacted commands to the database
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionCommit()
        {
            // Commit runs before the connection is closed, because closing first would end the
            // transaction without committing it. With no active transaction this step is skipped.
            try
            {
                if (this.transaction != null)
                    this.transaction.Commit();
            }
            finally
            {
                // The connection is closed even when no transaction was active, so calling commit at
                // any time leaves the connection closed.
                if (this.connection.State != ConnectionState.Closed)
                    this.connection.Close();
                // The field is cleared after commit and close, so a later TransactionBegin can start a
                // new transaction. If Commit throws, the connection is still closed and the field
                // still cleared before the exception propagates.
                this.transaction = null;
            }
        }
        /// <summary>
        /// Rollsback the Transacted commands to the database
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionRollBack()
        {
            // Rollback runs before the connection is closed, for the same reason as in
            // TransactionCommit. With no active transaction only the close below happens.
            try
            {
                if (this.transaction != null)
                    this.transaction.Rollback();
            }
            finally
            {
                // The connection is closed whether or not a transaction was active.
                if (this.connection.State != ConnectionState.Closed)
                    this.connection.Close();
                // The field is cleared so the next TransactionBegin does not report a transaction in
                // progress. If Rollback throws, the connection is still closed and the field still
                // cleared before the exception propagates.
                this.transaction = null;
            }
        }
        #endregion
        #region SqlCommand Methods
        /// <summary>
        /// Executes a SQL statement against the Connection object of a .Net data provider, and returns the number of rows affected.
        /// </summary>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="cmdParameters">The parameters of the Command being Executed</param>
        /// <returns>The number of rows affected during this request</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // These notices are informational only. Execution continues for every command type,
            // and CommandType.TableDirect logs nothing.
            if(cmdType == CommandType.StoredProcedure)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler","Query Info",System.Base.ApplicationContext.TypeId.Method,"You are attempting to insert an SP, however the connection string you are using, " + "does not appear to belong to an SP prone database");
            if (cmdType == CommandType.Text)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler","Query Info",System.Base.ApplicationContext.TypeId.Method,"You are attempting to insert a ClearText Based Query, This is segregated for a " + "protected database, Please check on the Query Type to Insert an SP");
            // Called before every command in this class with the same argument.
            System.Base.ApplicationContext.HashObjectMap(5);
            // With no active transaction the command runs on the shared connection. The connection
            // overload of OleDbApi handles the connection state for this path.
            if (this.transaction == null)
                return rfrqHXIAXyhlFg9iwK.OleDbApi.qMAlAv3egf(this.connection, cmdType, cmdText, cmdParameters);

            // While a transaction is active the command is enlisted in it, so its changes take
            // effect only on commit.
            return rfrqHXIAXyhlFg9iwK.OleDbApi.a6YlcL0GuF(this.transaction, cmdType, cmdText, cmdParameters);
        }
        /// <summary>
        /// Executes a SQL statement against the Connection object of a .Net data provider, and returns the number of rows affected.
        /// </summary>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="cmdParameters">The parameters of the Command being Executed</param>
        /// <returns>The number of rows affected during this request</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<int> ExecuteNonQueryAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // The lambda reads this.transaction and this.connection when the task runs, not when
            // this method is called. A commit, rollback or begin made in between changes which
            // overload is used.
            return Task.Run(() =>
            {
                // The notices are logged on the worker thread, after this method has already
                // returned the task.
                if (cmdType == CommandType.StoredProcedure)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to query an SP using Async, however the connection string you are using, does not " + "appear to belong to an SP prone database");
                if (cmdType == CommandType.Text)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to query a ClearText Based Query using Async, This is segregated for a " + "protected database, Please check on the Query Type to Insert an SP");
                System.Base.ApplicationContext.HashObjectMap(5);
                // Same transaction routing as the synchronous version, with the check inverted.
                // The result is identical.
                if (transaction != null)
                    return rfrqHXIAXyhlFg9iwK.OleDbApi.a6YlcL0GuF(transaction, cmdType, cmdText, cmdParameters);

                return rfrqHXIAXyhlFg9iwK.OleDbApi.qMAlAv3egf(connection, cmdType, cmdText, cmdParameters);
            });
        }
        /// <summary>
        /// Executes a SQL statement against the connection and returns an OleDbDataReader
        /// </summary>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="cmdParameters">The parameters of the Command being Executed</param>
        /// <returns>OleDbDataReader reader containing the results of the command request</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // The notices do not stop execution. TableDirect logs nothing.
            if (cmdType == CommandType.StoredProcedure)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to open a reader for an SP, however the connection string you are using, does not " + "appear to belong to an SP prone database");
            if (cmdType == CommandType.Text)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to open a reader for a ClearText Based Query, This is segregated for a " + "protected database, Please check on the Query Type to Insert an SP");
            System.Base.ApplicationContext.HashObjectMap(5);

            // Without a transaction the reader runs on the shared connection. The caller owns the
            // returned reader and must dispose of it.
            if (this.transaction == null)
                return rfrqHXIAXyhlFg9iwK.OleDbApi.HCDlRa7GJR(this.connection, cmdType, cmdText, cmdParameters);

            //If there is a Transaction in progress, assign the Reader to the Transaction
            return rfrqHXIAXyhlFg9iwK.OleDbApi.miHlgis4eT(this.transaction, cmdType, cmdText, cmdParameters);
        }
        /// <summary>
        /// Executes a SQL statement against the connection and returns an OleDbDataReader
        /// </summary>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="cmdParameters">The parameters of the Command being Executed</param>
        /// <returns>OleDbDataReader reader containing the results of the command request</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<IDataReader> ExecuteReaderAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Connection and transaction are read at run time, as in ExecuteNonQueryAsync.
            return Task.Run(() =>
            {
                if (cmdType == CommandType.StoredProcedure)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to open a reader for an SP, however the connection string you are using, does not " + "appear to belong to an SP prone database");
                if (cmdType == CommandType.Text)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to open a reader for a ClearText Based Query, This is segregated for a " + "protected database, Please check on the Query Type to Insert an SP");
                System.Base.ApplicationContext.HashObjectMap(5);

                // A reader opened inside a transaction stays tied to it. Committing or rolling
                // back closes the connection under the reader.
                if (transaction != null)
                    return rfrqHXIAXyhlFg9iwK.OleDbApi.miHlgis4eT(transaction, cmdType, cmdText, cmdParameters);

                return rfrqHXIAXyhlFg9iwK.OleDbApi.HCDlRa7GJR(connection, cmdType, cmdText, cmdParameters);
            });
        }
        /// <summary>
        /// Executes the query, and returns the first column of the first row in the result set returned by the query. Extra columns or rows are ignored.
        /// </summary>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="cmdParameters">The parameters of the Command being Executed</param>
        /// <returns>object - result of the query</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // The notice wording matches ExecuteNonQuery. It is logged the same way for a scalar
            // query.
            if (cmdType == CommandType.StoredProcedure)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to insert an SP, however the connection string you are using, " + "does not appear to belong to an SP prone database");
            if (cmdType == CommandType.Text)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to insert a ClearText Based Query, This is segregated for a " + "protected database, Please check on the Query Type to Insert an SP");
            System.Base.ApplicationContext.HashObjectMap(5);
            // Returns whatever the OleDbApi call yields for the first cell, which may be null or
            // DBNull when there are no rows.
            if (this.transaction == null)
                return rfrqHXIAXyhlFg9iwK.OleDbApi.Sr0loSsRc7(this.connection, cmdType, cmdText, cmdParameters);

            return rfrqHXIAXyhlFg9iwK.OleDbApi.Y7tlu30q3a(this.transaction, cmdType, cmdText, cmdParameters);
        }
        /// <summary>
        /// Executes the query, and returns the first column of the first row in the result set returned by the query. Extra columns or rows are ignored.
        /// </summary>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="cmdParameters">The parameters of the Command being Executed</param>
        /// <returns>object - result of the query</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<object> ExecuteScalarAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // The notices, routing and field reads all happen on the worker thread.
            return Task.Run(() =>
            {
                if (cmdType == CommandType.StoredProcedure)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to insert an SP, however the connection string you are using, " + "does not appear to belong to an SP prone database");
                if (cmdType == CommandType.Text)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to insert a ClearText Based Query, This is segregated for a " + "protected database, Please check on the Query Type to Insert an SP");
                System.Base.ApplicationContext.HashObjectMap(5);

                // Transaction routing matches ExecuteScalar.
                if (transaction != null)
                    return rfrqHXIAXyhlFg9iwK.OleDbApi.Y7tlu30q3a(transaction, cmdType, cmdText, cmdParameters);

                return rfrqHXIAXyhlFg9iwK.OleDbApi.Sr0loSsRc7(connection, cmdType, cmdText, cmdParameters);
            });
        }
        /// <summary>
        /// Fills the DataTabe with the dataset upon performing the query with the db
        /// </summary>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="ds">DataSet which is to be filled with the data from the query</param>
        /// <param name="TableName">Name upon which the table is to be built</param>
        /// <param name="cmdParameters">The parameters of the Command being Executed</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void FillDataSet(CommandType cmdType, string cmdText, DataSet ds, string TableName, params IDataParameter[] cmdParameters)
        {
            // The fill adds rows to ds under TableName. The caller supplies and owns the DataSet.
            if (cmdType == CommandType.StoredProcedure)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to insert an SP, however the connection string you are using, " + "does not appear to belong to an SP prone database");
            if (cmdType == CommandType.Text)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to insert a ClearText Based Query, This is segregated for a " + "protected database, Please check on the Query Type to Insert an SP");
            System.Base.ApplicationContext.HashObjectMap(5);
            // Without a transaction the fill uses the shared connection. Otherwise the fill runs
            // inside the transaction.
            if (this.transaction == null)
                rfrqHXIAXyhlFg9iwK.OleDbApi.Lsmly3Z6He(this.connection, cmdType, cmdText, ds, TableName, cmdParameters);
            else
                rfrqHXIAXyhlFg9iwK.OleDbApi.WCxlH6vYvL(this.transaction, cmdType, cmdText, ds, TableName, cmdParameters);
        }
        /// <summary>
        /// Fills the DataTabe with the dataset upon performing the query with the db
        /// </summary>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="ds">DataSet which is to be filled with the data from the query</param>
        /// <param name="TableName">Name upon which the table is to be built</param>
        /// <param name="cmdParameters">The parameters of the Command being Executed</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task FillDataSetAsync(CommandType cmdType, string cmdText, DataSet ds, string TableName, params IDataParameter[] cmdParameters)
        {
            // The DataSet is filled on a worker thread. The caller should not read or change ds
            // until the task completes.
            return Task.Run(() =>
            {
                if (cmdType == CommandType.StoredProcedure)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to insert an SP, however the connection string you are using, " + "does not appear to belong to an SP prone database");
                if (cmdType == CommandType.Text)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to insert a ClearText Based Query, This is segregated for a " + "protected database, Please check on the Query Type to Insert an SP");
                System.Base.ApplicationContext.HashObjectMap(5);

                // Transaction routing matches FillDataSet.
                if (transaction != null)
                    rfrqHXIAXyhlFg9iwK.OleDbApi.WCxlH6vYvL(transaction, cmdType, cmdText, ds, TableName, cmdParameters);
                else
                    rfrqHXIAXyhlFg9iwK.OleDbApi.Lsmly3Z6He(connection, cmdType, cmdText, ds, TableName, cmdParameters);
            });
        }
        /// <summary>
        /// Method responsible for the mapping of a query to an Entity
        /// </summary>
        /// <typeparam name="T">Type of the Entity</typeparam>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="Params">The parameters of the Command being Executed</param>
        /// <returns>Returns a list of the entity specified using the command. Command is given precence over Entity DB Mapping</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IEnumerable<T> ExecuteCount<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            // This generic overload returns a sequence of T, not a count. Its notice texts differ
            // from the int overload's.
            if (cmdType == CommandType.StoredProcedure)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, @"You are attempting to query an SP however the connection string you are using, does not appear to belong to an SP prone database");
            if (cmdType == CommandType.Text)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, @"You are attempting to open a reader for a ClearText Based Query, This is segregated for a protected database, Please check on the Query Type to Insert an SP");

            System.Base.ApplicationContext.HashObjectMap(5);
            // Without a transaction the mapping uses the shared connection. With one, it runs
            // inside the transaction.
            if (this.transaction == null)
                return rfrqHXIAXyhlFg9iwK.OleDbApi.ku49p26oap<T>(this.connection, cmdType, cmdText, Params);
            //If there is a Transaction in progress, assign the Reader to the Transaction
            return rfrqHXIAXyhlFg9iwK.OleDbApi.vC999sHgsb<T>(this.transaction, cmdType, cmdText, Params);
        }
        /// <summary>
        /// Method responsible for the mapping of a query to an Entity
        /// </summary>
        /// <typeparam name="T">Type of the Entity</typeparam>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="Params">The parameters of the Command being Executed</param>
        /// <returns>Returns a list of the entity specified using the command. Command is given precence over Entity DB Mapping</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<IEnumerable<T>> ExecuteCountAsync<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            // The mapping runs on a worker thread and reads the transaction field at run time.
            return Task.Run(() =>
            {
                if (cmdType == CommandType.StoredProcedure)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, @"You are attempting to query an SP however the connection string you are using, does not appear to belong to an SP prone database");
                if (cmdType == CommandType.Text)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, @"You are attempting to open a reader for a ClearText Based Query, This is segregated for a protected database, Please check on the Query Type to Insert an SP");

                System.Base.ApplicationContext.HashObjectMap(5);
                // Transaction routing matches the synchronous generic overload.
                if (transaction != null)
                    return rfrqHXIAXyhlFg9iwK.OleDbApi.vC999sHgsb<T>(transaction, cmdType, cmdText, Params);

                return rfrqHXIAXyhlFg9iwK.OleDbApi.ku49p26oap<T>(connection, cmdType, cmdText, Params);
            });
        }
        /// <summary>
        /// Executes a SQL statement against the Connection object of a .Net data provider, and returns the number of rows affected.
        /// </summary>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="Params">The parameters of the Command being Executed</param>
        /// <returns>The number of rows affected during this request</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int ExecuteCount(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            // This overload returns an int. Its notices match ExecuteNonQuery.
            if (cmdType == CommandType.StoredProcedure)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to insert an SP, however the connection string you are using, " + "does not appear to belong to an SP prone database");
            if (cmdType == CommandType.Text)
                System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to insert a ClearText Based Query, This is segregated for a " + "protected database, Please check on the Query Type to Insert an SP");
            System.Base.ApplicationContext.HashObjectMap(5);

            // Without a transaction the count runs on the shared connection. With one, it runs
            // inside the transaction.
            if (this.transaction == null)
                return rfrqHXIAXyhlFg9iwK.OleDbApi.PFi9SqoS2x(this.connection, cmdType, cmdText, Params);

            return rfrqHXIAXyhlFg9iwK.OleDbApi.Gn69rPtV4t(this.transaction, cmdType, cmdText, Params);
        }
        /// <summary>
        /// Executes a SQL statement against the Connection object of a .Net data provider, and returns the number of rows affected.
        /// </summary>
        /// <param name="cmdType">CommandType Type of the query to be Executed</param>
        /// <param name="cmdText">cmdText SQL statement or the name of the stored procedure</param>
        /// <param name="Params">The parameters of the Command being Executed</param>
        /// <returns>The number of rows affected during this request</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<int> ExecuteCountAsync(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            // The notice texts here match ExecuteNonQueryAsync, not the synchronous ExecuteCount.
            return Task.Run(() =>
            {
                if (cmdType == CommandType.StoredProcedure)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to query an SP using Async, however the connection string you are using, does not " + "appear to belong to an SP prone database");
                if (cmdType == CommandType.Text)
                    System.Base.ApplicationContext.PlatformCulture("DatabaseHandler", "Query Info", System.Base.ApplicationContext.TypeId.Method, "You are attempting to query a ClearText Based Query using Async, This is segregated for a " + "protected database, Please check on the Query Type to Insert an SP");
                System.Base.ApplicationContext.HashObjectMap(5);

                // Transaction routing matches ExecuteCount.
                if (transaction != null)
                    return rfrqHXIAXyhlFg9iwK.OleDbApi.Gn69rPtV4t(transaction, cmdType, cmdText, Params);

                return rfrqHXIAXyhlFg9iwK.OleDbApi.PFi9SqoS2x(connection, cmdType, cmdText, Params);
            });
        }
        #endregion
    }
    #pragma warning restore 1591
}
