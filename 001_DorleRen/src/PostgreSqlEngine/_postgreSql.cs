/*
 * Wraps one Npgsql connection and an optional open transaction behind the DatabaseAccessBase
 * command methods. Each command method writes a log entry chosen by command type, runs
 * EnforceCallLimit, and then hands the work to ConnectionOperations. It uses the transaction
 * overload whenever _tran is set and the connection overload otherwise. TransactionBegin opens the
 * connection and starts a transaction, and TransactionCommit or TransactionRollBack ends it,
 * clears _tran and closes the connection, so every command issued between them runs on one
 * transaction. The call counter and the expiry date are static, so all instances in the process
 * share them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DataAccess;
using Diagnostics2;
using DorleRen.Framework.QueryEngine;
using Logging;
using MySqlSupport;
using Npgsql;
using Resources2;

namespace PostgreSqlEngine
{
    #region postgreSql
    internal sealed class _postGreSql : DatabaseAccessBase
    {
        private string _conStr;
        /// <summary>
        /// Created in the constructor but not opened there; TransactionBegin opens it, and outside
        /// a transaction it is passed as is to the ConnectionOperations connection overloads.
        /// </summary>
        private NpgsqlConnection _conn;
        /// <summary>
        /// Null means no transaction is active; every command method tests this field to pick its
        /// path, so a non-null value left after a finished transaction would send commands to that
        /// transaction.
        /// </summary>
        private NpgsqlTransaction _tran;
        /// <summary>
        /// Counts command calls from all instances together; nothing here ever resets it.
        /// </summary>
        private static int _callCount = 0;
        /// <summary>
        /// Internal and writable, so other code in the assembly can change the limit; the counter
        /// is raised before the comparison, so with a limit of 3 the fourth call throws.
        /// </summary>
        internal static int CallLimit = 800000000;
        /// <summary>
        /// Compared with DateTime.Now, which is local time, on every command call.
        /// </summary>
        internal static DateTime ExpiryDate = new DateTime(2224, 2, 12);
        public override DatabaseType DatabaseType => DatabaseType.PostgreSql;
        public override string ConnectionString => _conStr;
         
        #region Constructor
        public _postGreSql(string connectionString)
        {
            _conStr = connectionString;
            _conn = new(connectionString);
            _tran = null;
        }
        #endregion

        #region method
        /// <summary>
        /// Parameters are built against the same object the next command will run on, so while a
        /// transaction is active they come from the transaction path.
        /// </summary>
        protected override IDataParameter CreateParameter(string paraName, DbType dbType, int size, ParameterDirection direction, object value)
        => _tran is not null ? ConnectionOperations.CreateParameterForTransaction(_tran, paraName, dbType, size, direction, value) : ConnectionOperations.CreateParameterForConnection(_conn, paraName, dbType, size, direction, value);

        public override void TransactionBegin()
        {
            Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(876));
            // Open is called only when the connection is not already open, so repeated
            // TransactionBegin calls do not reopen it.
            if (!_conn.State.Equals(ConnectionState.Open))
                _conn.Open();
            // A second TransactionBegin keeps the existing transaction instead of starting
            // another, so a single commit or rollback ends it.
            if (_tran is null)
                _tran = _conn.BeginTransaction();
        }
        public override void TransactionCommit()
        {
            if (_tran is not null)
            {
                try
                {
                    _tran.Commit();
                }
                finally
                {
                    // Clearing the field, even when Commit throws, sends later commands back to the
                    // connection path instead of a finished transaction.
                    _tran = null;
                }
            }
            // Also runs when no transaction existed; if Commit threw, the exception leaves after
            // the finally block and this close is not reached.
            if (!_conn.State.Equals(ConnectionState.Closed))
                _conn.Close();
        }
        public override void TransactionRollBack()
        {
            if (_tran is not null)
            {
                try
                {
                    _tran.Rollback();
                }
                finally
                {
                    // Cleared even when Rollback throws, for the same reason as in
                    // TransactionCommit.
                    _tran = null;
                }
            }
            if (!_conn.State.Equals(ConnectionState.Closed))
                _conn.Close();
        }

        protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // The two checks pick different log texts; a TableDirect command matches neither and
            // runs with no log entry.
            if (cmdType == CommandType.Text)
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(912));
            if (cmdType == CommandType.StoredProcedure)
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(952));
            // Runs before any database work, so a call rejected by the limit or the expiry date
            // never reaches the server.
            EnforceCallLimit();
            return _tran is not null ? ConnectionOperations.ExecuteNonQueryOnTransaction(_tran, cmdType, cmdText, cmdParameters) : ConnectionOperations.ExecuteNonQueryOnConnection(_conn, cmdType, cmdText, cmdParameters);
        }
        protected override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(990));
            if (cmdType == CommandType.StoredProcedure)
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(1026));
            EnforceCallLimit();
            return _tran is not null ? ConnectionOperations.ExecuteReaderOnTransaction(_tran, cmdType, cmdText, cmdParameters) : ConnectionOperations.ExecuteReaderOnConnection(_conn, cmdType, cmdText, cmdParameters);
        }
        protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(1060));
            if (cmdType == CommandType.StoredProcedure)
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(1096));
            EnforceCallLimit();
            return _tran is not null ? ConnectionOperations.ExecuteScalarOnTransaction(_tran, cmdType, cmdText, cmdParameters) : ConnectionOperations.ExecuteScalarOnConnection(_conn, cmdType, cmdText, cmdParameters);
        }
        protected override void ExecuteDataset(CommandType cmdType, string cmdText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(1130));
            if (cmdType == CommandType.StoredProcedure)
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(1168));
            EnforceCallLimit();
            if (_tran is not null)
                ConnectionOperations.FillDataSetOnTransaction(_tran, cmdType, cmdText, dataSet, tableName, cmdParameters);
            else
                ConnectionOperations.FillDataSetOnConnection(_conn, cmdType, cmdText, dataSet, tableName, cmdParameters);
        }

        /// <summary>
        /// The ternary tests for null rather than non-null, but it picks the same paths as the
        /// other command methods.
        /// </summary>
        protected override IEnumerable<T> QueryAll<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(1204));
            }
            if (cmdType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(1234));
            }
            EnforceCallLimit();
            return _tran is null ? ConnectionOperations.QueryOnConnection<T>(_conn, cmdType, cmdText, Params) : ConnectionOperations.QueryOnTransaction<T>(_tran, cmdType, cmdText, Params);
        }
        /// <summary>
        /// Returns the integer produced by the ExecuteCount overloads rather than rows.
        /// </summary>
        protected override int QueryAll(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(1262));
            if (cmdType == CommandType.StoredProcedure)
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(6860), Logger.LogCategory.Method, ResourceTable.GetText(1286));
            EnforceCallLimit();
            return _tran is not null ? ConnectionOperations.ExecuteCountOnTransaction(_tran, cmdType, cmdText, Params) : ConnectionOperations.ExecuteCountOnConnection(_conn, cmdType, cmdText, Params);
        }

        /// <summary>
        /// Called by every command method; the order is DelayHelper.Check, then the increment, then
        /// the count check, then the date check.
        /// </summary>
        private static void EnforceCallLimit()
        {
            DelayHelper.Check();
            // The increment comes before both checks, so a call rejected for the count or the
            // expiry date is still counted.
            _callCount++;
            if (_callCount > CallLimit)
                throw new Exception(ResourceTable.GetText(6904));
            if (DateTime.Now > ExpiryDate)
                throw new Exception(ResourceTable.GetText(7158));
        }

        #endregion
    }
    #endregion
}
