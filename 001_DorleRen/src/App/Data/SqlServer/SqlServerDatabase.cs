using System;
using System.Collections.Generic;
using System.Base;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

using DorleRen.Framework.QueryEngine;

using DataAccess;

namespace App.Data.SqlServer {
    /// <summary>
    /// Default Microsoft SQL Server Client
    /// </summary>
    internal sealed class SqlServerDatabase : DataAccessClient.BaseClient {

        private string _connectionString;

        private SqlConnection _connection;

        private SqlTransaction _transaction;

        /// <summary>
        /// Gets the Database Type used for the Client
        /// </summary>
        public override DatabaseType DatabaseType {

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return DatabaseType.SQLServer;
            }
        }

        /// <summary>
        /// Returns the Connection string to connect to a Microsoft SQL Server
        /// </summary>
        public override string ConnectionString {

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return _connectionString;
            }
        }

        /// <summary>
        /// An overridden method to Create a parameter object to pass into a method.
        /// </summary>
        /// <param name="parameterName"> string: name of the parameter to set</param>
        /// <param name="type">System.Data.DbType: structure to declare the type of data being passed into the method</param>
        /// <param name="size"> int: value representing the maximum length of the data</param>
        /// <param name="direction"> System.Data.ParameterDirection: explains to the database whether the parameter it accepts
        /// or returns or a little bit of both</param>
        /// <param name="value"> any value to stored in the paramter</param>
        /// <returns> Returns an IDataParameter object</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataParameter BuildParameter(string parameterName, DbType type, int size, ParameterDirection direction, object value) {
            // Parameters are built against the open transaction when there is one and against the
            // plain connection otherwise. A parameter built before TransactionBegin is therefore
            // created from the connection, not from the transaction started later.
            if(_transaction==null)
                return (IDataParameter)DbHelper.CreateParameter(_connection, parameterName, type, size, direction, value);
            else
                return (IDataParameter)DbHelper.CreateParameter(_transaction, parameterName, type, size, direction, value);
        }

        /// <summary>
        /// An overridden method to begin a database transaction.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionBegin() {
            // The call is traced before the connection is touched, so the trace entry is written
            // even if opening the connection or starting the transaction throws.
            ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14088));

            // The connection is opened only when its state is not Open. A connection that is
            // already open is reused as is, so calling this twice does not open it twice.
            if(!_connection.State.Equals(ConnectionState.Open))
                _connection.Open();

            // Only one transaction is held at a time. A second TransactionBegin while one is
            // pending keeps the existing transaction, so later work joins it and one commit or
            // rollback ends all of it.
            if(_transaction==null)
                _transaction=_connection.BeginTransaction();
        }

        /// <summary>
        /// An overridden method to comit a database transaction
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionCommit() {
            // With no pending transaction, the commit step is skipped and only the connection is
            // closed, so calling this without TransactionBegin does not throw here.
            if(_transaction!=null) {
                try {
                    _transaction.Commit();
                } finally {
                    // Clearing the field after the commit, even a failed one, sends every later
                    // call back to the plain-connection branch. Without this, later calls would
                    // use a transaction that has already completed.
                    _transaction=null;
                }
            }

            // The connection is closed after every commit, whether or not a transaction was
            // pending. The next TransactionBegin must reopen it.
            if(!_connection.State.Equals(ConnectionState.Closed))
                _connection.Close();
        }

        /// <summary>
        /// An overridden method to roll back a database transaction
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void TransactionRollBack() {
            // This mirrors TransactionCommit. With no pending transaction, only the connection is
            // closed.
            if(_transaction!=null) {
                try {
                    _transaction.Rollback();
                } finally {
                    // Clearing the field after the rollback, even a failed one, makes later
                    // commands run outside any transaction.
                    _transaction=null;
                }
            }

            // The connection is closed after every rollback, so a new transaction needs a fresh
            // TransactionBegin.
            if(!_connection.State.Equals(ConnectionState.Closed))
                _connection.Close();
        }

        /// <summary>
        /// An overridden method that performs an ADO.NET "ExecuteNonQuery" Task against the database
        /// </summary>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="cmdParameters">The cmd params.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int RunNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            // Only Text and StoredProcedure commands get a trace entry. Any other CommandType
            // still runs below, but nothing is traced for it.
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14124));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14164));

            // This runs for every command type, after the trace and before the database call.
            ApplicationContext.HashObjectMap(7);

            // The same transaction check routes every Run method. While a transaction is pending,
            // the command runs inside it; otherwise it runs on the plain connection.
            if(_transaction==null)
                return DbHelper.SubmitChanges(_connection, cmdType, cmdText, cmdParameters);
            else
                return DbHelper.SubmitChanges(_transaction, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// An overridden method that asynchronously performs an ADO.NET "ExecuteNonQuery" Task against the database
        /// </summary>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="cmdParameters">The cmd params.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<int> RunNonQueryAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            // The work runs on a background task. Inside it, _transaction is read when the task
            // executes, not when this method is called. A commit or rollback made in between
            // therefore moves the command outside the transaction.
            return Task.Factory.StartNew(() => {
                // The trace keys here differ from the synchronous RunNonQuery, so the two paths
                // can be told apart in the trace.
                if(cmdType==CommandType.Text)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19370));
                if(cmdType==CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19420));

                ApplicationContext.HashObjectMap(7);

                // _connection and _transaction are shared with the calling thread, so this task
                // can touch them while other calls use them too.
                if(_transaction==null)
                    return DbHelper.SubmitChanges(_connection, cmdType, cmdText, cmdParameters);
                else
                    return DbHelper.SubmitChanges(_transaction, cmdType, cmdText, cmdParameters);
            });
        }

        /// <summary>
        /// An overridden method that performs an ADO.NET "ExecuteReader" Task against the database
        /// </summary>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="cmdParameters">The cmd params.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataReader RunReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            // Only Text and StoredProcedure commands are traced. Other command types still run
            // without a trace entry.
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14202));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14238));

            ApplicationContext.HashObjectMap(7);

            // The returned reader comes from the same connection or transaction. A commit or
            // rollback closes the connection, so the reader has to be consumed before either is
            // called.
            if(_transaction==null)
                return DbHelper.SubmitQuery(_connection, cmdType, cmdText, cmdParameters);
            else
                return DbHelper.SubmitQuery(_transaction, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// An overridden method that asynchronously performs an ADO.NET "ExecuteReader" Task against the database
        /// </summary>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="cmdParameters">The cmd params.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<IDataReader> RunReaderAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            // The transaction is checked when the task runs, not when it is scheduled. The reader
            // it returns depends on the connection staying open until it has been read.
            return Task.Factory.StartNew(() => {
                if(cmdType==CommandType.Text)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19468));
                if(cmdType==CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19514));

                ApplicationContext.HashObjectMap(7);

                if(_transaction==null)
                    return DbHelper.SubmitQuery(_connection, cmdType, cmdText, cmdParameters);
                else
                    return DbHelper.SubmitQuery(_transaction, cmdType, cmdText, cmdParameters);
            });
        }

        /// <summary>
        /// An overridden method that performs an ADO.NET "ExecuteScalar" Task against the database
        /// </summary>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="cmdParameters">The cmd params.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override object RunScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            // Only Text and StoredProcedure commands are traced here. Other command types still
            // run.
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14272));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14308));

            ApplicationContext.HashObjectMap(7);

            // The scalar runs inside the pending transaction when there is one, so it sees that
            // transaction's uncommitted changes.
            if(_transaction==null)
                return DbHelper.SubmitScalar(_connection, cmdType, cmdText, cmdParameters);
            else
                return DbHelper.SubmitScalar(_transaction, cmdType, cmdText, cmdParameters);
        }

        /// <summary>
        /// An overridden method that asynchronously performs an ADO.NET "ExecuteScalar" Task against the database
        /// </summary>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="cmdParameters">The cmd params.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<object> RunScalarAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) {
            // The background task reads _transaction when it executes, so the connection it uses
            // depends on the transaction state at that moment.
            return Task.Factory.StartNew(() => {
                if(cmdType==CommandType.Text)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19558));
                if(cmdType==CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19604));

                ApplicationContext.HashObjectMap(7);

                if(_transaction==null)
                    return DbHelper.SubmitScalar(_connection, cmdType, cmdText, cmdParameters);
                else
                    return DbHelper.SubmitScalar(_transaction, cmdType, cmdText, cmdParameters);
            });
        }

        /// <summary>
        /// An overridden method that performs an ADO.NET "SqlDataAdapter" Task against the database
        /// </summary>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="ds">The data set to fill.</param>
        /// <param name="tableName">Name the name of the table to populate</param>
        /// <param name="cmdParameters">The cmd params.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void RunDataset(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters) {
            // Only Text and StoredProcedure commands get a trace entry before the fill.
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14342));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14380));

            ApplicationContext.HashObjectMap(7);

            // The fill writes into the caller's data set under tableName. Nothing is returned, so
            // the result is only visible through ds.
            if(_transaction==null) {
                DbHelper.SubmitAdapter(_connection, cmdType, cmdText, ds, tableName, cmdParameters);
                // This return only leaves the non-transaction branch early. Both branches end the
                // method either way.
                return;
            } else
                DbHelper.SubmitAdapter(_transaction, cmdType, cmdText, ds, tableName, cmdParameters);
        }

        /// <summary>
        /// An overridden method that asynchronously performs an ADO.NET "SqlDataAdapter" Task against the database
        /// </summary>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="ds">The data set to fill.</param>
        /// <param name="tableName">Name the name of the table to populate</param>
        /// <param name="cmdParameters">The cmd params.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task RunDatasetAsync(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters) {
            // The data set is filled on a background thread. The caller should not read or change
            // ds until the returned task has completed.
            return Task.Factory.StartNew(() => {
                if(cmdType==CommandType.Text)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19648));
                if(cmdType==CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19696));

                ApplicationContext.HashObjectMap(7);

                // The transaction is checked when the task runs, as in the other asynchronous
                // methods.
                if(_transaction==null) {
                    DbHelper.SubmitAdapter(_connection, cmdType, cmdText, ds, tableName, cmdParameters);
                    return;
                } else
                    DbHelper.SubmitAdapter(_transaction, cmdType, cmdText, ds, tableName, cmdParameters);
            });
        }

        /// <summary>
        /// An overridden method that performs an ADO.NET "ExecuteObjectReader" Task against the database and maps
        /// the results to an Enumerable list of the passed Type.
        /// </summary>
        /// <typeparam name="T">Name of the type object to Enumerate</typeparam>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="Params">The cmd params.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IEnumerable<T> RunCommand<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params) {
            // Only Text and StoredProcedure commands are traced before the mapping query.
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14416));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14446));

            ApplicationContext.HashObjectMap(7);

            // The mapped sequence comes straight from DbHelper.QueryObjects and is returned as
            // given.
            if(_transaction==null)
                return DbHelper.QueryObjects<T>(_connection, cmdType, cmdText, Params);
            else
                return DbHelper.QueryObjects<T>(_transaction, cmdType, cmdText, Params);
        }

        /// <summary>
        /// An overridden method that asynchronously performs an ADO.NET "ExecuteObjectReader" Task against the database and maps
        /// the results to an Enumerable list of the passed Type.
        /// </summary>
        /// <typeparam name="T">Name of the type object to Enumerate</typeparam>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="Params">The cmd params.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<IEnumerable<T>> RunCommandAsync<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params) {
            // The mapping query runs on a background task. It uses whichever transaction is
            // pending when the task executes.
            return Task.Factory.StartNew(() => {
                if(cmdType==CommandType.Text)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19742));
                if(cmdType==CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19782));

                ApplicationContext.HashObjectMap(7);

                if(_transaction==null)
                    return DbHelper.QueryObjects<T>(_connection, cmdType, cmdText, Params);
                else
                    return DbHelper.QueryObjects<T>(_transaction, cmdType, cmdText, Params);
            });
        }

        /// <summary>
        /// An overridden method that performs an ADO.NET "ExecuteNonQuery" Task against the database.
        /// This overridden method returns the result as an integer to represent the number of affected rows.
        /// </summary>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="Params">The cmd params.</param>
        /// <returns> Returns an integer representing the number of rows affected</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int RunCommand(CommandType cmdType, string cmdText, params IDataParameter[] Params) {
            // This overload runs the command for its affected-row count. Only Text and
            // StoredProcedure commands are traced.
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14474));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(14498));

            ApplicationContext.HashObjectMap(7);

            // The affected-row count comes from DbHelper.SubmitCommand on the transaction when one
            // is pending, and on the plain connection otherwise.
            if(_transaction==null)
                return DbHelper.SubmitCommand(_connection, cmdType, cmdText, Params);
            else
                return DbHelper.SubmitCommand(_transaction, cmdType, cmdText, Params);
        }

        /// <summary>
        /// An overridden method that asynchronously performs an ADO.NET "ExecuteNonQuery" Task against the database.
        /// This overridden method asynchronously returns the result as an integer to represent the number of affected rows.
        /// </summary>
        /// <param name="cmdType">Indicates what type of Sql Command is executed, Query or Stored Procedure</param>
        /// <param name="cmdText">The command text.</param>
        /// <param name="Params">The cmd params.</param>
        /// <returns> Returns an integer representing the number of rows affected</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Task<int> RunCommandAsync(CommandType cmdType, string cmdText, params IDataParameter[] Params) {
            // The task reads _transaction when it runs, so a commit or rollback before then sends
            // the command outside the transaction.
            return Task.Factory.StartNew(() => {
                if(cmdType==CommandType.Text)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19820));
                if(cmdType==CommandType.StoredProcedure)
                    ApplicationContext.PlatformCulture(ResolveResourceString(13980), ResolveResourceString(14670), ApplicationContext.TypeId.Method, ResolveResourceString(19854));

                ApplicationContext.HashObjectMap(7);

                if(_transaction==null)
                    return DbHelper.SubmitCommand(_connection, cmdType, cmdText, Params);
                else
                    return DbHelper.SubmitCommand(_transaction, cmdType, cmdText, Params);
            });
        }

        /// <summary>
        /// Every trace argument in this class is looked up by number through this method, so each
        /// call reads the shared string resources.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string ResolveResourceString(int id) {
            return StringResourceLookup.StringResources.GetString(id);
        }
    }
}
