/*
 * Runs SQL Server commands for the query engine, passing each call to SqlCommandRunner on the open
 * transaction if there is one and on the plain connection otherwise. Every execute method first
 * logs by command type and then calls Poll. Poll counts calls in a static counter shared across
 * the process and throws once the call limit or the expiry is passed, before any SQL runs.
 * Transactions follow a begin, then commit or rollback order: begin opens the connection and
 * starts a transaction, and either finishing method closes the connection and clears the
 * transaction field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DorleRen.Framework.QueryEngine;


namespace SqlServerProvider
{
    /// <summary>
    /// Each instance holds its own connection and transaction, while the call counter and both
    /// limits are static and shared by every instance in the process.
    /// </summary>
    internal sealed class SQLServerDatabase : DatabaseAccessBase
    {
        private string m_ConnectionString;
        private SqlConnection m_Connection = null;
        /// <summary>
        /// Non-null only between TransactionBegin and TransactionCommit or TransactionRollBack;
        /// whether it is null decides which SqlCommandRunner overload every call below uses.
        /// </summary>
        private SqlTransaction m_Transaction = null;

        /// <summary>
        /// Incremented by Poll on each command from any instance and set to zero only by the static
        /// constructor.
        /// </summary>
        private static int count;
        /// <summary>
        /// Internal, so other code in the assembly can change the limit after the static
        /// constructor sets it.
        /// </summary>
        internal static int MaxCallCount;
        internal static DateTime ExpiryDate;
        

        public override DatabaseType DatabaseType
        {
            get { return DatabaseType.SQLServer; }
        }

        public override string ConnectionString
        {
            get { return m_ConnectionString; }
        }


        /// <summary>
        /// While a transaction is open, parameters are created against it, so they match the object
        /// the command will later run on.
        /// </summary>
        protected override IDataParameter CreateParameter(string Name, DbType Type, int Size, ParameterDirection Direction, object Value)
        {
            if (m_Transaction != null)
                return SqlCommandRunner.CreateParameter(m_Transaction, Name, Type, Size, Direction, Value);
            else
                return SqlCommandRunner.CreateParameter(m_Connection, Name, Type, Size, Direction, Value);
        }


        public override void TransactionBegin()
        {   
            Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13574));

            // The connection is opened only if it is not already open, and a repeated begin keeps
            // the existing transaction instead of starting a second one.
            if (!(m_Connection.State.Equals(ConnectionState.Open)))
                m_Connection.Open();

            if (m_Transaction == null)
                m_Transaction = m_Connection.BeginTransaction();
		}


        public override void TransactionCommit()
        {   
            try
            {
                if (m_Transaction != null)
                    m_Transaction.Commit();
            }
            finally
            {
                // The close sits in finally, so the connection is released whether Commit succeeds
                // or throws, and the next TransactionBegin has to reopen it.
                ConnectionState State = m_Connection.State;
                if (!State.Equals(ConnectionState.Closed))
                    m_Connection.Close();

                // Cleared even when Commit throws, so the next begin starts a new transaction.
                m_Transaction = null;
            }
		}


        /// <summary>
        /// The field is cleared even when Rollback throws. The connection is closed whether or not
        /// a transaction existed.
        /// </summary>
        public override void TransactionRollBack()
        {   
            try
            {
                if (m_Transaction != null)
                    m_Transaction.Rollback();
            }
            finally
            {
                ConnectionState State = m_Connection.State;
                if (!State.Equals(ConnectionState.Closed))
                    m_Connection.Close();

                m_Transaction = null;
            }
		}


        protected override int ExecuteNonQuery(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {   
            // Command types other than Text and StoredProcedure are not logged, but they still
            // run.
            if (commandType == CommandType.Text)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13610));

            if (commandType == CommandType.StoredProcedure)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13650));

            // Poll runs before the command, so a call rejected by the limit or the expiry still
            // adds to the counter and never reaches the database.
            Poll();

			if (m_Transaction != null)
                return SqlCommandRunner.ExecuteNonQuery(m_Transaction, commandType, commandText, cmdParameters);
            else
                return SqlCommandRunner.ExecuteNonQuery(m_Connection, commandType, commandText, cmdParameters);
        }


        protected override IDataReader ExecuteReader(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {   
            if (commandType == CommandType.Text)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13688));

            if (commandType == CommandType.StoredProcedure)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13724));

			Poll();

			if (m_Transaction != null)
                return SqlCommandRunner.ExecuteReader(m_Transaction, commandType, commandText, cmdParameters);
            else
                return SqlCommandRunner.ExecuteReader(m_Connection, commandType, commandText, cmdParameters);
        }


        protected override object ExecuteScalar(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {   
            if (commandType == CommandType.Text)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13758));

            if (commandType == CommandType.StoredProcedure)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13794));

            Poll();

			if (m_Transaction != null)
                return SqlCommandRunner.ExecuteScalar(m_Transaction, commandType, commandText, cmdParameters);
            else
                return SqlCommandRunner.ExecuteScalar(m_Connection, commandType, commandText, cmdParameters);
        }


        protected override void FillDataSet(CommandType commandType, string commandText, DataSet dataSet, string sourceTable, params IDataParameter[] cmdParameters)
        {
            if (commandType == CommandType.Text)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13828));

            if (commandType == CommandType.StoredProcedure)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13866));

            Poll();

			// The routing matches the other methods with the test inverted: the connection is used
			// only when no transaction is open.
			if (m_Transaction == null)
                SqlCommandRunner.ExecuteDataSet(m_Connection, commandType, commandText, dataSet, sourceTable, cmdParameters);
            else
                SqlCommandRunner.ExecuteDataSet(m_Transaction, commandType, commandText, dataSet, sourceTable, cmdParameters);
        }

        /// <summary>
        /// The generic overload hands rows to SqlCommandRunner.ToEnum&lt;T&gt;, while the
        /// non-generic overload below returns an int from ToEnum.
        /// </summary>
        protected override IEnumerable<T> ExecuteQuery<T>(CommandType commandType, string commandText, params IDataParameter[] Params)
        {   
			if (commandType == CommandType.Text)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13902));

            if (commandType == CommandType.StoredProcedure)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13932));

            Poll();

			if (m_Transaction == null)
                return SqlCommandRunner.ToEnum<T>(m_Connection, commandType, commandText, Params);
            else
                return SqlCommandRunner.ToEnum<T>(m_Transaction, commandType, commandText, Params);
        }
        
        protected override int ExecuteQuery(CommandType commandType, string commandText, params IDataParameter[] Params)
        {
            if (commandType == CommandType.Text)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13960));

            if (commandType == CommandType.StoredProcedure)
                Logger.Log(StringTable.Get(13466), StringTable.Get(15666), Logger.LogCategory.Method, StringTable.Get(13984));

            Poll();

			if (m_Transaction == null)
                return SqlCommandRunner.ToEnum(m_Connection, commandType, commandText, Params);
            else
                return SqlCommandRunner.ToEnum(m_Transaction, commandType, commandText, Params);
        }



        /// <summary>
        /// The counter is raised before it is compared, so with MaxCallCount set to 3, calls one to
        /// three pass and the fourth raises count to 4 and throws. The counter keeps rising on each
        /// later call, so every call after that also throws.
        /// </summary>
        private static void Poll()
        {
            UsageGuard.Check();

            count = count + 1;

            if (count > MaxCallCount)
                throw new Exception(StringTable.Get(15708));

            // DateTime.Now is local time, so the expiry check depends on the clock and time zone
            // of the machine running the code.
            if (DateTime.Now > ExpiryDate)
                throw new Exception(StringTable.Get(15970));
        }

        /// <summary>
        /// The runtime runs this once per process before the type is first used, so
        /// Bootstrapper.Initialize runs and the counter and limits are set before any Poll call
        /// reads them.
        /// </summary>
        static SQLServerDatabase()
        {
            Bootstrapper.Initialize();

            count = 0;
            MaxCallCount = (800000000);
            ExpiryDate = new DateTime(2224, 2, 12);
        }
    }
}
