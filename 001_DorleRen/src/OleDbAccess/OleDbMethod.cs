/*
 * Runs OLE DB commands over one connection that is built when the object is created. Each call
 * goes either through that connection or through an open transaction. The tran field is the shared
 * switch. TransactionBegin opens the connection if needed and starts a transaction once. Every
 * execute, fill, query and parameter call checks tran to pick the connection-based or
 * transaction-based DataHelper method, and TransactionCommit or TransactionRollBack end the
 * transaction, clear the field and close the connection. Each command method records a message for
 * Text and StoredProcedure commands and calls HashObjectMap(5) before dispatching; the async
 * variants do the same work inside Task.Run.
 */
using System;
using System.Base;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DataAccess;
using DataAccess2;
using DorleRen.Framework.QueryEngine;
using static System.Base.ApplicationContext;

namespace OleDbAccess
{
    /// <summary>
    /// Overrides the DataAccessBase members for OLE DB. Because the class is sealed, no subclass
    /// can change how the transaction state below is kept or read.
    /// </summary>
    internal sealed class OleDbMethod
        : DataAccessBase
    {
        /// <summary>
        /// Kept exactly as passed in, so ConnectionString returns the caller's text rather than
        /// reading it back from the connection object.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// One connection per instance, shared by every call, including async ones that run on
        /// thread-pool threads. Within this class only TransactionBegin opens it, and only commit
        /// or rollback close it.
        /// </summary>
        private OleDbConnection con;
        /// <summary>
        /// Null means no transaction is active. Only TransactionBegin sets it, and only
        /// TransactionCommit and TransactionRollBack reset it to null.
        /// </summary>
        private OleDbTransaction tran;

        /// <summary>
        /// Keeps the connection string and builds from it the one connection every call uses.
        /// </summary>
        public OleDbMethod(string connectionString)
        {
            this._connectionString = connectionString;
            // Creating the OleDbConnection does not open it, so the instance starts with a Closed
            // connection.
            this.con = new OleDbConnection(connectionString);
        }


        /// <summary>
        /// Returns a fixed OleDb value whatever the connection string holds, so callers can
        /// identify the provider without touching the connection.
        /// </summary>
        public override DatabaseType DatabaseType
        {
            // NoInlining, used on every member here, keeps each call as its own frame in stack
            // traces.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return DatabaseType.OleDb;
            }
        }

        public override string ConnectionString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the constructor argument unchanged, including null if null was passed.
                return this._connectionString;
            }
        }


        #region [=====TRANSACTION=====]

        /// <summary>
        /// The choice between connection and transaction is made when the parameter is created. A
        /// parameter built before TransactionBegin goes through the connection helper even if the
        /// command that uses it runs inside the transaction later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IDataParameter CreateParameter(string parameterName,
                                                          DbType dbType,
                                                          int size,
                                                          ParameterDirection direction,
                                                          object value)
        {
            // Example: after TransactionBegin, tran is non-null, so BuildTransactionParameter
            // receives the transaction. After TransactionCommit, tran is null again and
            // BuildConnectionParameter receives the connection.
            if (tran == null)
                return DataHelper.BuildConnectionParameter(this.con, parameterName, dbType, size, direction, value);
            else
                return DataHelper.BuildTransactionParameter(this.tran, parameterName, dbType, size, direction, value);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TransactionBegin()
        {
            ConnectionState state;

            // The message is written before any work, so it appears even when Open below throws.
            PlatformCulture("Method", "TransactionBegin", TypeId.Method, "Begining Transaction");

            state = this.con.State;

            // Open is skipped when the connection is already open, so a second TransactionBegin
            // does not call Open again on an open connection.
            if (!state.Equals(ConnectionState.Open))
                this.con.Open();

            // A second TransactionBegin while a transaction is active keeps the existing one.
            // There is no nesting, so one commit or rollback ends all the work since the first
            // begin.
            if (this.tran == null)
                this.tran = this.con.BeginTransaction();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TransactionCommit()
        {
            try
            {
                // Without a prior TransactionBegin this does nothing, and the method only closes
                // the connection.
                if (this.tran != null)
                    this.tran.Commit();
            }
            finally
            {
                // The field is cleared even when no transaction was active or Commit throws. From
                // here on, every call takes the connection path.
                this.tran = null;
            }

            // This line runs only if Commit did not throw; an exception leaves the method right
            // after the finally block and the connection stays open. After a normal close, the
            // next TransactionBegin has to open the connection again.
            if (!this.con.State.Equals(ConnectionState.Closed))
                this.con.Close();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TransactionRollBack()
        {
            try
            {
                // As with commit, calling this without an active transaction only closes the
                // connection.
                if (this.tran != null)
                    this.tran.Rollback();
            }
            finally
            {
                // The field is cleared, even when Rollback throws, so later calls run outside the
                // rolled-back transaction rather than on a completed one.
                this.tran = null;
            }
            // Skipped when Rollback throws, because the exception leaves the method after the
            // finally block, so the connection is left in its current state.
            if (!this.con.State.Equals(ConnectionState.Closed))
                this.con.Close();
        }

        #endregion



        #region [=====NON ASYNCHRONIZED=====]


        /// <summary>
        /// Returns the int from the helper unchanged. When tran is set, the transaction is passed
        /// instead of the connection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override int ExecuteNonQuery(CommandType cmdType,
                                               string cmdText,
                                               params IDataParameter[] cmdParameters)
        {
            
            // Only Text and StoredProcedure produce a message. CommandType.TableDirect matches
            // neither test and runs with no message.
            if (cmdType == CommandType.Text)
                PlatformCulture("Method", "ExecuteNonQueryMethod", TypeId.Method, "OleDB Text Query running");
            else if (cmdType == CommandType.StoredProcedure)
                PlatformCulture("Method", "ExecuteNonQueryMethod", TypeId.Method, "OleDB Stored Procedure running");

            // The same call with the same argument comes before dispatch in every command method,
            // sync and async alike.
            HashObjectMap(5);

            // This test of tran decides which helper runs. It is repeated in every command method,
            // so any new method must keep it to stay inside an active transaction.
            if (this.tran == null)
                return DataHelper.ExecuteNonQueryWithParams(con,
                                                            cmdType,
                                                            cmdText,
                                                            cmdParameters);

            return DataHelper.ExecuteTransactionNonQueryWithParams(this.tran,
                                                                   cmdType,
                                                                   cmdText,
                                                                   cmdParameters);
        }



        /// <summary>
        /// The reader is handed straight to the caller; nothing in this class closes or disposes
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IDataReader ExecuteReader(CommandType cmdType,
                                                     string cmdText,
                                                     params IDataParameter[] cmdParameters)
        {

            if (cmdType == CommandType.Text)
                PlatformCulture("Method", "ExecuteReaderMethod", TypeId.Method, "OleDB Text Query running");
            else if (cmdType == CommandType.StoredProcedure)
                PlatformCulture("Method", "ExecuteReaderMethod", TypeId.Method, "OleDB Stored Procedure running");

            HashObjectMap(5);

            // With no transaction, the reader is produced on the shared connection, the same
            // object TransactionBegin later opens and the commit or rollback methods close.
            if (this.tran == null)
                return DataHelper.ExecuteReaderWithParams(this.con,
                                                          cmdType,
                                                          cmdText,
                                                          cmdParameters);

            return DataHelper.ExecuteTransactionReaderWithParams(this.tran,
                                                                 cmdType,
                                                                 cmdText,
                                                                 cmdParameters);
        }



        /// <summary>
        /// The scalar result is passed through as the helper returns it, with no conversion or null
        /// handling here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override object ExecuteScalar(CommandType cmdType,
                                                string cmdText,
                                                params IDataParameter[] cmdParameters)
        {

            if (cmdType == CommandType.Text)
                PlatformCulture("Method", "ExecuteScaleMethod", TypeId.Method, "OleDB Text Query running");
            else if (cmdType == CommandType.StoredProcedure)
                PlatformCulture("Method", "ExecuteScaleMethod", TypeId.Method, "OleDB Stored Procedure running");

            HashObjectMap(5);

            if (this.tran == null)
                return DataHelper.ExecuteScalarWithParams(this.con,
                                                          cmdType,
                                                          cmdText,
                                                          cmdParameters);

            return DataHelper.ExecuteTransactionScalarWithParams(this.tran,
                                                                 cmdType,
                                                                 cmdText,
                                                                 cmdParameters);

        }


        /// <summary>
        /// Results go into the caller's ds under tableName, and nothing is returned, so the caller
        /// reads them from ds after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExecuteDataset(CommandType cmdType,
                                               string cmdText,
                                               DataSet ds,
                                               string tableName,
                                               params IDataParameter[] cmdParameters)
        {

            if (cmdType == CommandType.Text)
                PlatformCulture("Method", "ExecuteInsertMethod", TypeId.Method, "OleDB Text Query running");
            else if (cmdType == CommandType.StoredProcedure)
                PlatformCulture("Method", "ExecuteInsertMethod", TypeId.Method, "OleDB Stored Procedure running");

            HashObjectMap(5);

            // The same ds and tableName go to both helpers; only the first argument changes
            // between connection and transaction.
            if (this.tran == null)
                DataHelper.FillDataSetFull(this.con,
                                           cmdType,
                                           cmdText,
                                           ds,
                                           tableName,
                                           cmdParameters);
            else
                DataHelper.FillTransactionDataSetFull(this.tran,
                                                      cmdType,
                                                      cmdText,
                                                      ds,
                                                      tableName,
                                                      cmdParameters);
        }


        /// <summary>
        /// T is only forwarded to the helper. No mapping or materialisation of the sequence happens
        /// in this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<T> Execute<T>(CommandType cmdType,
                                                     string cmdText,
                                                     params IDataParameter[] Params)
        {

            if (cmdType == CommandType.Text)
                PlatformCulture("Method", "ExecuteCmdMethod", TypeId.Method, "OleDB Text Query running");
            else if (cmdType == CommandType.StoredProcedure)
                PlatformCulture("Method", "ExecuteCmdMethod", TypeId.Method, "OleDB Stored Procedure running");

            HashObjectMap(5);

            // The sequence from the helper is returned as is, so when it is enumerated depends on
            // that helper.
            if (this.tran == null)
                return DataHelper.QueryListWithParams<T>(this.con,
                                                         cmdType,
                                                         cmdText,
                                                         Params);

            return DataHelper.QueryTransactionListWithParams<T>(this.tran,
                                                                cmdType,
                                                                cmdText,
                                                                Params);

        }



        /// <summary>
        /// Uses the ExecuteCommand helper variants, not the ones ExecuteNonQuery uses, though both
        /// overloads return an int count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override int Execute(CommandType cmdType,
                                       string cmdText,
                                       params IDataParameter[] Params)
        {


            if (cmdType == CommandType.Text)
                PlatformCulture("Method", "ExecuteCmdMethod", TypeId.Method, "OleDB Text Query running");
            else if (cmdType == CommandType.StoredProcedure)
                PlatformCulture("Method", "ExecuteCmdMethod", TypeId.Method, "OleDB Stored Procedure running");

            HashObjectMap(5);

            if (this.tran == null)
                return DataHelper.ExecuteCommandNonQueryWithParams(this.con,
                                                                   cmdType,
                                                                   cmdText,
                                                                   Params);

            return DataHelper.ExecuteTransactionCommandNonQueryWithParams(this.tran,
                                                                          cmdType,
                                                                          cmdText,
                                                                          Params);
        }


        #endregion



        #region [=====ASYNCHRONIZED=====]

        /// <summary>
        /// The whole body runs inside Task.Run, so tran is read when the delegate runs on a pool
        /// thread, not when this method is called. A TransactionCommit between the call and the run
        /// sends the command down the connection path. Exceptions surface through the returned task
        /// rather than from this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Task<int> ExecuteNonQueryAsync(CommandType cmdType,
                                                          string cmdText,
                                                          params IDataParameter[] cmdParameters)
        {

            return Task.Run(() =>
            {
                
                // The message is written on the pool thread, after this method has already
                // returned its task.
                if (cmdType == CommandType.Text)
                    PlatformCulture("Method", "ExecuteNonQueryMethodAsync", TypeId.Method, "OleDB Text Query running");
                else if (cmdType == CommandType.StoredProcedure)
                    PlatformCulture("Method", "ExecuteNonQueryMethodAsync", TypeId.Method, "OleDB Stored Procedure running");

                HashObjectMap(5);

                // The value of tran seen here may differ from its value when the caller started
                // the task, because another thread can run commit or begin in between.
                if (this.tran == null)
                    return DataHelper.ExecuteNonQueryWithParams(this.con,
                                                                cmdType,
                                                                cmdText,
                                                                cmdParameters);

                return DataHelper.ExecuteTransactionNonQueryWithParams(this.tran,
                                                                       cmdType,
                                                                       cmdText,
                                                                       cmdParameters);
            });
        }


        /// <summary>
        /// Two async calls started together share the same con and tran fields, and each reads them
        /// on its own pool thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Task<IDataReader> ExecuteReaderAsync(CommandType cmdType,
                                                                string cmdText,
                                                                params IDataParameter[] cmdParameters)
        {

            // The reader becomes the task's result; as in the sync version, the caller owns it.
            return Task.Run(() =>
            {

                if (cmdType == CommandType.Text)
                    PlatformCulture("Method", "ExecuteReaderMethodAsync", TypeId.Method, "OleDB Text Query running");
                else if (cmdType == CommandType.StoredProcedure)
                    PlatformCulture("Method", "ExecuteReaderMethodAsync", TypeId.Method, "OleDB Stored Procedure running");

                HashObjectMap(5);

                if (this.tran == null)
                    return DataHelper.ExecuteReaderWithParams(this.con,
                                                              cmdType,
                                                              cmdText,
                                                              cmdParameters);

                return DataHelper.ExecuteTransactionReaderWithParams(this.tran,
                                                                     cmdType,
                                                                     cmdText,
                                                                     cmdParameters);

            });
        }


        /// <summary>
        /// The scalar is wrapped as the Task&lt;object&gt; result unchanged, with the same timing
        /// rules for tran as the other async methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Task<object> ExecuteScalarAsync(CommandType cmdType,
                                                           string cmdText,
                                                           params IDataParameter[] cmdParameters)
        {

            return Task.Run(() =>
            {

                if (cmdType == CommandType.Text)
                    PlatformCulture("Method", "ExecuteScaleMethodAsync", TypeId.Method, "OleDB Text Query running");
                else if (cmdType == CommandType.StoredProcedure)
                    PlatformCulture("Method", "ExecuteScaleMethodAsync", TypeId.Method, "OleDB Stored Procedure running");

                HashObjectMap(5);

                if (this.tran == null)
                    return DataHelper.ExecuteScalarWithParams(this.con,
                                                              cmdType,
                                                              cmdText,
                                                              cmdParameters);

                return DataHelper.ExecuteTransactionScalarWithParams(this.tran,
                                                                     cmdType,
                                                                     cmdText,
                                                                     cmdParameters);

            });
        }


        /// <summary>
        /// ds is filled on a pool thread, so the caller should not read it until the returned task
        /// has completed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Task ExecuteDatasetAsync(CommandType cmdType,
                                                    string cmdText,
                                                    DataSet ds,
                                                    string tableName,
                                                    params IDataParameter[] cmdParameters)
        {

            // The delegate returns nothing, so Task.Run yields a plain Task. Any fill exception is
            // stored in that task.
            return Task.Run(() =>
            {

                if (cmdType == CommandType.Text)
                    PlatformCulture("Method", "ExecuteInsertMethodAsync", TypeId.Method, "OleDB Text Query running");
                else if (cmdType == CommandType.StoredProcedure)
                    PlatformCulture("Method", "ExecuteInsertMethodAsync", TypeId.Method, "OleDB Stored Procedure running");

                HashObjectMap(5);

                // The branch on tran is made inside the delegate, so the fill joins whichever
                // transaction is active when the task runs.
                if (this.tran == null)
                    DataHelper.FillDataSetFull(this.con,
                                               cmdType,
                                               cmdText,
                                               ds,
                                               tableName,
                                               cmdParameters);

                else
                    DataHelper.FillTransactionDataSetFull(this.tran,
                                                          cmdType,
                                                          cmdText,
                                                          ds,
                                                          tableName,
                                                          cmdParameters);

            });
        }


        /// <summary>
        /// Wraps the helper's sequence in a task. The transaction choice follows the same run-time
        /// read of tran as the other async methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Task<IEnumerable<T>> ExecuteAsync<T>(CommandType cmdType,
                                                                string cmdText,
                                                                params IDataParameter[] Params)
        {

            return Task.Run(() =>
            {

                if (cmdType == CommandType.Text)
                    PlatformCulture("Method", "ExecuteCmdMethodAsync", TypeId.Method, "OleDB Text Query running");
                else if (cmdType == CommandType.StoredProcedure)
                    PlatformCulture("Method", "ExecuteCmdMethodAsync", TypeId.Method, "OleDB Stored Procedure running");

                HashObjectMap(5);

                if (this.tran == null)
                    return DataHelper.QueryListWithParams<T>(this.con,
                                                             cmdType,
                                                             cmdText,
                                                             Params);

                else
                    return DataHelper.QueryTransactionListWithParams<T>(this.tran,
                                                                        cmdType,
                                                                        cmdText,
                                                                        Params);

            });
        }


        /// <summary>
        /// The async form of the int Execute overload, with the same ExecuteCommand helpers. The
        /// count becomes the task's result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Task<int> ExecuteAsync(CommandType cmdType,
                                                  string cmdText,
                                                  params IDataParameter[] Params)
        {

            return Task.Run(() =>
            {

                if (cmdType == CommandType.Text)
                    PlatformCulture("Method", "ExecuteCmdMethodAsync", TypeId.Method, "OleDB Text Query running");
                else if (cmdType == CommandType.StoredProcedure)
                    PlatformCulture("Method", "ExecuteCmdMethodAsync", TypeId.Method, "OleDB Stored Procedure running");

                HashObjectMap(5);

                // As in the other async methods, which helper runs depends on tran when the pool
                // thread reaches this test.
                if (this.tran == null)
                    return DataHelper.ExecuteCommandNonQueryWithParams(this.con,
                                                                       cmdType,
                                                                       cmdText,
                                                                       Params);

                return DataHelper.ExecuteTransactionCommandNonQueryWithParams(this.tran,
                                                                              cmdType,
                                                                              cmdText,
                                                                              Params);

            });
        }

        #endregion
    }
}
