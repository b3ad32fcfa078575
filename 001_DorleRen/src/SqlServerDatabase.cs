/*
 * Implements the SQL Server flavour of DatabaseBase over one SqlConnection and at most one
 * SqlTransaction held in fields. Every execute method follows the same path: pass four resource
 * strings to ApplicationContext.PlatformCulture, with the last one chosen by command type, then
 * call ApplicationContext.HashObjectMap(7), then hand the work to the matching SqlCommandHelper
 * overload. That overload receives the open transaction if there is one and the bare connection if
 * not. TransactionBegin opens the connection and sets the shared transaction field, so commands
 * issued after it run inside that transaction. TransactionCommit and TransactionRollBack end the
 * transaction, clear the field and close the connection.
 */
using System;
using System.Base;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using DorleRen.Framework.QueryEngine;

/// <summary>
/// Sealed, so the transaction routing below can only be changed here and not overridden in a
/// subclass.
/// </summary>
internal sealed class SqlServerDatabase : DatabaseBase
{
    /// <summary>
    /// Returned unchanged by the ConnectionString property; nothing in this class writes to it.
    /// </summary>
    private string _connectionString;
    /// <summary>
    /// Shared by every command while no transaction is open, and opened and closed by the
    /// transaction methods.
    /// </summary>
    private SqlConnection _sqlConnection;
    /// <summary>
    /// Non-null only between TransactionBegin and the next commit or rollback, and every method
    /// decides which SqlCommandHelper overload to call by checking it.
    /// </summary>
    private SqlTransaction _sqlTransaction;

    /// <summary>
    /// Constant tag that lets callers holding a DatabaseBase tell this provider apart from others.
    /// </summary>
    public override DatabaseType DatabaseType
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return DatabaseType.SQLServer; }
    }

    public override string ConnectionString
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return _connectionString; }
    }

    /// <summary>
    /// Parameters are built from the transaction while one is open and from the connection
    /// otherwise, the same routing the execute methods use.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IDataParameter CreateParameter(string parameterName, DbType dbType, int size, ParameterDirection direction, object value)
    {
        if(_sqlTransaction == null)
            return (IDataParameter)SqlCommandHelper.CreateParameter(_sqlConnection, parameterName, dbType, size, direction, value);
        else
            return (IDataParameter)SqlCommandHelper.CreateParameter(_sqlTransaction, parameterName, dbType, size, direction, value);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void TransactionBegin()
    {
        // Passes resource strings to ApplicationContext.PlatformCulture before the connection is
        // touched, so the call happens even if opening fails.
        ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13546));
        // Any state other than Open, Broken included, leads to Open being called here.
        if(_sqlConnection.State.Equals(ConnectionState.Open) == false)
            _sqlConnection.Open();
        // A second call while a transaction is open keeps the existing one rather than nesting a
        // new one, so one commit or rollback ends both calls' work.
        if(_sqlTransaction==null)
            _sqlTransaction = (SqlTransaction)_sqlConnection.BeginTransaction();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void TransactionCommit()
    {
        // With no open transaction this block is skipped, but the connection below is still
        // closed.
        if(_sqlTransaction!=null) {
            try {
                _sqlTransaction.Commit();
            } finally {
                // The field is cleared even if Commit throws; the connection is then left open.
                _sqlTransaction = null;
            }
        }
        // Closing after commit means later commands outside a transaction run on a closed
        // connection unless something else opens it.
        if(_sqlConnection.State.Equals(ConnectionState.Closed) == false)
            _sqlConnection.Close();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void TransactionRollBack()
    {
        // Same order as TransactionCommit: roll back, clear the field, then close. A throwing
        // Rollback still clears the field but leaves the connection as it was.
        if(_sqlTransaction!=null) {
            // Rollback sits in a try so the finally still clears the field when it throws.
            try {
                _sqlTransaction.Rollback();
            } finally {
                _sqlTransaction = null;
            }
        }
        // Runs only if Rollback returned normally, because an exception from the try block leaves
        // the method before reaching this line.
        if(_sqlConnection.State.Equals(ConnectionState.Closed) == false)
            _sqlConnection.Close();
    }

    /// <summary>
    /// Synchronous non-query. The int comes unchanged from SqlCommandHelper.ExecuteNonQuery, run on
    /// the transaction if one is open and on the connection otherwise.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
        // Text selects resource 13582 and StoredProcedure selects 13622. A TableDirect command
        // matches neither check, so it skips PlatformCulture but still reaches HashObjectMap and
        // runs.
        if(cmdType==CommandType.Text)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13582));
        if(cmdType==CommandType.StoredProcedure)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13622));

        // Called with the same argument, 7, by every execute method in this class, before the
        // command runs.
        ApplicationContext.HashObjectMap(7);
        // The null check is the only thing that decides whether the command joins the open
        // transaction.
        if(_sqlTransaction==null)
            return SqlCommandHelper.ExecuteNonQuery(_sqlConnection, cmdType, cmdText, cmdParameters);
        else
            return SqlCommandHelper.ExecuteNonQuery(_sqlTransaction, cmdType, cmdText, cmdParameters);
    }

    /// <summary>
    /// Runs the same steps as ExecuteNonQuery inside a task started with Task.Factory.StartNew, but
    /// passes different resource strings (18866 and 18916).
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task<int> ExecuteNonQueryAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
        // The lambda reads _sqlTransaction when the task body runs, not when this method is
        // called. A commit or rollback in between sends the command to the bare connection
        // instead.
        return Task.Factory.StartNew<int>(()=>
        {
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(18866));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(18916));

            ApplicationContext.HashObjectMap(7);
            if(_sqlTransaction==null)
                return SqlCommandHelper.ExecuteNonQuery(_sqlConnection, cmdType, cmdText, cmdParameters);
            else
                return SqlCommandHelper.ExecuteNonQuery(_sqlTransaction, cmdType, cmdText, cmdParameters);
        });
    }

    /// <summary>
    /// Returns the reader produced by SqlCommandHelper.ExecuteReader as is. Whether it is still
    /// open and usable after a later commit closes the connection depends on that helper.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
        if(cmdType==CommandType.Text)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13660));
        if(cmdType==CommandType.StoredProcedure)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13696));

        ApplicationContext.HashObjectMap(7);
        if(_sqlTransaction==null)
            return SqlCommandHelper.ExecuteReader(_sqlConnection, cmdType, cmdText, cmdParameters);
        else
            return SqlCommandHelper.ExecuteReader(_sqlTransaction, cmdType, cmdText, cmdParameters);
    }

    /// <summary>
    /// Asynchronous twin of ExecuteReader with resources 18964 and 19010, and the same late read of
    /// the transaction field inside the task.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task<IDataReader> ExecuteReaderAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
        return Task.Factory.StartNew<IDataReader>(()=>{
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(18964));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(19010));

            ApplicationContext.HashObjectMap(7);
            if(_sqlTransaction==null)
                return SqlCommandHelper.ExecuteReader(_sqlConnection, cmdType, cmdText, cmdParameters);
            else
                return SqlCommandHelper.ExecuteReader(_sqlTransaction, cmdType, cmdText, cmdParameters);
        });
    }

    /// <summary>
    /// Returns whatever SqlCommandHelper.ExecuteScalar gives back. Any null or DBNull handling is
    /// left to the caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
        if(cmdType==CommandType.Text)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13730));
        if(cmdType==CommandType.StoredProcedure)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13766));

        ApplicationContext.HashObjectMap(7);
        if(_sqlTransaction==null)
            return SqlCommandHelper.ExecuteScalar(_sqlConnection, cmdType, cmdText, cmdParameters);
        else
            return SqlCommandHelper.ExecuteScalar(_sqlTransaction, cmdType, cmdText, cmdParameters);
    }

    /// <summary>
    /// Same steps as ExecuteScalar run on a StartNew task, with resources 19054 and 19100.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task<object> ExecuteScalarAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
        return Task.Factory.StartNew<object>(()=>{
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(19054));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(19100));

            ApplicationContext.HashObjectMap(7);
            if(_sqlTransaction==null)
                return SqlCommandHelper.ExecuteScalar(_sqlConnection, cmdType, cmdText, cmdParameters);
            else
                return SqlCommandHelper.ExecuteScalar(_sqlTransaction, cmdType, cmdText, cmdParameters);
        });
    }

    /// <summary>
    /// Fills the caller's DataSet under tableName instead of returning a result, so the effect is
    /// only visible through ds.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void FillDataSet(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
    {
        if(cmdType==CommandType.Text)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13800));
        if(cmdType==CommandType.StoredProcedure)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13838));

        ApplicationContext.HashObjectMap(7);
        // Both branches return at once after the helper call, so exactly one ExecuteDataSet
        // overload runs.
        if(_sqlTransaction==null) {
            SqlCommandHelper.ExecuteDataSet(_sqlConnection, cmdType, cmdText, ds, tableName, cmdParameters);
            return;
        }
        else {
            SqlCommandHelper.ExecuteDataSet(_sqlTransaction, cmdType, cmdText, ds, tableName, cmdParameters);
            return;
        }
    }

    /// <summary>
    /// Task version of FillDataSet. The DataSet is filled on the task's thread, so the caller
    /// should await the task before reading ds.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task FillDataSetAsync(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
    {
        return Task.Factory.StartNew(() => {
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(19144));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(19192));

            ApplicationContext.HashObjectMap(7);
            if(_sqlTransaction==null) {
                SqlCommandHelper.ExecuteDataSet(_sqlConnection, cmdType, cmdText, ds, tableName, cmdParameters);
                return;
            }
            else {
                SqlCommandHelper.ExecuteDataSet(_sqlTransaction, cmdType, cmdText, ds, tableName, cmdParameters);
                return;
            }
        });
    }

    /// <summary>
    /// Typed query. The rows are read through the generic SqlCommandHelper.ExecuteReader&lt;T&gt;
    /// and returned as an IEnumerable&lt;T&gt;.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IEnumerable<T> ExecuteQuery<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
    {
        if(cmdType==CommandType.Text)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13874));
        if(cmdType==CommandType.StoredProcedure)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13904));

        ApplicationContext.HashObjectMap(7);
        if(_sqlTransaction==null)
            return SqlCommandHelper.ExecuteReader<T>(_sqlConnection, cmdType, cmdText, Params);
        else
            return SqlCommandHelper.ExecuteReader<T>(_sqlTransaction, cmdType, cmdText, Params);
    }

    /// <summary>
    /// Despite its name, this returns the same typed sequence as ExecuteQuery&lt;T&gt;, built by
    /// ExecuteReader&lt;T&gt; on a StartNew task with resources 19238 and 19278.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task<IEnumerable<T>> ExecuteCountAsync<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
    {
        return Task.Factory.StartNew<IEnumerable<T>>(()=>{
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(19238));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(19278));

            ApplicationContext.HashObjectMap(7);
            if(_sqlTransaction==null)
                return SqlCommandHelper.ExecuteReader<T>(_sqlConnection, cmdType, cmdText, Params);
            else
                return SqlCommandHelper.ExecuteReader<T>(_sqlTransaction, cmdType, cmdText, Params);
        });
    }

    /// <summary>
    /// Non-generic overload returning the int from SqlCommandHelper.Execute rather than
    /// ExecuteNonQuery, with resources 13932 and 13956.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override int ExecuteQuery(CommandType cmdType, string cmdText, params IDataParameter[] Params)
    {
        if(cmdType==CommandType.Text)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13932));
        if(cmdType==CommandType.StoredProcedure)
            ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13956));

        ApplicationContext.HashObjectMap(7);
        if(_sqlTransaction==null)
            return SqlCommandHelper.Execute(_sqlConnection, cmdType, cmdText, Params);
        else
            return SqlCommandHelper.Execute(_sqlTransaction, cmdType, cmdText, Params);
    }

    /// <summary>
    /// Task version of the int ExecuteQuery, calling SqlCommandHelper.Execute with resources 19316
    /// and 19350 and routing through the transaction field as read when the task runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task<int> ExecuteCountAsync(CommandType cmdType, string cmdText, params IDataParameter[] Params)
    {
        return Task.Factory.StartNew<int>(()=>{
            if(cmdType==CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(19316));
            if(cmdType==CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13438), ResourceStrings.GetString(14128), ApplicationContext.TypeId.Method, ResourceStrings.GetString(19350));

            ApplicationContext.HashObjectMap(7);
            if(_sqlTransaction==null)
                return SqlCommandHelper.Execute(_sqlConnection, cmdType, cmdText, Params);
            else
                return SqlCommandHelper.Execute(_sqlTransaction, cmdType, cmdText, Params);
        });
    }
}
