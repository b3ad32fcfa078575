/*
 * Implements the provider's abstract members for SQL Server, sending each command either over the
 * held connection or, after TransactionBegin, through the held transaction. Every execute method
 * logs a message chosen by command type, then calls CheckUsage, which counts calls in a static
 * counter shared by all instances and throws once the count passes MaxCallCount or the clock
 * passes ExpiryDate. The transaction field is the shared state that decides routing:
 * TransactionBegin sets it, and TransactionCommit or TransactionRollBack clear it and close the
 * connection. Small static helpers cast object arguments and forward to SqlCommands, Messages,
 * Logger or the transaction.
 */
namespace DataAccess
{
    internal sealed class SqlServerDatabase : IDatabaseProvider
    {
        private string connectionString;
        private System.Data.SqlClient.SqlConnection connection;
        private System.Data.SqlClient.SqlTransaction transaction;
        /// <summary>
        /// Static, so one count covers every call through every instance of this type, not each
        /// connection separately.
        /// </summary>
        private static int callCount;
        /// <summary>
        /// Upper bound checked by CheckUsage; set in the static constructor and, being internal and
        /// not readonly, assignable elsewhere in the assembly.
        /// </summary>
        internal static int MaxCallCount;
        internal static System.DateTime ExpiryDate;
        
        public override DorleRen.Framework.QueryEngine.DatabaseType DatabaseType {
            get {
                return DorleRen.Framework.QueryEngine.DatabaseType.SQLServer;
            }
        }

        public override string ConnectionString {
            get {
                return this.connectionString;
            }
        }

        /// <summary>
        /// Builds the parameter against whatever the command will run on: the connection when no
        /// transaction is held, otherwise the transaction, matching the routing the execute methods
        /// use.
        /// </summary>
        protected override System.Data.IDataParameter CreateParameter(string parameterName, System.Data.DbType dbType, int size, System.Data.ParameterDirection direction, object value)
        {
            if ((this.transaction == null))
            {
                return SqlCommands.CreateParameter(this.connection, parameterName, dbType, size, direction, value);
            }
            else
            {
                return ((System.Data.IDataParameter)(CreateTransactionParameter(this.transaction, parameterName, dbType, size, direction, value)));
            }
        }

        public override void TransactionBegin()
        {
            WriteLog(GetText(13466), GetText(15666), Logger.LogCategory.Method, GetText(13574));
            // Opens only when not already open, so calling this with an open connection does not
            // try to open it twice.
            if ((this.connection.State.Equals(System.Data.ConnectionState.Open) 
                        == false))
            {
                this.connection.Open();
            }
            // A second TransactionBegin while one is held keeps the existing transaction rather
            // than starting another.
            if ((this.transaction == null))
            {
                this.transaction = this.connection.BeginTransaction();
            }
        }

        /// <summary>
        /// The field is cleared after a commit attempt, so later commands run on the plain
        /// connection again. If Commit throws, the field is still cleared but the connection
        /// stays open.
        /// </summary>
        public override void TransactionCommit()
        {
            if ((this.transaction != null))
            {
                try
                {
                    CommitTransaction(this.transaction);
                }
                finally
                {
                    this.transaction = null;
                }
            }
            // Runs whether or not a transaction was held, so a commit without a begin just closes
            // the connection; it is not reached if Commit threw.
            if ((this.connection.State.Equals(System.Data.ConnectionState.Closed) == false))
            {
                this.connection.Close();
            }
        }

        /// <summary>
        /// This mirrors the commit path: roll back if a transaction is held, forget it, then close
        /// the connection. A throwing Rollback still clears the field but leaves the connection
        /// as it was.
        /// </summary>
        public override void TransactionRollBack()
        {
            // Starts at the enum's default value and is overwritten below with the state read
            // after the rollback attempt.
            System.Data.ConnectionState 
                lContorls_State = new System.Data.ConnectionState();
            if ((this.transaction != null))
            {
                try
                {
                    RollbackTransaction(this.transaction);
                }
                finally
                {
                    this.transaction = null;
                }
            }
            lContorls_State = this.connection.State;
            if ((lContorls_State.Equals(System.Data.ConnectionState.Closed) == false))
            {
                this.connection.Close();
            }
        }

        /// <summary>
        /// Every execute method shares this shape: log by command type (Text or StoredProcedure;
        /// any other type logs nothing but still runs), count the call, then route by whether a
        /// transaction is held.
        /// </summary>
        protected override int ExecuteNonQuery(System.Data.CommandType commandType, string commandText, params System.Data.IDataParameter[] cmdParameters)
        {
            if ((commandType == System.Data.CommandType.Text))
            {
                WriteLog((string)(GetText(13466)), (string)(GetText(15666)), 
                        Logger.LogCategory.Method, (string)(GetText(13610)));
            }
            if ((commandType == System.Data.CommandType.StoredProcedure))
            {
                Logger.Write(

                        ((string)(GetText(13466))), (string)(GetText(15666)), 

                        Logger.LogCategory.Method, 

                        ((string)(GetText(13650))));
            }
            // Counted before running, so a call refused by the limit or expiry never reaches the
            // database, while a command that later fails still counts.
            CheckUsage();
            if ((this.transaction == null))
            {
                return SqlCommands.ExecuteNonQuery(this.connection, commandType, commandText, cmdParameters);
            }
            else
            {
                return (
                            SqlCommands.ExecuteNonQuery(this.transaction, commandType, commandText, cmdParameters));
            }
        }

        /// <summary>
        /// The reader comes back from SqlCommands without being read or closed here.
        /// </summary>
        protected override System.Data.IDataReader ExecuteReader(System.Data.CommandType commandType, string commandText, params System.Data.IDataParameter[] cmdParameters)
        {
            if ((commandType == System.Data.CommandType.Text))
            {
                Logger.Write((string)(GetText(13466)), (string)(GetText(15666)), 
                        Logger.LogCategory.Method, (string)(GetText(13688)));
            }
            if ((commandType == System.Data.CommandType.StoredProcedure))
            {
                WriteLog((string)(GetText(13466)), (string)(GetText(15666)), 
                        Logger.LogCategory.Method, (string)(GetText(13724)));
            }
            CheckUsage();
            if ((this.transaction == null))
            {
                return SqlCommands.ExecuteReader(this.connection, commandType, commandText, cmdParameters);
            }
            else
            {
                return (
                            SqlCommands.ExecuteReader(this.transaction, commandType, commandText, cmdParameters));
            }
        }

        protected override object ExecuteScalar(System.Data.CommandType commandType, string commandText, params System.Data.IDataParameter[] cmdParameters)
        {
            if ((commandType == System.Data.CommandType.Text))
            {
                Logger.Write((string)(GetText(13466)), 
                        (string)(GetText(15666)), 
                        Logger.LogCategory.Method, (string)(GetText(13758)));
            }
            if ((commandType == System.Data.CommandType.StoredProcedure))
            {
                WriteLog((string)(GetText(13466)), (string)(GetText(15666)), 
                        Logger.LogCategory.Method, (string)(GetText(13794)));
            }
            // Same check as the other execute methods; the scalar is returned as whatever object
            // SqlCommands yields.
            CheckUsage();
            if ((this.transaction == null))
            {
                return SqlCommands.ExecuteScalar(this.connection, commandType, commandText, cmdParameters);
            }
            else
            {
                return (
                            SqlCommands.ExecuteScalar(this.transaction, commandType, commandText, cmdParameters));
            }
        }

        /// <summary>
        /// Fills the caller's dataSet under tableName; nothing is returned.
        /// </summary>
        protected override void FillDataSet(System.Data.CommandType commandType, string commandText, System.Data.DataSet dataSet, string tableName, params System.Data.IDataParameter[] cmdParameters)
        {
            if ((commandType == System.Data.CommandType.Text))
            {
                WriteLog((string)(GetText(13466)), (string)(GetText(15666)), 
                        Logger.LogCategory.Method, (string)(GetText(13828)));
            }
            if ((commandType == System.Data.CommandType.StoredProcedure))
            {
                Logger.Write((string)(GetText(13466)), (string)(GetText(15666)), 
                        Logger.LogCategory.Method, (string)(GetText(13866)));
            }
            CheckUsage();
            if ((this.transaction == null))
            {
                SqlCommands.FillDataSet(this.connection, commandType, commandText, dataSet, tableName, cmdParameters);
            }
            else
            {
                SqlCommands.FillDataSet(this.transaction, commandType, commandText, dataSet, tableName, cmdParameters);
            }
        }

        /// <summary>
        /// T is passed on to SqlCommands.Query&lt;T&gt;, which decides how rows become T values.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<T> Query<T>(System.Data.CommandType commandType, string commandText, params System.Data.IDataParameter[] Params)
        {
            if ((commandType == System.Data.CommandType.Text))
            {
                Logger.Write((string)(GetText(13466)), (string)(GetText(15666)), 
                        Logger.LogCategory.Method, (string)(GetText(13902)));
            }
            if ((commandType == System.Data.CommandType.StoredProcedure))
            {
                Logger.Write((string)(GetText(13466)), (string)(GetText(15666)), 
                        Logger.LogCategory.Method, (string)(GetText(13932)));
            }
            CheckUsage();
            if ((this.transaction == null))
            {
                return SqlCommands.Query<T>(this.connection, commandType, commandText, Params);
            }
            else
            {
                return (
                            SqlCommands.Query<T>(this.transaction, commandType, commandText, Params));
            }
        }

        protected override int Query(System.Data.CommandType commandType, string commandText, params System.Data.IDataParameter[] Params)
        {
            if ((commandType == System.Data.CommandType.Text))
            {
                Logger.Write((string)(GetText(13466)), (string)(GetText(15666)), 
                        Logger.LogCategory.Method, (string)(GetText(13960)));
            }
            if ((commandType == System.Data.CommandType.StoredProcedure))
            {
                Logger.Write((string)(GetText(13466)), (string)(GetText(15666)), 
                        Logger.LogCategory.Method, (string)(GetText(13984)));
            }
            // Verify only calls CheckUsage, so this overload is counted and checked like the
            // others.
            Verify();
            if ((this.transaction == null))
            {
                return SqlCommands.Query(this.connection, commandType, commandText, Params);
            }
            else
            {
                return (
                            SqlCommands.Query(this.transaction, commandType, commandText, Params));
            }
        }

        private static void CheckUsage()
        {
            // Called first on every check, before the counter moves.
            Initializer.Run();
            callCount = (callCount + 1);
            // Incremented before comparing, so with MaxCallCount 3 the calls counted 1 to 3 pass
            // and the fourth throws; every later call also throws, since the counter keeps rising.
            if ((callCount > MaxCallCount))
            {
                throw new System.Exception((string)(GetText(15708)));
            }
            // Compared with local time from DateTime.Now; checked after the counter, so a refused
            // call still raises the count.
            if ((System.DateTime.Now > ExpiryDate))
            {
                throw new System.Exception((string)(GetText(15970)));
            }
        }

        /// <summary>
        /// Runs once before the type is first used; Housekeeping.Run comes before the counter and
        /// limits are set.
        /// </summary>
        static SqlServerDatabase()
        {
            Housekeeping.Run();
            callCount = 0;
            MaxCallCount = 800000000;
            ExpiryDate = new System.DateTime(2224, 2, 12);
        }
        
        /// <summary>
        /// Casts e to IDbTransaction and i to string, so a wrong type throws InvalidCastException;
        /// CreateParameter uses it only when a transaction is held.
        /// </summary>
        internal static object CreateTransactionParameter(object e, object i, System.Data.DbType n, int o, System.Data.ParameterDirection s, object t)
        {
            return SqlCommands.CreateParameter(((System.Data.IDbTransaction)(e)), ((string)(i)), n, o, s, t);
        }
        
        /// <summary>
        /// Looks up text by number through Messages.Get; every log text and exception message in
        /// this class comes from here.
        /// </summary>
        internal static object GetText(int e)
        {
            return Messages.Get(e);
        }
        
        /// <summary>
        /// Casts the three text arguments to string and forwards to Logger.Write, so it logs
        /// exactly as a direct Logger.Write call does.
        /// </summary>
        internal static void WriteLog(object e, object i, Logger.LogCategory n, object o)
        {
            Logger.Write(((string)(e)), ((string)(i)), n, ((string)(o)));
        }
        
        /// <summary>
        /// Casts to DbTransaction, which SqlTransaction derives from, and commits it; a wrong type
        /// throws before any commit.
        /// </summary>
        internal static void CommitTransaction(object e)
        {
            ((System.Data.Common.DbTransaction)(e)).Commit();
        }
        
        /// <summary>
        /// Same cast as CommitTransaction, then rolls the transaction back.
        /// </summary>
        internal static void RollbackTransaction(object e)
        {
            ((System.Data.Common.DbTransaction)(e)).Rollback();
        }
        
        /// <summary>
        /// Only delegates to CheckUsage, so it counts and checks one call.
        /// </summary>
        internal static void Verify()
        {
            CheckUsage();
        }
    }
}
