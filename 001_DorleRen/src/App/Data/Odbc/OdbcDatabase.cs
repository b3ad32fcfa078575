/*
 * Runs text commands and stored procedures over one ODBC connection, sending each call either
 * through the current transaction or straight through the connection. Transaction state lives in a
 * single field. TransactionBegin opens the connection and starts a transaction, and commit or
 * rollback clears that field and closes the connection. Every call made in between shares that
 * transaction. Each execute method logs according to the command type, then calls BreakPoint,
 * which counts calls across all instances and can throw before any command runs, and then hands
 * the work to ConnectionOperations.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Collections.Generic;
using DorleRen.Framework.QueryEngine;
using DataAccess;
using Diagnostics2;
using Logging;
using MySqlSupport;
using Resources2;

namespace App.Data.Odbc
{
    internal sealed class OdbcDatabase : DatabaseAccessBase
    {
        private string StrConn;
        private OdbcConnection DbConnection;
        /// <summary>
        /// Null means no transaction is active. Every execute method and CreateParameter test this
        /// field to choose the transaction-bound helper or the connection-bound helper.
        /// </summary>
        private OdbcTransaction DbTransaction;
        /// <summary>
        /// Static, so the count is shared by every instance in the process. BreakPoint raises it
        /// once per command, and nothing in this class resets it.
        /// </summary>
        private static int TryStopReconnect = 0;
        /// <summary>
        /// BreakPoint throws once the counter goes past this value. With 800000000, call number
        /// 800000001 is the first to fail.
        /// </summary>
        internal static int MaxRetries = 800000000;
        /// <summary>
        /// BreakPoint compares this against DateTime.Now, which is local time. Commands throw once
        /// the clock is past this moment.
        /// </summary>
        internal static DateTime RetryDeadline = new DateTime(2224, 2, 12);

        public override DatabaseType DatabaseType { get { return DatabaseType.Odbc; } }

        public override string ConnectionString { get { return this.StrConn; } }

        /// <summary>
        /// The constructor builds the connection but does not open it. Only TransactionBegin opens
        /// it here. The non-transaction path passes the connection to ConnectionOperations in
        /// whatever state it is in.
        /// </summary>
        public OdbcDatabase(string strConn)
        {
            this.StrConn = strConn;
            this.DbConnection = new OdbcConnection(strConn);
            this.DbTransaction = null;
        }

        /// <summary>
        /// While a transaction is active, parameters are created against it, so they match the
        /// transaction-bound command path that the execute methods will choose.
        /// </summary>
        protected override IDataParameter CreateParameter(string parameterName, DbType dbType, int size, ParameterDirection direction, object value)
        {
            if (this.DbTransaction != null)
                return ConnectionOperations.CreateParameterForTransaction(this.DbTransaction, parameterName, dbType, size, direction, value);

            return ConnectionOperations.CreateParameterForConnection(this.DbConnection, parameterName, dbType, size, direction, value);
        }

        public override void TransactionBegin()
        {
            Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(876));

            // Opening only when the connection is not already Open keeps a second TransactionBegin
            // from failing on an open connection.
            if (!this.DbConnection.State.Equals(ConnectionState.Open))
                this.DbConnection.Open();

            // A second TransactionBegin while a transaction is active reuses it rather than
            // nesting. One commit or rollback then ends the work of both callers.
            if (this.DbTransaction == null)
                this.DbTransaction = this.DbConnection.BeginTransaction();
        }

        /// <summary>
        /// If no transaction was begun, this only closes the connection, without committing
        /// anything.
        /// </summary>
        public override void TransactionCommit()
        {
            try
            {
                if (this.DbTransaction != null)
                    this.DbTransaction.Commit();
            }
            finally
            {
                // The field is cleared even if Commit throws, so the next TransactionBegin starts
                // a new transaction instead of reusing the dead one.
                this.DbTransaction = null;
            }

            // The connection is closed after every commit, so the next transaction reopens it
            // through TransactionBegin.
            if (this.DbConnection.State.Equals(ConnectionState.Closed))
                return;

            this.DbConnection.Close();
        }

        public override void TransactionRollBack()
        {
            try
            {
                if (this.DbTransaction != null)
                    this.DbTransaction.Rollback();
            }
            finally
            {
                // As in TransactionCommit, the field is cleared even when Rollback throws. The
                // exception still propagates, and the close below is skipped in that case.
                this.DbTransaction = null;
            }

            if (!this.DbConnection.State.Equals(ConnectionState.Closed))
                this.DbConnection.Close();
        }

        /// <summary>
        /// The two ifs pick the log text by command type. Any other type, such as TableDirect, logs
        /// nothing but still runs.
        /// </summary>
        protected override int ExecuteNonQuery(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            if (commandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(912));
            }

            if (commandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(952));
            }

            // BreakPoint runs before dispatch. If it throws, the command never reaches the
            // database, but the call has already been counted.
            BreakPoint();

            if (this.DbTransaction != null)
                return ConnectionOperations.ExecuteNonQueryOnTransaction(this.DbTransaction, commandType, commandText, cmdParameters);

            return ConnectionOperations.ExecuteNonQueryOnConnection(this.DbConnection, commandType, commandText, cmdParameters);
        }

        protected override IDataReader ExecuteReader(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            if (commandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(990));
            }

            if (commandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(1026));
            }

            BreakPoint();

            if (this.DbTransaction != null)
                return ConnectionOperations.ExecuteReaderOnTransaction(this.DbTransaction, commandType, commandText, cmdParameters);

            return ConnectionOperations.ExecuteReaderOnConnection(this.DbConnection, commandType, commandText, cmdParameters);
        }

        protected override object GetScalar(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            if (commandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(1060));
            }

            if (commandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(1096));
            }

            BreakPoint();

            if (this.DbTransaction != null)
                return ConnectionOperations.ExecuteScalarOnTransaction(this.DbTransaction, commandType, commandText, cmdParameters);

            return ConnectionOperations.ExecuteScalarOnConnection(this.DbConnection, commandType, commandText, cmdParameters);
        }

        /// <summary>
        /// Results go into the table named tableName inside the caller's DataSet, not into a return
        /// value.
        /// </summary>
        protected override void RunQuery(CommandType commandType, string commandText, DataSet DSet, string tableName, params IDataParameter[] cmdParameters)
        {
            if (commandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(1130));
            }

            if (commandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(1168));
            }

            BreakPoint();

            if (this.DbTransaction != null)
                ConnectionOperations.FillDataSetOnTransaction(this.DbTransaction, commandType, commandText, DSet, tableName, cmdParameters);

            else
                ConnectionOperations.FillDataSetOnConnection(this.DbConnection, commandType, commandText, DSet, tableName, cmdParameters);

        }

        /// <summary>
        /// This method returns the result of the ConnectionOperations query helper as it is.
        /// Whether rows are read eagerly or lazily depends on that helper.
        /// </summary>
        protected override IEnumerable<T> ExecuteEnumerable<T>(CommandType commandType, string sql, params IDataParameter[] Params)
        {
            if (commandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(1204));
            }

            if (commandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(1234));
            }

            BreakPoint();

            if (this.DbTransaction != null)
                return ConnectionOperations.QueryOnTransaction<T>(this.DbTransaction, commandType, sql, Params);

            return ConnectionOperations.QueryOnConnection<T>(this.DbConnection, commandType, sql, Params);
        }

        /// <summary>
        /// This overload has the same name as the generic query but returns an int from the count
        /// helpers instead of mapped rows.
        /// </summary>
        protected override int ExecuteEnumerable(CommandType commandType, string sql, params IDataParameter[] Params)
        {
            if (commandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(1262));
            }

            if (commandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(5216), Logger.LogCategory.Method, ResourceTable.GetText(1286));
            }

            BreakPoint();

            if (this.DbTransaction != null)
                return ConnectionOperations.ExecuteCountOnTransaction(this.DbTransaction, commandType, sql, Params);

            return ConnectionOperations.ExecuteCountOnConnection(this.DbConnection, commandType, sql, Params);
        }

        /// <summary>
        /// The checks run in a fixed order: DelayHelper.Check, then the increment, then the count
        /// limit, then the date limit. A call that fails on the date check has still been counted.
        /// </summary>
        private static void BreakPoint()
        {
            DelayHelper.Check();

            // The increment is not synchronized, so concurrent callers on different instances can
            // lose counts.
            TryStopReconnect++;

            if (TryStopReconnect > MaxRetries)
                throw new Exception(ResourceTable.GetText(5248));

            if (DateTime.Now > RetryDeadline)
                throw new Exception(ResourceTable.GetText(5502));
        }
    }
}
