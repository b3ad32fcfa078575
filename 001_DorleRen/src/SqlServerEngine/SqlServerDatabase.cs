/*
 * Wraps a SQL Server connection behind the BaseDatabase query surface, with at most one
 * SqlTransaction open at a time. TransactionBegin opens the connection and starts the transaction.
 * TransactionCommit or TransactionRollBack ends it, clears the field and closes the connection.
 * Every execute method checks the shared transaction field: when it is set, the command goes
 * through the transaction overload of NativeDatabaseBridge, otherwise through the plain
 * connection. The static helpers at the end take object arguments and cast them to the ADO.NET
 * types they need.
 */
using System;
using System.Base;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using DorleRen.Framework.QueryEngine;

namespace SqlServerEngine
{
    /// <summary>
    /// Sealed SQL Server implementation of BaseDatabase whose per-instance state is one connection
    /// and an optional transaction on it.
    /// </summary>
    internal sealed class SqlServerDatabase : BaseDatabase
    {
        private string connectionString;
        private SqlConnection connection;
        /// <summary>
        /// Null means no transaction is active; TransactionBegin sets it and commit or rollback
        /// clear it back to null.
        /// </summary>
        private SqlTransaction transaction;

        #region information

        public override DatabaseType DatabaseType
        {
            get
            {
                return DatabaseType.SQLServer;
            }
        }

        public override string ConnectionString
        {
            get
            {
                return connectionString;
            }
        }

        #endregion information

        #region methods

        /// <summary>
        /// Builds a parameter tied to the active transaction when there is one, otherwise to the
        /// connection, so parameters match the path later used to run the command.
        /// </summary>
        protected override IDataParameter CreateParameter(string name, DbType type, int size, ParameterDirection direction, object value)
        {
            if (this.transaction == null)
            {
                return NativeDatabaseBridge.CreateParameters(this.connection, name, type, size, direction, value);
            }
            else
            {
                // CreateTransactionParameter casts the name back to string and the transaction to
                // IDbTransaction before calling the bridge.
                return (IDataParameter)CreateTransactionParameter(transaction, name, type, size, direction, value);
            }
        }

        /// <summary>
        /// Calling this twice in a row is harmless: the second call finds the connection Open and
        /// the transaction non-null and does nothing more, so transactions do not nest.
        /// </summary>
        public override void TransactionBegin()
        {
            ApplicationContext.PlatformCulture(StringResources.GetAlphaNumericString(13716), (string)ResolveText(14440), ApplicationContext.TypeId.Method, (string)ResolveText(13826));
            // Any state other than Open, such as Closed, triggers an Open call before the
            // transaction is started, because a transaction can only begin on an open connection.
            if (!GetConnectionState(this.connection).Equals(ConnectionState.Open))
            {
                OpenConnection(this.connection);
            }
            if (this.transaction == null)
            {
                transaction = (SqlTransaction)StartTransaction(this.connection);
            }
        }

        /// <summary>
        /// Ends the transaction and always releases the connection, even when no transaction was
        /// active.
        /// </summary>
        public override void TransactionCommit()
        {
            try
            {
                if (this.transaction != null)
                {
                    CommitTransaction(transaction);
                }
            }
            finally
            {
                // Runs in finally, so a failed Commit still leaves the object with no transaction
                // and a closed connection, ready for a fresh TransactionBegin.
                this.transaction = null;

                System.Data.ConnectionState state = GetConnectionState(this.connection);
                // Closing is skipped only when the state is already Closed, so calling commit with
                // no prior begin closes nothing twice.
                if (!state.Equals(ConnectionState.Closed))
                {
                    CloseConnection(this.connection);
                }
            }
        }

        /// <summary>
        /// Mirrors TransactionCommit but undoes the work, reading connection.State and calling
        /// Close directly instead of through the static helpers.
        /// </summary>
        public override void TransactionRollBack()
        {
            try
            {
                if (this.transaction != null)
                {
                    // Rollback runs before the close; the field is cleared and the connection
                    // closed even if Rollback throws.
                    RollbackTransaction(transaction);
                }
            }
            finally
            {
                this.transaction = null;

                System.Data.ConnectionState state = this.connection.State;
                if (!state.Equals(ConnectionState.Closed))
                {
                    this.connection.Close();
                }
            }
        }

        #region Protected Methods

        /// <summary>
        /// Runs a command and returns the count from the bridge, inside the current transaction if
        /// one exists.
        /// </summary>
        protected override int ExecuteNonQueryInternal(CommandType mode, string query, params IDataParameter[] cmdParameters)
        {
            // Text and StoredProcedure each pass a different resource string to PlatformCulture;
            // any other CommandType skips both calls and goes straight to HashObjectMap.
            if (mode == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(StringResources.GetAlphaNumericString(13716), (string)ResolveText(14440), ApplicationContext.TypeId.Method, StringResources.GetAlphaNumericString(13862));
            }

            if (mode == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture((string)ResolveText(13716), StringResources.GetAlphaNumericString(14440), ApplicationContext.TypeId.Method, StringResources.GetAlphaNumericString(13902));
            }

            ApplicationContext.HashObjectMap(7);

            // Choosing the transaction overload is what makes commands issued between
            // TransactionBegin and commit or rollback part of that transaction.
            if (this.transaction == null)
            {
                return NativeDatabaseBridge.ExecuteNonQueryInternal(this.connection, mode, query, cmdParameters);
            }
            else
            {
                return NativeDatabaseBridge.ExecuteNonQueryInternal(this.transaction, mode, query, cmdParameters);
            }
        }

        /// <summary>
        /// Returns the bridge's reader; the connection or transaction it depends on must stay open
        /// while it is read, so commit or rollback must wait until the reader is finished.
        /// </summary>
        protected override IDataReader ExecuteReaderInternal(CommandType mode, string query, params IDataParameter[] cmdParameters)
        {
            if (mode == CommandType.Text)
            {
                ApplicationContext.PlatformCulture((string)ResolveText(13716), StringResources.GetAlphaNumericString(14440), ApplicationContext.TypeId.Method, (string)ResolveText(13940));
            }

            if (mode == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture((string)ResolveText(13716), (string)ResolveText(14440), ApplicationContext.TypeId.Method, StringResources.GetAlphaNumericString(13976));
            }

            ApplicationContext.HashObjectMap(7);

            if (this.transaction == null)
            {
                return NativeDatabaseBridge.ExecuteReaderInternal(this.connection, mode, query, cmdParameters);
            }
            else
            {
                return NativeDatabaseBridge.ExecuteReaderInternal(this.transaction, mode, query, cmdParameters);
            }
        }

        /// <summary>
        /// Same routing as the other execute methods, returning the single object the bridge
        /// produces.
        /// </summary>
        protected override object ExecuteScalarInternal(CommandType mode, string query, params IDataParameter[] cmdParameters)
        {
            if (mode == CommandType.Text)
            {
                ApplicationContext.PlatformCulture((string)ResolveText(13716), (string)ResolveText(14440), ApplicationContext.TypeId.Method, (string)ResolveText(14010));
            }

            if (mode == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture((string)ResolveText(13716), (string)ResolveText(14440), ApplicationContext.TypeId.Method, (string)ResolveText(14046));
            }

            ApplicationContext.HashObjectMap(7);

            if (this.transaction == null)
            {
                return NativeDatabaseBridge.ExecuteScalarInternal(this.connection, mode, query, cmdParameters);
            }
            else
            {
                return NativeDatabaseBridge.ExecuteScalarInternal(this.transaction, mode, query, cmdParameters);
            }
        }

        /// <summary>
        /// Fills the caller's DataSet in place through NativeDatabaseBridge.Load, passing ExMsg
        /// through unchanged.
        /// </summary>
        protected override void FillDataSet(CommandType mode, string query, DataSet ds, string ExMsg, params IDataParameter[] cmdParameters)
        {
            if (mode == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(StringResources.GetAlphaNumericString(13716), (string)ResolveText(14440), ApplicationContext.TypeId.Method, (string)ResolveText(14080));
            }
            if (mode == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture((string)ResolveText(13716), StringResources.GetAlphaNumericString(14440), ApplicationContext.TypeId.Method, StringResources.GetAlphaNumericString(14118));
            }
            ApplicationContext.HashObjectMap(7);
            if (this.transaction == null)
            {
                NativeDatabaseBridge.Load(this.connection, mode, query, ds, ExMsg, cmdParameters);
            }
            else
            {
                NativeDatabaseBridge.Load(this.transaction, mode, query, ds, ExMsg, cmdParameters);
            }
        }

        /// <summary>
        /// Generic overload that returns the bridge's sequence of T rather than a count, despite
        /// sharing the QueryCount name with the int overload below.
        /// </summary>
        protected override IEnumerable<T> QueryCount<T>(CommandType mode, string query, params IDataParameter[] Params)
        {
            if (mode == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(StringResources.GetAlphaNumericString(13716), StringResources.GetAlphaNumericString(14440), ApplicationContext.TypeId.Method, StringResources.GetAlphaNumericString(14154));
            }

            if (mode == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(StringResources.GetAlphaNumericString(13716), StringResources.GetAlphaNumericString(14440), ApplicationContext.TypeId.Method, StringResources.GetAlphaNumericString(14184));
            }

            ApplicationContext.HashObjectMap(7);

            if (this.transaction == null)
            {
                return NativeDatabaseBridge.ExecuteQInternal<T>(this.connection, mode, query, Params);
            }
            else
            {
                return NativeDatabaseBridge.ExecuteQInternal<T>(this.transaction, mode, query, Params);
            }
        }

        /// <summary>
        /// Non-generic overload returning the int produced by ExecuteQInternal on the chosen
        /// connection or transaction.
        /// </summary>
        protected override int QueryCount(CommandType mode, string query, params IDataParameter[] Params)
        {
            if (mode == CommandType.Text)
            {
                ApplicationContext.PlatformCulture(StringResources.GetAlphaNumericString(13716), (string)ResolveText(14440), ApplicationContext.TypeId.Method, (string)ResolveText(14212));
            }

            if (mode == CommandType.StoredProcedure)
            {
                ApplicationContext.PlatformCulture(StringResources.GetAlphaNumericString(13716), StringResources.GetAlphaNumericString(14440), ApplicationContext.TypeId.Method, (string)ResolveText(14236));
            }

            ApplicationContext.HashObjectMap(7);

            if (this.transaction == null)
            {
                return NativeDatabaseBridge.ExecuteQInternal(this.connection, mode, query, Params);
            }
            else
            {
                return NativeDatabaseBridge.ExecuteQInternal(this.transaction, mode, query, Params);
            }
        }

        #endregion Protected Methods

        #endregion methods

        /// <summary>
        /// All arguments arrive as object; a transaction that is not an IDbTransaction or a name
        /// that is not a string throws InvalidCastException.
        /// </summary>
        internal static object CreateTransactionParameter(object e, object i, DbType o, int s, ParameterDirection t, object x)
        {
            return NativeDatabaseBridge.CreateParameters((IDbTransaction)e, (string)i, o, s, t, x);
        }

        /// <summary>
        /// Thin wrapper returning the resource string as object, so callers cast it back to string.
        /// </summary>
        internal static object ResolveText(int e)
        {
            return StringResources.GetAlphaNumericString(e);
        }

        /// <summary>
        /// Works for any DbConnection, not only SqlConnection, since it casts to the base type.
        /// </summary>
        internal static System.Data.ConnectionState GetConnectionState(object o)
        {
            return ((DbConnection)o).State;
        }

        internal static void OpenConnection(object o)
        {
            ((DbConnection)o).Open();
        }

        /// <summary>
        /// Unlike the other helpers this casts to SqlConnection, so only a SQL Server connection
        /// can start a transaction here; the result is cast to SqlTransaction in TransactionBegin.
        /// </summary>
        internal static object StartTransaction(object o)
        {
            return ((SqlConnection)o).BeginTransaction();
        }

        internal static void CommitTransaction(object o)
        {
            ((DbTransaction)o).Commit();
        }

        /// <summary>
        /// Called from TransactionCommit only after checking the state is not Closed.
        /// </summary>
        internal static void CloseConnection(object o)
        {
            ((DbConnection)o).Close();
        }

        internal static void RollbackTransaction(object o)
        {
            ((DbTransaction)o).Rollback();
        }
    }
}
