/*
 * Implements the SQL Server database provider on top of ProviderCore.DatabaseBase by sending every
 * command, parameter and data-set fill to CommandExecutor. The transaction field decides the
 * target: while it is null the calls get the connection, and once TransactionBegin has set it they
 * get the transaction instead. TransactionBegin opens the connection and starts at most one
 * transaction. TransactionCommit and TransactionRollBack end that transaction, clear the field and
 * close the connection. Each Async variant runs the same steps as its synchronous twin inside a
 * task from Task.Factory, and it reads the shared fields when the task runs.
 */
namespace SqlServerAccess
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.SqlClient;
  using System.Runtime.CompilerServices;
  using System.Threading.Tasks;
  using System.Base;
  using Execution;
  using DorleRen.Framework.QueryEngine;
  
  /// <summary>
  /// The static helpers at the bottom take and return object and cast inside. A wrong argument type
  /// therefore fails with InvalidCastException at the call, not at compile time.
  /// </summary>
  internal sealed class SqlServerDatabase : ProviderCore.DatabaseBase
  {
    /// <summary>
    /// Only read here, through the ConnectionString property.
    /// </summary>
    private string connectionString;
    /// <summary>
    /// Target of every command while no transaction is active. TransactionBegin opens it when
    /// needed, and commit or rollback close it.
    /// </summary>
    private SqlConnection connection;
    /// <summary>
    /// Null means no active transaction. Non-null sends parameter creation and all command
    /// overloads to the transaction-taking CommandExecutor methods.
    /// </summary>
    private SqlTransaction transaction;
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IDataParameter CreateParameter(string parameterName, DbType dbType, int size, ParameterDirection direction, object value)
    {
      // Parameters follow the same routing as commands, so a parameter made during a transaction
      // is built from the transaction object.
      return transaction == null ? (IDataParameter)CreateParameterOnConnection(this.connection, parameterName, dbType, size, direction, value) : (IDataParameter)CreateParameterOnTransaction(this.transaction, parameterName, dbType, size, direction, value);
    }
    
    public override DatabaseType DatabaseType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return DatabaseType.SQLServer;
      }
    }

    public override string ConnectionString
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.connectionString;
      }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void TransactionBegin()
    {
      // Runs on every call, before the state check. It also runs when a transaction is already
      // active and nothing else changes.
      ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13546));
      // Any state other than Open leads to OpenConnection, so a connection that is already open is
      // not opened a second time.
      if (!this.connection.State.Equals(ConnectionState.Open))
      {
        OpenConnection(this.connection);
      }
      // Calls do not nest. A second TransactionBegin keeps the existing transaction, and one
      // commit then ends it.
      if (this.transaction == null)
      {
        // SqlConnection.BeginTransaction needs an open connection, which the step above supplies.
        // BeginSqlTransaction returns object, hence the cast.
        this.transaction = (SqlTransaction)BeginSqlTransaction(this.connection);
      }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void TransactionCommit()
    {
      // The field is cleared whether or not Commit succeeds. If Commit throws, the following
      // connection Close does not run.
      if (this.transaction != null)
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
      // This check runs even when no transaction was active. TransactionCommit therefore also
      // works as a plain close of an open connection.
      if (!GetConnectionState(this.connection).Equals(ConnectionState.Closed))
      {
        this.connection.Close();
      }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void TransactionRollBack()
    {
      if (this.transaction != null)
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
      // Same shape as commit. The field is cleared even if Rollback throws, and the close is then
      // skipped because the exception leaves the method.
      if (!this.connection.State.Equals(ConnectionState.Closed))
      {
        this.connection.Close();
      }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
      // Only Text and StoredProcedure make the PlatformCulture call. TableDirect skips straight to
      // HashObjectMap and execution.
      if (cmdType.Equals(CommandType.Text))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13582));
      }
      else if (cmdType.Equals(CommandType.StoredProcedure))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13622));
      }
      // Called on every path, whatever the command type.
      ApplicationContext.HashObjectMap(7);
      // A non-null transaction takes the command, and otherwise the bare connection does.
      if (transaction != null)
      {
        return CommandExecutor.nncjKwXYYQ(this.transaction, cmdType, cmdText, cmdParameters);
      }
      return CommandExecutor.GhKjhpSBn1(this.connection, cmdType, cmdText, cmdParameters);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task<int> ExecuteNonQueryAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
      // The lambda runs later on a task. this.transaction is read at that moment, not when
      // ExecuteNonQueryAsync is called. A TransactionBegin or commit between the call and the run
      // changes which object the command goes to.
      var task = Task.Factory.StartNew<int>(() =>
      {
        if (cmdType == CommandType.Text)
        {
          // The lookup ids differ from the synchronous ExecuteNonQuery, so the async path passes
          // its own strings.
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(18866));
        }
        else if (cmdType == CommandType.StoredProcedure)
        {
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(18916));
        }
        ApplicationContext.HashObjectMap(7);
        if (this.transaction != null)
        {
          return CommandExecutor.nncjKwXYYQ(this.transaction, cmdType, cmdText, cmdParameters);
        }
        return CommandExecutor.GhKjhpSBn1(this.connection, cmdType, cmdText, cmdParameters);
      });
      
      // The task is returned unawaited. Exceptions from CommandExecutor surface when the caller
      // awaits it or reads Result.
      return task;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
      if (cmdType.Equals(CommandType.Text))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13660));
      }
      else if (cmdType.Equals(CommandType.StoredProcedure))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13696));
      }
      ApplicationContext.HashObjectMap(7);
      // Same routing as the other methods, with the branches in reverse order: a null transaction
      // goes to the connection overload.
      if (this.transaction == null)
      {
        return CommandExecutor.JnijtraRZN(this.connection, cmdType, cmdText, cmdParameters);
      }
      return CommandExecutor.v3ejNeQpFB(this.transaction, cmdType, cmdText, cmdParameters);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task<IDataReader> ExecuteReaderAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
      // Runs the same way as ExecuteReader, but inside a task and with its own lookup ids.
      var task = Task.Factory.StartNew<IDataReader>(() =>
      {
        if (cmdType == CommandType.Text)
        {
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(18964));
        }
        else if (cmdType == CommandType.StoredProcedure)
        {
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(19010));
        }
        ApplicationContext.HashObjectMap(7);
        if (this.transaction != null)
        {
          return CommandExecutor.v3ejNeQpFB(this.transaction, cmdType, cmdText, cmdParameters);
        }
        return CommandExecutor.JnijtraRZN(this.connection, cmdType, cmdText, cmdParameters);
      });
      
      return task;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
      if (cmdType.Equals(CommandType.Text))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13730));
      }
      else if (cmdType.Equals(CommandType.StoredProcedure))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13766));
      }
      ApplicationContext.HashObjectMap(7);
      // A non-null transaction sends the scalar call to RFTjaY9RD7, and otherwise the connection
      // goes to Q2HjdGk6Et.
      if (transaction != null)
      {
        return CommandExecutor.RFTjaY9RD7(this.transaction, cmdType, cmdText, cmdParameters);
      }
      return CommandExecutor.Q2HjdGk6Et(this.connection, cmdType, cmdText, cmdParameters);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task<object> ExecuteScalarAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
    {
      // Any exception inside the lambda is stored in the returned Task<object>.
      var task = Task.Factory.StartNew<object>(() =>
      {
        if (cmdType == CommandType.Text)
        {
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(19054));
        }
        else if (cmdType == CommandType.StoredProcedure)
        {
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(19100));
        }
        ApplicationContext.HashObjectMap(7);
        if (this.transaction != null)
        {
          return CommandExecutor.RFTjaY9RD7(this.transaction, cmdType, cmdText, cmdParameters);
        }
        return CommandExecutor.Q2HjdGk6Et(this.connection, cmdType, cmdText, cmdParameters);
      });
      
      return task;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void FillDataSet(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
    {
      if (cmdType.Equals(CommandType.Text))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13800));
      }
      else if (cmdType.Equals(CommandType.StoredProcedure))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13838));
      }
      ApplicationContext.HashObjectMap(7);
      if (transaction != null)
      {
        // The return stops the connection overload below from also filling ds, so the data set is
        // filled once.
        CommandExecutor.XkIvvo1ACA(this.transaction, cmdType, cmdText, ds, tableName, cmdParameters);
        return;
      }
      CommandExecutor.RGjjH2qIog(this.connection, cmdType, cmdText, ds, tableName, cmdParameters);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task FillDataSetAsync(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
    {
      // Uses the StartTask helper with an Action because the fill has no result. The caller
      // receives a plain Task and must inspect it for failure.
      var task = (Task)StartTask(Task.Factory, new Action(() =>
      {
        if (cmdType == CommandType.Text)
        {
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(19144));
        }
        else if (cmdType == CommandType.StoredProcedure)
        {
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(19192));
        }
        ApplicationContext.HashObjectMap(7);
        if (this.transaction != null)
        {
          // As in FillDataSet, the early return keeps the fill to one target.
          CommandExecutor.XkIvvo1ACA(this.transaction, cmdType, cmdText, ds, tableName, cmdParameters);
          return;
        }
        CommandExecutor.RGjjH2qIog(this.connection, cmdType, cmdText, ds, tableName, cmdParameters);
      }));
      
      return task;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IEnumerable<T> ExecuteUpdate<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
    {
      if (cmdType.Equals(CommandType.Text))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13874));
      }
      // A separate if rather than else-if. cmdType holds one value, so at most one of the two
      // calls fires.
      if (cmdType.Equals(CommandType.StoredProcedure))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13904));
      }
      ApplicationContext.HashObjectMap(7);
      // The generic form returns IEnumerable<T> from CommandExecutor. The non-generic
      // ExecuteUpdate overload below returns an int.
      if (transaction == null)
      {
        return CommandExecutor.npgvRyeyAa<T>(this.connection, cmdType, cmdText, Params);
      }
      return CommandExecutor.Ix8vkHuPsB<T>(transaction, cmdType, cmdText, Params);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task<IEnumerable<T>> ExecuteUpdateAsync<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
    {
      // The enumerable is built inside the task. If CommandExecutor yields lazily, the rows are
      // read when the caller enumerates the result.
      var task = Task.Factory.StartNew<IEnumerable<T>>(() =>
      {
        if (cmdType == CommandType.Text)
        {
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(19238));
        }
        if (cmdType == CommandType.StoredProcedure)
        {
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(19278));
        }
        ApplicationContext.HashObjectMap(7);
        if (this.transaction == null)
        {
          return CommandExecutor.npgvRyeyAa<T>(this.connection, cmdType, cmdText, Params);
        }
        return CommandExecutor.Ix8vkHuPsB<T>(this.transaction, cmdType, cmdText, Params);
      });
      
      return task;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override int ExecuteUpdate(CommandType cmdType, string cmdText, params IDataParameter[] Params)
    {
      if (cmdType.Equals(CommandType.Text))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13932));
      }
      else if (cmdType.Equals(CommandType.StoredProcedure))
      {
        ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(13956));
      }
      ApplicationContext.HashObjectMap(7);
      // Same routing as the generic overload, but through the int-returning executor methods
      // Ka8vmcjOBH and fkivpB1hiw.
      if (transaction == null)
      {
        return CommandExecutor.Ka8vmcjOBH(this.connection, cmdType, cmdText, Params);
      }
      return CommandExecutor.fkivpB1hiw(this.transaction, cmdType, cmdText, Params);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Task<int> ExecuteUpdateAsync(CommandType cmdType, string cmdText, params IDataParameter[] Params)
    {
      // The result is the same int the synchronous ExecuteUpdate would give, wrapped in Task<int>.
      var task = Task.Factory.StartNew<int>(() =>
      {
        if (cmdType == CommandType.Text)
        {
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(19316));
        }
        else if (cmdType == CommandType.StoredProcedure)
        {
          ApplicationContext.PlatformCulture((string)LookupString(13438), (string)LookupString(14128), ApplicationContext.TypeId.Method, (string)LookupString(19350));
        }
        ApplicationContext.HashObjectMap(7);
        if (this.transaction == null)
        {
          return CommandExecutor.Ka8vmcjOBH(this.connection, cmdType, cmdText, Params);
        }
        return CommandExecutor.fkivpB1hiw(this.transaction, cmdType, cmdText, Params);
      });
      
      return task;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object CreateParameterOnConnection(object connection, object parameterName, DbType dbType, int size, ParameterDirection direction, object value)
    {
      // Casts to IDbConnection and string. A null connection passes the cast unchanged and goes on
      // to CommandExecutor.
      return CommandExecutor.s8MjApnYjh((System.Data.IDbConnection)connection, (System.String)parameterName, dbType, size, direction, value);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object CreateParameterOnTransaction(object transaction, object parameterName, DbType dbType, int size, ParameterDirection direction, object value)
    {
      // Counterpart of CreateParameterOnConnection for an active transaction, cast to
      // IDbTransaction.
      return CommandExecutor.abIjUC0Rtb((System.Data.IDbTransaction)transaction, (System.String)parameterName, dbType, size, direction, value);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object LookupString(int id)
    {
      // Returns object. Every caller in this class casts the result to string before passing it
      // on.
      return global::Resources.Messages.uVkW5NvGRQ(id);
    }
    
    /// <summary>
    /// Accepts any DbConnection, though the class only passes its SqlConnection.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void OpenConnection(object connection)
    {
      ((System.Data.Common.DbConnection)connection).Open();
    }
    
    /// <summary>
    /// The cast is to SqlConnection, not DbConnection, so the returned object is a SqlTransaction.
    /// TransactionBegin relies on that when it casts the result.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object BeginSqlTransaction(object connection)
    {
      return ((System.Data.SqlClient.SqlConnection)connection).BeginTransaction();
    }
    
    /// <summary>
    /// Called inside try in TransactionCommit, whose finally clears the field whether or not this
    /// succeeds.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CommitTransaction(object transaction)
    {
      ((System.Data.Common.DbTransaction)transaction).Commit();
    }
    
    /// <summary>
    /// Reads the same State property that TransactionBegin and TransactionRollBack read directly.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static ConnectionState GetConnectionState(object connection)
    {
      return ((System.Data.Common.DbConnection)connection).State;
    }
    
    /// <summary>
    /// Called inside try in TransactionRollBack, so the field is cleared even when Rollback throws.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void RollbackTransaction(object transaction)
    {
      ((System.Data.Common.DbTransaction)transaction).Rollback();
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object StartTask(object factory, object action)
    {
      // Task.Factory.StartNew with an Action starts the work right away and returns a Task with no
      // result value.
      return ((System.Threading.Tasks.TaskFactory)factory).StartNew((System.Action)action);
    }
  }
}
