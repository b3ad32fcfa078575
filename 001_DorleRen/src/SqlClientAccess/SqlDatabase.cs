/*
 * Runs SQL Server commands for the DataAccessBase contract over one SqlConnection that is built in
 * the constructor and shared by every call. Each execute method and CreateParameter checks the
 * transaction field and calls either a connection-bound or a transaction-bound DataHelper routine.
 * TransactionBegin opens the connection and starts the transaction, and TransactionCommit or
 * TransactionRollBack clears that transaction and closes the connection, so the intended order is
 * Begin, then any executes, then Commit or RollBack. Each async variant wraps the matching
 * synchronous body in Task.Run. Every execute body first passes resource strings to
 * ApplicationContext.PlatformCulture and then calls ApplicationContext.HashObjectMap(7).
 */
using System.Base;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using DataAccess;
using DataAccess2;

namespace SqlClientAccess
{
    internal sealed class SqlDatabase : DataAccessBase
    {
        /// <summary>
        /// Kept only so the ConnectionString property can hand it back, since the connection object
        /// is built from it once in the constructor.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Opened by TransactionBegin and closed by TransactionCommit or TransactionRollBack.
        /// Outside a transaction every other method passes it to DataHelper in whatever state it is
        /// in.
        /// </summary>
        private SqlConnection connection;
        /// <summary>
        /// Non-null only between TransactionBegin and the following Commit or RollBack. Every
        /// method uses its null test to choose between the connection and transaction DataHelper
        /// routines.
        /// </summary>
        private SqlTransaction transaction;

        /// <summary>
        /// Keeps the connection string and builds from it the one connection every call uses.
        /// </summary>
        public SqlDatabase(string connectionString)
        {
            this.connectionString = connectionString;
            this.connection = new SqlConnection(connectionString);
        }

        /// <summary>
        /// Fixed at SQLServer whatever the connection string holds.
        /// </summary>
        public override DorleRen.Framework.QueryEngine.DatabaseType DatabaseType => DorleRen.Framework.QueryEngine.DatabaseType.SQLServer;
        public override string ConnectionString => this.connectionString;

        /// <summary>
        /// Applies the same null test as the execute methods, so a parameter created while a
        /// transaction is active is built from the transaction and otherwise from the connection.
        /// The name, type, size, direction and value pass through unchanged.
        /// </summary>
        protected override IDataParameter CreateParameter(string parameterName, DbType parameterType, int parameterSize, ParameterDirection parameterDirection, object value)
        {
            if (this.transaction == null)
            {
                return DataHelper.BuildConnectionParameter(this.connection, parameterName, parameterType, parameterSize, parameterDirection, value);
            }
            else
            {
                return DataHelper.BuildTransactionParameter(this.transaction, parameterName, parameterType, parameterSize, parameterDirection, value);
            }
        }

        public override void TransactionBegin()
        {
            // Sends three resource strings and TypeId.Method to PlatformCulture before any
            // connection work. Every execute method opens with this same call shape, with a
            // different fourth resource id.
            ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(14752));

            // SqlConnection.Open throws when the connection is already open, so this guard lets
            // Begin run after earlier work has left the connection open.
            if (this.connection.State != ConnectionState.Open)
            {
                this.connection.Open();
            }

            // A second Begin before Commit starts no nested transaction and keeps the first one
            // active. For example, Begin, Begin, Commit commits once and closes the connection, so
            // any work issued after that first Commit runs outside a transaction.
            if (this.transaction == null)
            {
                this.transaction = this.connection.BeginTransaction();
            }
        }

        /// <summary>
        /// With no active transaction this still closes the connection, so calling Commit with
        /// nothing pending acts as a plain close.
        /// </summary>
        public override void TransactionCommit()
        {
            if (this.transaction != null)
            {
                // The field is cleared even when Commit throws, so later calls don't route
                // through the failed transaction.
                try
                {
                    this.transaction.Commit();
                }
                finally
                {
                    this.transaction = null;
                }
            }

            // When Commit throws, the exception leaves the method before this check, so the
            // connection stays open. A later TransactionRollBack then finds a null field and only
            // closes the connection.
            if (this.connection.State != ConnectionState.Closed)
            {
                this.connection.Close();
            }
        }

        /// <summary>
        /// Mirrors TransactionCommit. After a failed Commit it has no transaction left to roll
        /// back, but it still closes the connection.
        /// </summary>
        public override void TransactionRollBack()
        {
            if (this.transaction != null)
            {
                // If Rollback throws, the field is still cleared, but the connection stays open.
                try
                {
                    this.transaction.Rollback();
                }
                finally
                {
                    this.transaction = null;
                }
            }

            if (this.connection.State != ConnectionState.Closed)
            {
                this.connection.Close();
            }
        }

        #region ExecuteNonQuery
        protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Only Text and StoredProcedure reach PlatformCulture here. Any other command type,
            // such as TableDirect, skips both branches but still runs HashObjectMap and the
            // command.
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(14788));
            }
            else if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(14828));
            }

            // Runs on every path whatever the command type, and every execute method in this class
            // passes the same argument.
            ApplicationContext.HashObjectMap(7);

            if (this.transaction == null)
            {
                // Returns the int that DataHelper produces for the command. This method adds
                // nothing to it.
                return DataHelper.ExecuteNonQueryWithParams(this.connection, cmdType, cmdText, cmdParameters);
            }
            else
            {
                return DataHelper.ExecuteTransactionNonQueryWithParams(this.transaction, cmdType, cmdText, cmdParameters);
            }
        }

        /// <summary>
        /// Its resource ids differ from the synchronous ExecuteNonQuery, so each async path passes
        /// its own fourth string to PlatformCulture.
        /// </summary>
        protected override Task<int> ExecuteNonQueryAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            return Task.Run(() => {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20066));
                }
                else if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20116));
                }

                ApplicationContext.HashObjectMap(7);

                // The field is read when the pool task runs, not when ExecuteNonQueryAsync is
                // called. A Commit or Begin in between changes which DataHelper routine runs.
                if (this.transaction == null)
                {
                    return DataHelper.ExecuteNonQueryWithParams(this.connection, cmdType, cmdText, cmdParameters);
                }
                else
                {
                    return DataHelper.ExecuteTransactionNonQueryWithParams(this.transaction, cmdType, cmdText, cmdParameters);
                }
            });
        }
        #endregion

        #region ExecuteReader

        /// <summary>
        /// The reader from DataHelper is returned directly. In transaction mode it comes from the
        /// transaction-bound routine.
        /// </summary>
        protected override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(14866));
            }
            else if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(14902));
            }

            ApplicationContext.HashObjectMap(7);

            // The same connection-or-transaction split as ExecuteNonQuery, routed to the reader
            // routines.
            if (this.transaction == null)
            {
                return DataHelper.ExecuteReaderWithParams(this.connection, cmdType, cmdText, cmdParameters);
            }
            else
            {
                return DataHelper.ExecuteTransactionReaderWithParams(this.transaction, cmdType, cmdText, cmdParameters);
            }
        }

        protected override Task<IDataReader> ExecuteReaderAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Wraps the same steps as ExecuteReader, with its own resource ids for the two command
            // types.
            return Task.Run<IDataReader>(() => {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20164));
                }
                else if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20210));
                }

                ApplicationContext.HashObjectMap(7);

                if (this.transaction == null)
                {
                    return DataHelper.ExecuteReaderWithParams(this.connection, cmdType, cmdText, cmdParameters);
                }
                else
                {
                    return DataHelper.ExecuteTransactionReaderWithParams(this.transaction, cmdType, cmdText, cmdParameters);
                }
            });
        }

        #endregion

        #region ExecuteScalar

        /// <summary>
        /// Returns DataHelper's scalar result as a plain object, so callers cast it themselves.
        /// </summary>
        protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(14936));
            }
            else if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(14972));
            }

            ApplicationContext.HashObjectMap(7);

            if (this.transaction == null)
            {
                return DataHelper.ExecuteScalarWithParams(this.connection, cmdType, cmdText, cmdParameters);
            }
            else
            {
                return DataHelper.ExecuteTransactionScalarWithParams(this.transaction, cmdType, cmdText, cmdParameters);
            }
        }

        protected override Task<object> ExecuteScalarAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Runs the ExecuteScalar steps on a pool thread, with its own pair of resource ids.
            return Task.Run<object>(() => {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20254));
                }
                else if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20300));
                }

                ApplicationContext.HashObjectMap(7);

                if (this.transaction == null)
                {
                    return DataHelper.ExecuteScalarWithParams(this.connection, cmdType, cmdText, cmdParameters);
                }
                else
                {
                    return DataHelper.ExecuteTransactionScalarWithParams(this.transaction, cmdType, cmdText, cmdParameters);
                }
            });
        }

        #endregion

        #region ExecuteDataSet

        /// <summary>
        /// Returns nothing. The caller's DataSet is filled under tableName by one of two DataHelper
        /// fill routines, chosen by the transaction test.
        /// </summary>
        protected override void ExecuteDataset(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(15006));
            }
            else if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(15044));
            }

            ApplicationContext.HashObjectMap(7);

            if (this.transaction == null)
            {
                DataHelper.FillDataSetFull(this.connection, cmdType, cmdText, ds, tableName, cmdParameters);
            }
            else
            {
                DataHelper.FillTransactionDataSetFull(this.transaction, cmdType, cmdText, ds, tableName, cmdParameters);
            }
        }

        protected override Task ExecuteDatasetAsync(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            // Fills ds on a pool thread, so the DataSet is only complete once the returned Task
            // has finished.
            return Task.Run(() => {
                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20344));
                }
                else if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20392));
                }

                ApplicationContext.HashObjectMap(7);

                if (this.transaction == null)
                {
                    DataHelper.FillDataSetFull(this.connection, cmdType, cmdText, ds, tableName, cmdParameters);
                }
                else
                {
                    DataHelper.FillTransactionDataSetFull(this.transaction, cmdType, cmdText, ds, tableName, cmdParameters);
                }
            });
        }

        #endregion

        #region ExecuteObject
        
        protected override IEnumerable<T> Execute<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            // Written as two separate if statements instead of if/else. Because a command type
            // cannot equal both values, at most one PlatformCulture call happens, just as in the
            // else-if methods.
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(15080));
            }

            if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(15110));
            }

            ApplicationContext.HashObjectMap(7);

            if (this.transaction == null)
            {
                // Returns the IEnumerable<T> from DataHelper's list routine for the connection
                // path. The transaction path below uses its transaction counterpart.
                return DataHelper.QueryListWithParams<T>(this.connection, cmdType, cmdText, Params);
            }
            else
            {
                return DataHelper.QueryTransactionListWithParams<T>(this.transaction, cmdType, cmdText, Params);
            }
        }

        protected override Task<IEnumerable<T>> ExecuteAsync<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            // The explicit type argument makes Task.Run return Task<IEnumerable<T>> to match the
            // override's signature.
            return Task.Run<IEnumerable<T>>(() => {

                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20438));
                }

                if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20478));
                }

                ApplicationContext.HashObjectMap(7);

                if (this.transaction == null)
                {
                    return DataHelper.QueryListWithParams<T>(this.connection, cmdType, cmdText, Params);
                }
                else
                {
                    return DataHelper.QueryTransactionListWithParams<T>(this.transaction, cmdType, cmdText, Params);
                }
            });
        }

        #endregion
        #region Execute

        /// <summary>
        /// Without a transaction this calls DataHelper.ExecuteCommandNonQueryWithParams. With one it calls the
        /// transaction variant, which sits apart from the one used by ExecuteNonQuery.
        /// </summary>
        protected override int Execute(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            // Uses its own resource ids, separate from ExecuteNonQuery, even though both return an
            // int count for a command.
            if (cmdType == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(15138));
            }

            if (cmdType == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(15162));
            }

            ApplicationContext.HashObjectMap(7);

            // The branch test matches the other methods, but the routine names point to
            // DataHelper's command-style non-query pair, not the pair used by ExecuteNonQuery.
            if (this.transaction == null)
            {
                return DataHelper.ExecuteCommandNonQueryWithParams(this.connection, cmdType, cmdText, Params);
            }
            else
            {
                return DataHelper.ExecuteTransactionCommandNonQueryWithParams(this.transaction, cmdType, cmdText, Params);
            }
        }

        /// <summary>
        /// This non-generic overload returns Task&lt;int&gt; and sits beside the generic
        /// ExecuteAsync&lt;T&gt;. The call form decides which one runs: with a type argument the
        /// list query runs, without one the command count.
        /// </summary>
        protected override Task<int> ExecuteAsync(CommandType cmdType, string cmdText, params IDataParameter[] Params)
        {
            return Task.Run(() => {

                if (cmdType == CommandType.Text)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20516));
                }

                if (cmdType == CommandType.StoredProcedure)
                {
                    ApplicationContext.PlatformCulture(GetResourceString(14642), GetResourceString(15366), ApplicationContext.TypeId.Method, GetResourceString(20550));
                }

                ApplicationContext.HashObjectMap(7);

                if (this.transaction == null)
                {
                    return DataHelper.ExecuteCommandNonQueryWithParams(this.connection, cmdType, cmdText, Params);
                }
                else
                {
                    return DataHelper.ExecuteTransactionCommandNonQueryWithParams(this.transaction, cmdType, cmdText, Params);
                }
            });
        }

        #endregion

        /// <summary>
        /// All resource lookups in the class go through this helper, which passes the numeric id to
        /// Resources.ResourceStrings.qx67IuhTRW and returns its result.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return Resources.ResourceStrings.qx67IuhTRW(id);
        }
    }
}
