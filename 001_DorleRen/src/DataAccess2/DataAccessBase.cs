/*
 * Gives every database provider the same set of query calls by reducing them to a few primitives
 * that a derived class implements: parameter creation, transaction control, and executors for
 * non-query, reader, scalar, DataSet fill, typed-row and int-returning commands. Each public Sql*
 * or Sp* method fixes the CommandType to Text or StoredProcedure and forwards to the matching
 * primitive. The async variants by default run the synchronous primitive on the thread pool, and a
 * derived class can override them. Overloads that take an object turn its properties into input
 * parameters through BuildParameters before forwarding. The base has no fields, so any connection
 * or transaction state belongs to the derived class.
 */
using DorleRen.Framework.QueryEngine;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DataAccess2
{
    /// <summary>
    /// Abstract and internal, so code outside the assembly sees instances only through IDataAccess.
    /// A derived class must supply every abstract member, and it may keep or replace the virtual
    /// async primitives.
    /// </summary>
    internal abstract class DataAccessBase : IDataAccess
    {
        /// <summary>
        /// Supplied by the derived class; none of the base methods read it.
        /// </summary>
        public abstract DatabaseType DatabaseType { get; }

        /// <summary>
        /// Exposed for callers only; the base has no connection code, so opening and closing
        /// connections is left entirely to the derived class.
        /// </summary>
        public abstract string ConnectionString { get; }

        /// <summary>
        /// Single factory behind all the CreateParameter* helpers and BuildParameters, so the
        /// concrete parameter type is decided only here. Output and return parameters reach it with
        /// a null value, and with size 0 when the caller gave no size; how a zero size is treated
        /// is up to the implementation.
        /// </summary>
        protected abstract IDataParameter CreateParameter(
    string name,
    DbType dbType,
    int size,
    System.Data.ParameterDirection parameterDirection,
    object value);

        /// <summary>
        /// The value is passed through unchanged, so any conversion of null to DBNull is left to
        /// CreateParameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataParameter CreateParameterInput(string name, DbType dbType, int size, object value) => this.CreateParameter(name, dbType, size, System.Data.ParameterDirection.Input, value);

        /// <summary>
        /// Same as above with size 0. The NoInlining attribute on this and every other wrapper
        /// keeps each one as its own frame in stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataParameter CreateParameterInput(string name, DbType dbType, object value) => this.CreateParameter(name, dbType, 0, System.Data.ParameterDirection.Input, value);

        /// <summary>
        /// Starts with a null value; read the parameter's Value after the command has run to get
        /// what the database set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataParameter CreateParameterOutput(string name, DbType dbType, int size) => this.CreateParameter(name, dbType, size, System.Data.ParameterDirection.Output, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataParameter CreateParameterOutput(string name, DbType dbType) => this.CreateParameter(name, dbType, 0, System.Data.ParameterDirection.Output, null);

        /// <summary>
        /// Each call creates a new Int32 ReturnValue parameter named "returns"; add it to a
        /// stored-procedure call and read its Value afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataParameter CreateParameterReturn() => this.CreateParameter("returns", DbType.Int32, 0, System.Data.ParameterDirection.ReturnValue, null);

        /// <summary>
        /// None of the base execute methods begin, commit or roll back on their own, so callers
        /// pair TransactionBegin with one of TransactionCommit or TransactionRollBack.
        /// </summary>
        public abstract void TransactionBegin();

        public abstract void TransactionCommit();

        public abstract void TransactionRollBack();

        /// <summary>
        /// Primitive for commands that return an affected-row count. The wrappers without
        /// parameters pass null as the params array itself, not an empty array, so implementations
        /// receive cmdParameters == null and must handle it.
        /// </summary>
        protected abstract int ExecuteNonQuery(
    CommandType commandType,
    string query,
    params IDataParameter[] cmdParameters);

        /// <summary>
        /// Text form: query is SQL text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SqlExecuteNonQuery(string query) => this.ExecuteNonQuery(CommandType.Text, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SqlExecuteNonQuery(string query, params IDataParameter[] cmdParameters) => this.ExecuteNonQuery(CommandType.Text, query, cmdParameters);

        /// <summary>
        /// StoredProcedure form: query is the procedure name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SpExecuteNonQuery(string query) => this.ExecuteNonQuery(CommandType.StoredProcedure, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SpExecuteNonQuery(string query, params IDataParameter[] cmdParameters) => this.ExecuteNonQuery(CommandType.StoredProcedure, query, cmdParameters);

        /// <summary>
        /// The default async path wraps the synchronous primitive in Task.Run. It holds a pool
        /// thread for the whole call instead of using provider async I/O. Any exception surfaces
        /// when the returned task is awaited, not when this method returns. Override it to use real
        /// asynchronous calls.
        /// </summary>
        protected virtual Task<int> ExecuteNonQueryAsync(
    CommandType commandType,
    string query,
    params IDataParameter[] cmdParameters) => Task.Run(() => this.ExecuteNonQuery(commandType, query, cmdParameters));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SqlExecuteNonQueryAsync(string query) => this.ExecuteNonQueryAsync(CommandType.Text, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SqlExecuteNonQueryAsync(string query, params IDataParameter[] cmdParameters) => this.ExecuteNonQueryAsync(CommandType.Text, query, cmdParameters);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SpExecuteNonQueryAsync(string query) => this.ExecuteNonQueryAsync(CommandType.StoredProcedure, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SpExecuteNonQueryAsync(string query, params IDataParameter[] cmdParameters) => this.ExecuteNonQueryAsync(CommandType.StoredProcedure, query, cmdParameters);

        /// <summary>
        /// The base neither reads nor disposes the returned reader, so disposing it is the caller's
        /// job.
        /// </summary>
        protected abstract IDataReader ExecuteReader(
    CommandType commandType,
    string query,
    params IDataParameter[] cmdParameters);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataReader SqlExecuteReader(string query) => this.ExecuteReader(CommandType.Text, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataReader SqlExecuteReader(string query, params IDataParameter[] cmdParameters) => this.ExecuteReader(CommandType.Text, query, cmdParameters);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataReader SpExecuteReader(string query) => this.ExecuteReader(CommandType.StoredProcedure, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataReader SpExecuteReader(string query, params IDataParameter[] cmdParameters) => this.ExecuteReader(CommandType.StoredProcedure, query, cmdParameters);

        /// <summary>
        /// The reader is created on a pool thread and handed to whichever thread awaits the task,
        /// so all reading happens outside Task.Run.
        /// </summary>
        protected virtual Task<IDataReader> ExecuteReaderAsync(
    CommandType commandType,
    string query,
    params IDataParameter[] cmdParameters) => Task.Run(() => this.ExecuteReader(commandType, query, cmdParameters));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IDataReader> SqlExecuteReaderAsync(string query) => this.ExecuteReaderAsync(CommandType.Text, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IDataReader> SqlExecuteReaderAsync(
    string query,
    params IDataParameter[] cmdParameters)
        {
            return this.ExecuteReaderAsync(CommandType.Text, query, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IDataReader> SpExecuteReaderAsync(string query) => this.ExecuteReaderAsync(CommandType.StoredProcedure, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IDataReader> SpExecuteReaderAsync(
    string query,
    params IDataParameter[] cmdParameters)
        {
            return this.ExecuteReaderAsync(CommandType.StoredProcedure, query, cmdParameters);
        }

        /// <summary>
        /// The result is passed through as object with no conversion, so null or DBNull reaches the
        /// caller exactly as the implementation returns it.
        /// </summary>
        protected abstract object ExecuteScalar(
    CommandType commandType,
    string query,
    params IDataParameter[] cmdParameters);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object SqlExecuteScalar(string query) => this.ExecuteScalar(CommandType.Text, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object SqlExecuteScalar(string query, params IDataParameter[] cmdParameters) => this.ExecuteScalar(CommandType.Text, query, cmdParameters);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object SpExecuteScalar(string query) => this.ExecuteScalar(CommandType.StoredProcedure, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object SpExecuteScalar(string query, params IDataParameter[] cmdParameters) => this.ExecuteScalar(CommandType.StoredProcedure, query, cmdParameters);

        protected virtual Task<object> ExecuteScalarAsync(
    CommandType commandType,
    string query,
    params IDataParameter[] cmdParameters) => Task.Run(() => this.ExecuteScalar(commandType, query, cmdParameters));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<object> SqlExecuteScalarAsync(string query) => this.ExecuteScalarAsync(CommandType.Text, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<object> SqlExecuteScalarAsync(
    string query,
    params IDataParameter[] cmdParameters)
        {
            return this.ExecuteScalarAsync(CommandType.Text, query, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<object> SpExecuteScalarAsync(string query) => this.ExecuteScalarAsync(CommandType.StoredProcedure, query, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<object> SpExecuteScalarAsync(
    string query,
    params IDataParameter[] cmdParameters)
        {
            return this.ExecuteScalarAsync(CommandType.StoredProcedure, query, cmdParameters);
        }

        /// <summary>
        /// Fills the DataSet the caller supplies rather than returning one. tableName is null in
        /// every overload that does not take it, so the implementation chooses the table name in
        /// that case.
        /// </summary>
        protected abstract void ExecuteDataset(
    CommandType commandType,
    string query,
    DataSet result,
    string tableName,
    params IDataParameter[] cmdParameters);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SqlExecuteDataset(string query, DataSet result) => this.ExecuteDataset(CommandType.Text, query, result, null, null);

        /// <summary>
        /// A string third argument binds to this overload instead of the params one, because string
        /// does not convert to IDataParameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SqlExecuteDataset(string query, DataSet result, string tableName) => this.ExecuteDataset(CommandType.Text, query, result, tableName, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SqlExecuteDataset(string query, DataSet result, params IDataParameter[] cmdParameters) => this.ExecuteDataset(CommandType.Text, query, result, null, cmdParameters);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SqlExecuteDataset(
    string query,
    DataSet result,
    string tableName,
    params IDataParameter[] cmdParameters)
        {
            this.ExecuteDataset(CommandType.Text, query, result, tableName, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpExecuteDataset(string query, DataSet result) => this.ExecuteDataset(CommandType.StoredProcedure, query, result, null, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpExecuteDataset(string query, DataSet result, string tableName) => this.ExecuteDataset(CommandType.StoredProcedure, query, result, tableName, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpExecuteDataset(string query, DataSet result, params IDataParameter[] cmdParameters) => this.ExecuteDataset(CommandType.StoredProcedure, query, result, null, cmdParameters);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpExecuteDataset(
    string query,
    DataSet result,
    string tableName,
    params IDataParameter[] cmdParameters)
        {
            this.ExecuteDataset(CommandType.StoredProcedure, query, result, tableName, cmdParameters);
        }

        /// <summary>
        /// result is changed on a pool thread, so the caller should not read or modify the DataSet
        /// until the returned task has completed.
        /// </summary>
        protected virtual Task ExecuteDatasetAsync(
    CommandType commandType,
    string query,
    DataSet result,
    string tableName,
    params IDataParameter[] cmdParameters) => Task.Run(() => this.ExecuteDataset(commandType, query, result, tableName, cmdParameters));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SqlExecuteDatasetAsync(string query, DataSet result) => this.ExecuteDatasetAsync(CommandType.Text, query, result, null, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SqlExecuteDatasetAsync(
    string query,
    DataSet result,
    string tableName)
        {
            return this.ExecuteDatasetAsync(CommandType.Text, query, result, tableName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SqlExecuteDatasetAsync(
    string query,
    DataSet result,
    params IDataParameter[] cmdParameters)
        {
            return this.ExecuteDatasetAsync(CommandType.Text, query, result, null, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SqlExecuteDatasetAsync(
    string query,
    DataSet result,
    string tableName,
    params IDataParameter[] cmdParameters)
        {
            return this.ExecuteDatasetAsync(CommandType.Text, query, result, tableName, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SpExecuteDatasetAsync(string query, DataSet result) => this.ExecuteDatasetAsync(CommandType.StoredProcedure, query, result, null, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SpExecuteDatasetAsync(
    string query,
    DataSet result,
    string tableName)
        {
            return this.ExecuteDatasetAsync(CommandType.StoredProcedure, query, result, tableName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SpExecuteDatasetAsync(
    string query,
    DataSet result,
    params IDataParameter[] cmdParameters)
        {
            return this.ExecuteDatasetAsync(CommandType.StoredProcedure, query, result, null, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SpExecuteDatasetAsync(
    string query,
    DataSet result,
    string tableName,
    params IDataParameter[] cmdParameters)
        {
            return this.ExecuteDatasetAsync(CommandType.StoredProcedure, query, result, tableName, cmdParameters);
        }

        /// <summary>
        /// Typed primitive. The class, new() constraint lets the implementation create
        /// TableRowResult instances itself, and whether the returned sequence is materialized or
        /// lazy is up to the implementation.
        /// </summary>
        protected abstract IEnumerable<TableRowResult> Execute<TableRowResult>(
    CommandType commandType,
    string query,
    params IDataParameter[] Params)
            where TableRowResult : class, new();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<TableRowResult> SqlExecute<TableRowResult>(
    string query,
    params IDataParameter[] Params)
            where TableRowResult : class, new()
        {
            return this.Execute<TableRowResult>(CommandType.Text, query, Params);
        }

        /// <summary>
        /// The properties of types come first and the explicit Params follow, all in one array
        /// built by BuildParameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<TableRowResult> SqlExecute<TableRowResult>(
    string query,
    object types,
    params IDataParameter[] Params)
            where TableRowResult : class, new()
        {
            return this.Execute<TableRowResult>(CommandType.Text, query, this.BuildParameters(types, Params));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<TableRowResult> SpExecute<TableRowResult>(
    string query,
    params IDataParameter[] Params)
            where TableRowResult : class, new()
        {
            return this.Execute<TableRowResult>(CommandType.StoredProcedure, query, Params);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<TableRowResult> SpExecute<TableRowResult>(
    string query,
    object types,
    params IDataParameter[] Params)
            where TableRowResult : class, new()
        {
            return this.Execute<TableRowResult>(CommandType.StoredProcedure, query, this.BuildParameters(types, Params));
        }

        /// <summary>
        /// Task.Run covers only the call to Execute; if the returned sequence is lazy, enumerating
        /// it still runs on whichever thread enumerates it.
        /// </summary>
        protected virtual Task<IEnumerable<TableRowResult>> ExecuteAsync<TableRowResult>(
    CommandType commandType,
    string query,
    params IDataParameter[] Params)
            where TableRowResult : class, new() => Task.Run(() => this.Execute<TableRowResult>(commandType, query, Params));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IEnumerable<TableRowResult>> SqlExecuteAsync<TableRowResult>(
    string query,
    params IDataParameter[] Params)
            where TableRowResult : class, new()
        {
            return this.ExecuteAsync<TableRowResult>(CommandType.Text, query, Params);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IEnumerable<TableRowResult>> SqlExecuteAsync<TableRowResult>(
    string query,
    object types,
    params IDataParameter[] Params)
            where TableRowResult : class, new()
        {
            return this.ExecuteAsync<TableRowResult>(CommandType.Text, query, this.BuildParameters(types, Params));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IEnumerable<TableRowResult>> SpExecuteAsync<TableRowResult>(
    string query,
    params IDataParameter[] Params)
            where TableRowResult : class, new()
        {
            return this.ExecuteAsync<TableRowResult>(CommandType.StoredProcedure, query, Params);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IEnumerable<TableRowResult>> SpExecuteAsync<TableRowResult>(
    string query,
    object types,
    params IDataParameter[] Params)
            where TableRowResult : class, new()
        {
            return this.ExecuteAsync<TableRowResult>(CommandType.StoredProcedure, query, this.BuildParameters(types, Params));
        }


        /// <summary>
        /// Non-generic counterpart returning an int. It is a separate abstract member from
        /// ExecuteNonQuery, so a derived class decides on its own what each returns.
        /// </summary>
        protected abstract int Execute(
    CommandType commandType,
    string query,
    params IDataParameter[] Params);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SqlExecute(string query, params IDataParameter[] Params) => this.Execute(CommandType.Text, query, Params);

        /// <summary>
        /// Same property-to-parameter building as the generic overloads, so every property is sent
        /// as an input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SqlExecute(string query, object types, params IDataParameter[] Params) => this.Execute(CommandType.Text, query, this.BuildParameters(types, Params));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SpExecute(string query, params IDataParameter[] Params) => this.Execute(CommandType.StoredProcedure, query, Params);

        /// <summary>
        /// Each property name becomes a parameter name unchanged, so for a stored procedure the
        /// property names have to match the procedure's parameter names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SpExecute(string query, object types, params IDataParameter[] Params) => this.Execute(CommandType.StoredProcedure, query, this.BuildParameters(types, Params));

        protected virtual Task<int> ExecuteAsync(
    CommandType commandType,
    string query,
    params IDataParameter[] Params) => Task.Run(() => this.Execute(commandType, query, Params));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SqlExecuteAsync(string query, params IDataParameter[] Params) => this.ExecuteAsync(CommandType.Text, query, Params);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SqlExecuteAsync(
    string query,
    object types,
    params IDataParameter[] Params)
        {
            return this.ExecuteAsync(CommandType.Text, query, this.BuildParameters(types, Params));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SpExecuteAsync(string query, params IDataParameter[] Params) => this.ExecuteAsync(CommandType.StoredProcedure, query, Params);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SpExecuteAsync(
    string query,
    object types,
    params IDataParameter[] Params)
        {
            return this.ExecuteAsync(CommandType.StoredProcedure, query, this.BuildParameters(types, Params));
        }

        /// <summary>
        /// Turns an object's public properties into input parameters and then appends the explicit
        /// ones. A null types throws NullReferenceException at GetType, and a null Params array
        /// makes AddRange throw ArgumentNullException. An omitted params argument arrives as an
        /// empty array and adds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDataParameter[] BuildParameters(object types, params IDataParameter[] Params)
        {
            List<IDataParameter> dataParameterList = new List<IDataParameter>();
            // GetProperties returns public properties, including static ones, in no guaranteed
            // order, so the command must not rely on parameter position. An anonymous object such
            // as new { Id = 5, Name = "x" } is a typical argument. An indexer property would make
            // the GetValue call below throw.
            PropertyInfo[] properties = types.GetType().GetProperties();
            for (int index = 0; index < properties.Length; ++index)
            {
                string name = properties[index].Name;
                // A Nullable property that holds a value is boxed as its underlying type, so int?
                // 7 is typed as Int32 below. A byte[] value has the type name "Byte[]", which
                // matches no DbType name, so it is sent as String.
                object obj = properties[index].GetValue(types);
                // Length of the value's ToString text, which for numbers and dates depends on the
                // current culture; a null value gives 0.
                int num = obj == null ? 0 : obj.ToString().Length;
                // Each property is sent as the DbType named like its CLR type (Int32, DateTime,
                // ...), else as DbType.String, with 50 added to its text length. For example, the
                // value "abc" gets size 53, the number 12345 gets size 55, and null gets size 50.
                IDataParameter parameterInput = this.CreateParameterInput(name, System.Enum.TryParse(obj?.GetType().Name, out DbType dbType) ? dbType : DbType.String, num + 50, obj);
                dataParameterList.Add(parameterInput);
            }
            // Explicit parameters go after the property-derived ones. Names are not checked, so a
            // property and an explicit parameter with the same name both end up in the array.
            dataParameterList.AddRange(Params);
            return dataParameterList.ToArray();
        }

        /// <summary>
        /// Only derived classes can construct an instance, and this constructor does nothing, so
        /// all setup happens in the derived constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DataAccessBase()
        {
        }
    }
}
