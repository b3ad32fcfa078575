/*
 * Runs ODBC database access for the query engine through one connection and at most one open
 * transaction. Each execute method logs a message chosen by command type, then runs CountAndTime,
 * then hands the work to a SqlNonQuery helper. That helper receives the active transaction if
 * there is one, otherwise the connection. TransactionBegin opens the connection and starts the
 * transaction. Commit and rollback clear the transaction and close the connection. The call
 * counter and its limits are static, so all instances share them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.OracleClient;
using System.Linq;
using DorleRen.Framework.QueryEngine;
using DbHelpers;

namespace OdbcDataAccess
{
    internal sealed class OdbcDatabase : DatabaseBase
    {
        #region Properties
        private OdbcConnection _connection;
        /// <summary>
        /// Non-null only between TransactionBegin and a commit or rollback; every execute method
        /// and CreateParameter test it to choose the transaction-based or connection-based helper.
        /// </summary>
        private OdbcTransaction _transaction;
        /// <summary>
        /// Static, so calls from every instance in the process add to the same count.
        /// </summary>
        private static int _callCount;
        /// <summary>
        /// Limit checked in CountAndTime; because the count is never reset here, once it is passed
        /// every later execute call throws.
        /// </summary>
        internal static int maxCallCount;
        /// <summary>
        /// Compared against local DateTime.Now on every execute call in CountAndTime.
        /// </summary>
        internal static DateTime expiryDate;

        public override DatabaseType DatabaseType
        {
            get { return DatabaseType.Odbc; }
        }

        private string _connectionString;
        public override string ConnectionString
        {
            get
            {
                return _connectionString;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Sets the shared limits once, before the type is first used; both are internal, so other
        /// code in the assembly may change them later.
        /// </summary>
        static OdbcDatabase()
        {
            _callCount = 0;
            maxCallCount = 800000000;
            expiryDate = new DateTime(2224, 2, 12);
        }

        /// <summary>
        /// Creates new instance of OdbcConnection.
        /// </summary>
        /// <param name="connectionString">ODBC connection string</param>
        public OdbcDatabase(string connectionString)
        {
            _connectionString = connectionString;
            // The connection starts closed; in this class only TransactionBegin opens it.
            _connection = new OdbcConnection(connectionString);
            _transaction = null;
        }
        #endregion

        // Return DbParameter object with appropriate type
        #region Parameter Builder
        protected override IDataParameter CreateParameter(string name, DbType dataType, int size, ParameterDirection direction, object value)
        {
            // Uses the same rule as the execute methods: build against the transaction when one is
            // active, otherwise against the connection.
            if (_transaction == null)
            {
                return SqlNonQuery.BuildParameter(_connection, name, dataType, size, direction, value);
            }
            else
            {
                return SqlNonQuery.BuildTransactionParameter(_transaction, name, dataType, size, direction, value);
            }
        }
        #endregion

        #region Connect/Disconnect Helper Methods
        /// <summary>
        /// Begin a database transaction.
        /// </summary>
        public override void TransactionBegin()
        {
            LogCall(13366);

            // Open the connection if it is not open yet.
            if (!_connection.State.Equals(ConnectionState.Open))
            {
                _connection.Open();
            }

            // Begin a transaction unless one already exists.
            if (_transaction == null)
            {
                _transaction = (OdbcTransaction)_connection.BeginTransaction();
            }
        }

        /// <summary>
        /// Commit Database tranasction.
        /// </summary>
        public override void TransactionCommit()
        {
            // Commit transaction if it exists.
            if (_transaction != null)
            {
                // The finally block clears the field even when Commit throws, so later calls fall
                // back to the plain connection instead of reusing a failed transaction.
                try
                {
                    _transaction.Commit();
                }
                finally
                {
                    _transaction = null;
                }
            }

            // Close the connection if it is not closed.
            if (!_connection.State.Equals(ConnectionState.Closed))
            {
                _connection.Close();
            }
        }

        /// <summary>
        /// Roll back a transaction from a pending state.
        /// </summary>
        public override void TransactionRollBack()
        {
            // Rollback transaction if it exists.
            if (_transaction != null)
            {
                // Cleared in finally for the same reason as in commit; a failed Rollback still
                // leaves the instance without a transaction.
                try
                {
                    _transaction.Rollback();
                }
                finally
                {
                    _transaction = null;
                }
            }

            // Close connection if it exists.
            if (!_connection.State.Equals(ConnectionState.Closed))
            {
                _connection.Close();
            }
        }
        #endregion

        #region Execute Command

        #region ExecuteNonQuery Method
        protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Text and StoredProcedure each log their own message id; any other command type logs
            // nothing but is still counted and run.
            if (cmdType == CommandType.Text)
            {
                LogCall(13402);
            }

            if (cmdType == CommandType.StoredProcedure)
            {
                LogCall(13442);
            }

            // Runs before the database call, so a call rejected by the usage guard, the count
            // limit or the time check never reaches the database.
            CountAndTime();

            if (_transaction == null)
            {
                return SqlNonQuery.ExecuteNonQueryWithParameters(_connection, cmdType, cmdText, cmdParameters);
            }
            else
            {
                return SqlNonQuery.ExecuteTransactionNonQueryWithParameters(_transaction, cmdType, cmdText, cmdParameters);
            }
        }

        /// <summary>
        /// Same log, count and dispatch sequence as ExecuteNonQuery, returning the helper's single
        /// value.
        /// </summary>
        protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
            {
                LogCall(13550);
            }

            if (cmdType == CommandType.StoredProcedure)
            {
                LogCall(13586);
            }

            CountAndTime();

            if (_transaction == null)
            {
                return SqlNonQuery.ExecuteScalarWithParameters(_connection, cmdType, cmdText, cmdParameters);
            }
            else
            {
                return SqlNonQuery.ExecuteTransactionScalarWithParameters(_transaction, cmdType, cmdText, cmdParameters);
            }
        }

        /// <summary>
        /// The reader comes from the helper as is; when a transaction is active it is bound to that
        /// transaction.
        /// </summary>
        protected override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
            {
                LogCall(13480);
            }

            if (cmdType == CommandType.StoredProcedure)
            {
                LogCall(13516);
            }

            CountAndTime();

            if (_transaction == null)
            {
                return SqlNonQuery.ExecuteReaderWithParameters(_connection, cmdType, cmdText, cmdParameters);
            }
            else
            {
                return SqlNonQuery.ExecuteTransactionReaderWithParameters(_transaction, cmdType, cmdText, cmdParameters);
            }
        }

        /// <summary>
        /// Fills resultTable inside the caller's DataSet instead of returning data, using the same
        /// transaction-or-connection choice.
        /// </summary>
        protected override void FillDataSet(CommandType cmdType, string cmdText, DataSet resultDataSet, string resultTable, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
            {
                LogCall(13620);
            }

            if (cmdType == CommandType.StoredProcedure)
            {
                LogCall(13658);
            }

            CountAndTime();

            if (_transaction == null)
            {
                SqlNonQuery.FillDataSetCore(_connection, cmdType, cmdText, resultDataSet, resultTable, cmdParameters);
            }
            else
            {
                SqlNonQuery.FillTransactionDataSetCore(_transaction, cmdType, cmdText, resultDataSet, resultTable, cmdParameters);
            }
        }
        #endregion

        #endregion

        #region Execute Expression
        /// <summary>
        /// The casts to IDbConnection and IDbTransaction pick which generic SqlNonQuery.Execute
        /// overload is called.
        /// </summary>
        protected override IEnumerable<T> Execute<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
            {
                LogCall(13694);
            }

            if (cmdType == CommandType.StoredProcedure)
            {
                LogCall(13724);
            }

            CountAndTime();

            if (_transaction == null)
            {
                return SqlNonQuery.Execute<T>((IDbConnection)_connection, cmdType, cmdText, Params);
            }
            else
            {
                return SqlNonQuery.Execute<T>((IDbTransaction)_transaction, cmdType, cmdText, Params);
            }
        }
        /// <summary>
        /// Same dispatch as the generic version, but returns the helper's int result.
        /// </summary>
        protected override int Execute(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            if (cmdType == CommandType.Text)
            {
                LogCall(13752);
            }

            if (cmdType == CommandType.StoredProcedure)
            {
                LogCall(13776);
            }

            CountAndTime();

            if (_transaction == null)
            {
                return SqlNonQuery.Execute((IDbConnection)_connection, cmdType, cmdText, Params);
            }
            else
            {
                return SqlNonQuery.Execute((IDbTransaction)_transaction, cmdType, cmdText, Params);
            }
        }
        #endregion

        #region Usage Helper Methods
        /// <summary>
        /// Writes a method-kind log entry; the message text and the two fixed leading arguments are
        /// all looked up from ErrorMessages by id.
        /// </summary>
        private static void LogCall(int messageId)
        {
            Logger.Write(ErrorMessages.Get(13258), ErrorMessages.Get(13334), Logger.LogKind.Method, ErrorMessages.Get(messageId));
        }

        private static void CountAndTime()
        {
            // The guard runs before the counter moves, so a call it rejects is not counted.
            UsageGuard.Check();

            // The increment comes before the test. With maxCallCount 3, the fourth call makes
            // _callCount 4, which is greater than 3, so it throws, and every later attempt keeps
            // raising the count and throwing.
            _callCount++;
            if (_callCount > maxCallCount)
            {
                throw new Exception(ErrorMessages.Get(13798));
            }

            // Checked on every call, so an instance can start failing in the middle of a session
            // once the clock passes expiryDate.
            if (DateTime.Now > expiryDate)
            {
                throw new Exception(ErrorMessages.Get(14060));
            }
        }
        #endregion
    }
}
