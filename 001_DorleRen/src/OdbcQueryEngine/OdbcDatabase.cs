using System;
using System.Base;
using System.Data;
using System.Data.Odbc;
using DorleRen.Framework.QueryEngine;
using Dispatch;
using QueryEngineCore;
using Resources;
namespace OdbcQueryEngine
{
    #region QueryEngine.Engines
    /// <summary>
    /// Class for Odbc Engine Operations
    /// </summary>
    sealed partial class OdbcDatabase : DatabaseEngineBase
    {
        /// <summary>
        /// Only read by the ConnectionString property here, so it stays null unless another part of
        /// this class assigns it.
        /// </summary>
        private string ConnectionString_ = null;

        /// <summary>
        /// Shared by every call on this instance, and TransactionBegin dereferences it without a
        /// null check, so it must be set before any transaction method runs.
        /// </summary>
        private OdbcConnection cnSource = null;
        /// <summary>
        /// Non-null exactly while a transaction is open. Every executor checks it to route the
        /// command through the transaction instead of the bare connection.
        /// </summary>
        private OdbcTransaction trSource;

        /// <summary>
        /// Gets the type of the data provider.
        /// </summary>
        /// <value>
        /// The type of the data provider.
        /// </value>
        public override DatabaseType DatabaseType
        {
            get { return DatabaseType.Odbc; }
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>
        /// The connection string.
        /// </value>
        public override string ConnectionString
        {
            get { return ConnectionString_; }
        }

        #region Command Parameters
        /// <summary>
        /// To add parameters
        /// </summary>
        /// <param name="Param_Name">A string that represents the name of the parameter.</param>
        /// <param name="Param_Type">One of the System.Data.DbType values.</param>
        /// <param name="Param_Size">The length of the parameter.</param>
        /// <param name="Param_Direction">One of the System.Data.ParameterDirection values.</param>
        /// <param name="Param_Value">An System.Object that is the value of the System.Data.Odbc.OdbcParameter.</param>
        /// <returns></returns>
        protected override IDataParameter CreateParameter(string Param_Name, DbType Param_Type, int Param_Size, ParameterDirection Param_Direction, object Param_Value)
        {
            // A parameter is created against the open transaction when there is one, so it matches
            // the command it will later be attached to.
            if (trSource == null)
                return CommandDispatcher.AddCmdParameters(cnSource, Param_Name, Param_Type, Param_Size, Param_Direction, Param_Value);
            return CommandDispatcher.AddCmdParameters(trSource, Param_Name, Param_Type, Param_Size, Param_Direction, Param_Value);
        }
        #endregion Command Parameters

        #region Trans

        /// <summary>
        /// To begin transaction
        /// </summary>
        public override void TransactionBegin()
        {
            // Traces the call before any work, so a failure to open the connection is still
            // logged.
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13826));
            // Opens the connection only if it is not already open. A connection in another state,
            // such as Connecting or Broken, still reaches Open and may throw there.
            if (!cnSource.State.Equals(ConnectionState.Open))
                cnSource.Open();
            // Calling begin twice reuses the first transaction rather than nesting, so a single
            // commit or rollback ends all work since the first begin.
            if (trSource == null)
                trSource = cnSource.BeginTransaction();
        }

        /// <summary>
        /// To commit transaction and close the connection
        /// </summary>
        public override void TransactionCommit()
        {
            // Commit is skipped when no transaction is open, but the connection is still closed
            // below, so this also serves as a plain close.
            if (trSource != null)
            {
                try
                {
                    trSource.Commit();
                }
                finally
                {
                    // Clearing the field before closing sends later calls back to the
                    // non-transactional connection path.
                    trSource = null;
                }
            }
            // Closes the connection even if it was open before the transaction began. If Commit
            // throws, the field is still cleared but the connection stays open.
            if (!cnSource.State.Equals(ConnectionState.Closed))
                cnSource.Close();
        }

        /// <summary>
        /// To Rollback transaction and close the connection
        /// </summary>
        public override void TransactionRollBack()
        {
            // Mirrors commit: with no open transaction, only the close below happens.
            if (trSource != null)
            {
                try
                {
                    trSource.Rollback();
                }
                finally
                {
                    // Cleared so the next TransactionBegin starts a new transaction instead of reusing
                    // the rolled-back one.
                    trSource = null;
                }
            }
            // If Rollback throws, this close is skipped but the transaction field is still cleared.
            if (!cnSource.State.Equals(ConnectionState.Closed))
                cnSource.Close();
        }
        #endregion Trans

        #region Query Executor

        /// <summary>
        /// To perform an action command
        /// </summary>
        /// <param name="Type">
        /// A <see cref="CommandType"/> that represents the type of given command.
        /// </param>
        /// <param name="Query"> String that represents the query</param>
        /// <param name="cmdParameters">Array of <see cref="OdbcParameter"/>objects.</param>
        /// <returns>The number of rows affected by the command</returns>
        protected override int ExecuteNonQuery(CommandType Type, string Query, params IDataParameter[] cmdParameters)
        {
            // Only Text and StoredProcedure are traced. Any other CommandType, such as
            // TableDirect, runs without a trace entry.
            if (Type == CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13862));
            if (Type == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13902));
            // Same argument in every executor here; nothing in this class varies it.
            ApplicationContext.HashObjectMap(4);
            // Without a transaction the command runs on the bare connection, so each statement
            // stands alone.
            if (trSource == null)
                return CommandDispatcher.ExecuteNonQuery(cnSource, Type, Query, cmdParameters);
            return CommandDispatcher.ExecuteNonQuery(trSource, Type, Query, cmdParameters);
        }

        /// <summary>
        /// To perform a query command and to get data as DataReader
        /// </summary>
        /// <param name="Type">
        /// A <see cref="CommandType"/> that represents the type of given command.
        /// </param>
        /// <param name="Query"> String that represents the query</param>
        /// <param name="cmdParameters">Array of <see cref="OdbcParameter"/>objects.</param>
        /// <returns><see cref="IDataReader"/> object that is loaded with the data that 
        /// is returned after executing the given sql statement.</returns>
        protected override IDataReader ExecuteReader(CommandType Type, string Query, params IDataParameter[] cmdParameters)
        {
            if (Type == CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13940));
            if (Type == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13976));
            ApplicationContext.HashObjectMap(4);
            // The returned reader may depend on this connection. Committing or rolling back closes
            // the connection, so read it fully before ending a transaction.
            if (trSource == null)
                return CommandDispatcher.ExecuteDataReader(cnSource, Type, Query, cmdParameters);
            return CommandDispatcher.ExecuteDataReader(trSource, Type, Query, cmdParameters);
        }

        /// <summary>
        /// To perform a query command and to get data as object
        /// </summary>
        /// <param name="Type">
        /// A <see cref="CommandType"/> that represents the type of given command.
        /// </param>
        /// <param name="Query"> String that represents the query</param>
        /// <param name="cmdParameters">Array of <see cref="OdbcParameter"/>objects.</param>
        /// <returns><see cref="Object"/> object that is loaded with the data that 
        /// is returned after executing the given sql statement.</returns>
        protected override object ExecuteScalar(CommandType Type, string Query, params IDataParameter[] cmdParameters)
        {
            if (Type == CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14010));
            if (Type == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14046));
            ApplicationContext.HashObjectMap(4);
            // Chooses the transaction whenever one is open, so the scalar sees uncommitted changes
            // made earlier in the same transaction.
            if (trSource == null)
                return CommandDispatcher.ExecuteScalar(cnSource, Type, Query, cmdParameters);
            return CommandDispatcher.ExecuteScalar(trSource, Type, Query, cmdParameters);
        }

        /// <summary>
        /// To perform a query command and to fill the given DataSet
        /// </summary>
        /// <param name="Type">
        /// A <see cref="CommandType"/> that represents the type of given command.
        /// </param>
        /// <param name="Query"> String that represents the query</param>
        /// <param name="dsTar"><see cref="DataSet"/> object that is loaded with the data that 
        /// is returned after executing the given sql statement.</param>
        /// <param name="dstParam">Name of the target table.</param>
        /// <param name="cmdParameters">Array of <see cref="OdbcParameter"/>objects.</param>
        protected override void FillDataSet(CommandType Type, string Query, DataSet dsTar, string dstParam, params IDataParameter[] cmdParameters)
        {
            if (Type == CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14080));
            if (Type == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14118));
            ApplicationContext.HashObjectMap(4);
            // The early return keeps the bare-connection and transactional fills exclusive, since
            // a void method cannot end with a single return of either call.
            if (trSource == null)
            {
                // Rows go into dsTar under the table name in dstParam; the caller owns the
                // DataSet.
                CommandDispatcher.ExecuteDataSet(cnSource, Type, Query, dsTar, dstParam, cmdParameters);
                return;
            }
            CommandDispatcher.ExecuteDataSet(trSource, Type, Query, dsTar, dstParam, cmdParameters);
        }
        #endregion Query Executor
    }
    #endregion
}
