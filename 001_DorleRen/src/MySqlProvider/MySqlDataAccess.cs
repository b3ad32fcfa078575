/*
 * Runs SQL statements against MySQL for the DatabaseAccessBase contract, using one connection per
 * instance and at most one open transaction. Each execute method logs according to its
 * CommandType, calls ValidateUsage, and then hands the work to a ConnectionOperations helper: the
 * connection variant when no transaction is open, the transaction variant otherwise.
 * TransactionBegin opens the connection and starts a transaction, and TransactionCommit or
 * TransactionRollBack ends it and closes the connection, so statements run between those calls
 * share one transaction. ValidateUsage keeps a call count shared by all instances and throws once
 * that count or the current time passes its static limits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DataAccess;
using DorleRen.Framework.QueryEngine;
using Diagnostics2;
using Logging;
using MySqlConnector;
using MySqlSupport;
using Resources2;

namespace MySqlProvider
{
    sealed class MySqlDataAccess : DatabaseAccessBase
    {
        string connectionString;
        MySqlConnection connection;
        /// <summary>
        /// When this is non-null, every parameter and statement goes through the transaction
        /// helpers; when it is null, they go through the connection helpers.
        /// </summary>
        MySqlTransaction transaction;
        /// <summary>
        /// Static, so every instance in the process adds to the same count.
        /// </summary>
        static int callCount;
        /// <summary>
        /// Internal and not readonly, so other code in the assembly can change these limits after
        /// the static constructor has set them.
        /// </summary>
        internal static int maxCallCount;
        internal static DateTime expiryDate;

        public override DatabaseType DatabaseType => DatabaseType.MySql;
        public override string ConnectionString => connectionString;

        static MySqlDataAccess()
        {
            callCount = 0;
            maxCallCount = 800000000;
            expiryDate = new DateTime(2224, 2, 12);
        }

        /// <summary>
        /// The argument is the connection string despite the parameter name; the connection is
        /// created once here and reused by every later call on this instance.
        /// </summary>
        public MySqlDataAccess(string SqlCommand)
        {
            connectionString = SqlCommand;
            connection = new MySqlConnection(SqlCommand);
            transaction = null;
        }

        protected override IDataParameter CreateParameter(string ParameterName, DbType DbType, int Size, ParameterDirection Direction, object Value)
        {
            // Parameters are created through the helper that matches the current transaction
            // state, the same choice the execute methods make.
            if (transaction == null)
            {
                return ConnectionOperations.CreateParameterForConnection(connection, ParameterName, DbType, Size, Direction, Value);
            }
            else
            {
                return ConnectionOperations.CreateParameterForTransaction(transaction, ParameterName, DbType, Size, Direction, Value);
            }
        }

        public override void TransactionBegin()
        {
            // The connection is opened only when its state is not Open, so calling this on an
            // already open connection does not open it again.
            if (!connection.State.Equals(ConnectionState.Open))
            {
                connection.Open();
            }

            if (transaction == null)
            {
                transaction = (MySqlTransaction)connection.BeginTransaction();
            }
            else
            {
                // Transactions do not nest: a second begin only writes a log entry, and the outer
                // transaction stays active.
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(876));
            }
        }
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
                    // Clearing the field, even when Commit throws, sends later calls back to the
                    // connection path and lets a new transaction begin.
                    transaction = null;
                }
            }

            // The close runs even when no transaction was active, so a commit call also serves to
            // close a connection opened elsewhere.
            if (!connection.State.Equals(ConnectionState.Closed))
            {
                connection.Close();
            }
        }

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
                    // As in TransactionCommit, the field is cleared even when Rollback throws, so
                    // the instance can begin a fresh transaction.
                    transaction = null;
                }
            }

            if (!connection.State.Equals(ConnectionState.Closed))
            {
                connection.Close();
            }
        }

        protected override int ExecuteNonQuery(CommandType CommandType, string SqlStatement, params IDataParameter[] cmdParameters)
        {
            // Only Text and StoredProcedure produce a log entry; any other CommandType runs
            // without one.
            if (CommandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(912));
            }

            if (CommandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(952));
            }

            // The check comes before any database work, so when a limit is exceeded the method
            // throws and the statement never reaches the server.
            ValidateUsage();

            if (transaction == null)
            {
                return ConnectionOperations.ExecuteNonQueryOnConnection(connection, CommandType, SqlStatement, cmdParameters);
            }
            else
            {
                return ConnectionOperations.ExecuteNonQueryOnTransaction(transaction, CommandType, SqlStatement, cmdParameters);
            }
        }

        protected override IDataReader ExecuteReader(CommandType CommandType, string SqlStatement, params IDataParameter[] cmdParameters)
        {
            if (CommandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(990));
            }

            if (CommandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(1026));
            }

            ValidateUsage();

            if (transaction == null)
            {
                return ConnectionOperations.ExecuteReaderOnConnection(connection, CommandType, SqlStatement, cmdParameters);
            }
            else
            {
                return ConnectionOperations.ExecuteReaderOnTransaction(transaction, CommandType, SqlStatement, cmdParameters);
            }
        }

        protected override object ExecuteScalar(CommandType CommandType, string SqlStatement, params IDataParameter[] cmdParameters)
        {
            if (CommandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(1060));
            }

            if (CommandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(1096));
            }

            ValidateUsage();

            if (transaction == null)
            {
                return ConnectionOperations.ExecuteScalarOnConnection(connection, CommandType, SqlStatement, cmdParameters);
            }
            else
            {
                return ConnectionOperations.ExecuteScalarOnTransaction(transaction, CommandType, SqlStatement, cmdParameters);
            }
        }

        protected override void FillDataSet(CommandType CommandType, string SqlStatement, DataSet Dataset, string Tablename, params IDataParameter[] cmdParameters)
        {
            if (CommandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(1130));
            }

            if (CommandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(1168));
            }

            ValidateUsage();

            if (transaction == null)
            {
                ConnectionOperations.FillDataSetOnConnection(connection, CommandType, SqlStatement, Dataset, Tablename, cmdParameters);
            }
            else
            {
                ConnectionOperations.FillDataSetOnTransaction(transaction, CommandType, SqlStatement, Dataset, Tablename, cmdParameters);
            }
        }

        /// <summary>
        /// This overload returns typed results, and the int overload of ExecuteQuery below routes
        /// to the count helpers; both follow the same log, check and route sequence.
        /// </summary>
        protected override IEnumerable<T> ExecuteQuery<T>(CommandType CommandType, string SqlStatement, params IDataParameter[] Params)
        {
            if (CommandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(1204));
            }

            if (CommandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(1234));
            }

            ValidateUsage();

            if (transaction == null)
            {
                return ConnectionOperations.QueryOnConnection<T>(connection, CommandType, SqlStatement, Params);
            }
            else
            {
                return ConnectionOperations.QueryOnTransaction<T>(transaction, CommandType, SqlStatement, Params);
            }
        }

        protected override int ExecuteQuery(CommandType CommandType, string SqlStatement, params IDataParameter[] Params)
        {
            if (CommandType == CommandType.Text)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(1262));
            }

            if (CommandType == CommandType.StoredProcedure)
            {
                Logger.Write(ResourceTable.GetText(764), ResourceTable.GetText(4668), Logger.LogCategory.Method, ResourceTable.GetText(1286));
            }

            ValidateUsage();

            if (transaction == null)
            {
                return ConnectionOperations.ExecuteCountOnConnection(connection, CommandType, SqlStatement, Params);
            }
            else
            {
                return ConnectionOperations.ExecuteCountOnTransaction(transaction, CommandType, SqlStatement, Params);
            }
        }

        internal static void ValidateUsage()
        {
            DelayHelper.Check();
            // The count goes up before the comparison, so with a limit of 800000000, calls 1
            // through 800000000 pass and call 800000001 throws, along with every call after it.
            callCount++;

            if (callCount > maxCallCount)
            {
                throw new Exception(ResourceTable.GetText(4702));
            }

            // DateTime.Now is local time, so the moment this check starts to fail depends on the
            // machine's time zone setting.
            if (DateTime.Now > expiryDate)
            {
                throw new Exception(ResourceTable.GetText(4956));
            }
        }
    }
}
