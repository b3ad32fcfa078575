/*
 * Gives callers one uniform set of database operations and funnels each of them into a small set
 * of protected abstract members that a provider-specific subclass implements. Each public method
 * only chooses arguments. Sql-prefixed methods pass CommandType.Text with the query text, and
 * Sp-prefixed ones pass CommandType.StoredProcedure with the procedure name. Overloads that lack
 * parameters or a table name pass null in their place. All parameter factories go through the
 * subclass's BuildParameter, and overloads taking an object source first turn that object's public
 * properties into input parameters via BuildSourceParameters. Construction calls
 * InitializeDependencies and then jO9NGW5c9LyuUYRnQED with the new instance, both before any
 * subclass constructor body runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using DorleRen.Framework.QueryEngine;

namespace DataAccessClient
{
    internal abstract partial class DataAccessBase : IDataAccess
    {
        //
        // constructors ------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DataAccessBase()
        {
            // This static call sits in the instance constructor, so it runs once for every object
            // created, not once per type, and always before the call on the next line.
            InitializeDependencies();
            // Receives a partly built object: the base constructor runs before the subclass
            // constructor body, so anything that body assigns is not yet set when this call sees
            // the instance.
            jO9NGW5c9LyuUYRnQED(this);
        }

        /// <summary>
        /// Passes the caller's size through unchanged and fixes the direction to Input; how the
        /// size is applied is decided by the provider's BuildParameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataParameter CreateParameterInput(string parameterName, DbType dbType, int size, object value)
        {
            return this.BuildParameter(parameterName, dbType, size, ParameterDirection.Input, value);
        }

        /// <summary>
        /// Same as the sized overload but sends size 0, leaving BuildParameter to decide what a
        /// zero size means for this value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataParameter CreateParameterInput(string parameterName, DbType dbType, object value)
        {
            return this.BuildParameter(parameterName, dbType, 0, ParameterDirection.Input, value);
        }

        /// <summary>
        /// The value is left null because direction Output means the executed command supplies it
        /// rather than the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataParameter CreateParameterOutput(string parameterName, DbType dbType, int size)
        {
            return this.BuildParameter(parameterName, dbType, size, ParameterDirection.Output, null);
        }

        /// <summary>
        /// Unsized output variant; size 0 reaches BuildParameter just as in the unsized input
        /// overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataParameter CreateParameterOutput(string parameterName, DbType dbType)
        {
            return this.BuildParameter(parameterName, dbType, 0, ParameterDirection.Output, null);
        }

        /// <summary>
        /// Builds an Int32 return-value parameter named by ResolveParameterName(11808); the
        /// (string) cast throws InvalidCastException if the lookup yields a non-string object,
        /// while a null result passes through as a null name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataParameter CreateParameterReturn()
        {
            return this.BuildParameter((string)ResolveParameterName(11808), DbType.Int32, 0, ParameterDirection.ReturnValue, null);
        }

        //
        // CRUD non/dataset/reader/scalar SQL/SP blocking methods  ------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SqlExecuteNonQuery(string queryString)
        {
            // A literal null binds to the params array itself, so RunNonQuery receives a null
            // array here rather than an empty one and must cope with both.
            return this.RunNonQuery(CommandType.Text, queryString, null);
        }

        /// <summary>
        /// An explicit array, even an empty one, reaches RunNonQuery exactly as given; only the
        /// parameterless overload above produces null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SqlExecuteNonQuery(string queryString, params IDataParameter[] cmdParameters)
        {
            return this.RunNonQuery(CommandType.Text, queryString, cmdParameters);
        }

        /// <summary>
        /// Same routing as the text variants, except the string is a procedure name and the command
        /// type is StoredProcedure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SpExecuteNonQuery(string spName)
        {
            return this.RunNonQuery(CommandType.StoredProcedure, spName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SpExecuteNonQuery(string spName, params IDataParameter[] cmdParameters)
        {
            return this.RunNonQuery(CommandType.StoredProcedure, spName, cmdParameters);
        }

        //
        // CRUD non/dataset/reader/scalar SQL/SP nonblocking methods  ------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SqlExecuteNonQueryAsync(string queryString)
        {
            // No async state machine here: a synchronous throw inside RunNonQueryAsync surfaces
            // from this call, while a faulted task surfaces only when the caller awaits it.
            return this.RunNonQueryAsync(CommandType.Text, queryString, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SqlExecuteNonQueryAsync(string queryString, params IDataParameter[] cmdParameters)
        {
            return this.RunNonQueryAsync(CommandType.Text, queryString, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SpExecuteNonQueryAsync(string spName)
        {
            return this.RunNonQueryAsync(CommandType.StoredProcedure, spName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SpExecuteNonQueryAsync(string spName, params IDataParameter[] cmdParameters)
        {
            return this.RunNonQueryAsync(CommandType.StoredProcedure, spName, cmdParameters);
        }

        //
        // CRUD non/reader/scalar SQL/SP blocking methods  ------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataReader SqlExecuteReader(string queryString)
        {
            // The reader produced by RunReader is handed back unchanged; this class keeps no
            // reference to it.
            return this.RunReader(CommandType.Text, queryString, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataReader SqlExecuteReader(string queryString, params IDataParameter[] cmdParameters)
        {
            return this.RunReader(CommandType.Text, queryString, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataReader SpExecuteReader(string spName)
        {
            return this.RunReader(CommandType.StoredProcedure, spName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDataReader SpExecuteReader(string spName, params IDataParameter[] cmdParameters)
        {
            return this.RunReader(CommandType.StoredProcedure, spName, cmdParameters);
        }

        //
        // CRUD non/reader/scalar SQL/SP nonblocking methods  ------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IDataReader> SqlExecuteReaderAsync(string queryString)
        {
            // Forwards the subclass's task as is; the null-versus-array rule for parameters
            // matches the blocking reader overloads.
            return this.RunReaderAsync(CommandType.Text, queryString, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IDataReader> SqlExecuteReaderAsync(string queryString, params IDataParameter[] cmdParameters)
        {
            return this.RunReaderAsync(CommandType.Text, queryString, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IDataReader> SpExecuteReaderAsync(string spName)
        {
            return this.RunReaderAsync(CommandType.StoredProcedure, spName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IDataReader> SpExecuteReaderAsync(string spName, params IDataParameter[] cmdParameters)
        {
            return this.RunReaderAsync(CommandType.StoredProcedure, spName, cmdParameters);
        }

        //
        // CRUD non/scalar SQL/SP blocking methods  ------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object SqlExecuteScalar(string queryString)
        {
            // Whatever RunScalar returns is passed back as object, so converting it to a concrete
            // type is the caller's job.
            return this.RunScalar(CommandType.Text, queryString, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object SqlExecuteScalar(string queryString, params IDataParameter[] cmdParameters)
        {
            return this.RunScalar(CommandType.Text, queryString, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object SpExecuteScalar(string spName)
        {
            return this.RunScalar(CommandType.StoredProcedure, spName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object SpExecuteScalar(string spName, params IDataParameter[] cmdParameters)
        {
            return this.RunScalar(CommandType.StoredProcedure, spName, cmdParameters);
        }

        //
        // CRUD non/scalar SQL/SP nonblocking methods  ------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<object> SqlExecuteScalarAsync(string queryString)
        {
            // Returns the subclass's task directly, with the same parameter routing as the
            // blocking scalar overloads.
            return this.RunScalarAsync(CommandType.Text, queryString, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<object> SqlExecuteScalarAsync(string queryString, params IDataParameter[] cmdParameters)
        {
            return this.RunScalarAsync(CommandType.Text, queryString, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<object> SpExecuteScalarAsync(string spName)
        {
            return this.RunScalarAsync(CommandType.StoredProcedure, spName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<object> SpExecuteScalarAsync(string spName, params IDataParameter[] cmdParameters)
        {
            return this.RunScalarAsync(CommandType.StoredProcedure, spName, cmdParameters);
        }

        //
        // CRUD dataset SQL/SP blocking methods  ------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SqlExecuteDataset(string queryString, DataSet ds)
        {
            // Fills the caller's DataSet in place rather than returning one; tableName is null
            // here, leaving table naming to RunDataset.
            this.RunDataset(CommandType.Text, queryString, ds, null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SqlExecuteDataset(string queryString, DataSet ds, string tableName)
        {
            this.RunDataset(CommandType.Text, queryString, ds, tableName, null);
        }

        /// <summary>
        /// Parameters without a table name: tableName goes as null and the array is forwarded
        /// untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SqlExecuteDataset(string queryString, DataSet ds, params IDataParameter[] cmdParameters)
        {
            this.RunDataset(CommandType.Text, queryString, ds, null, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SqlExecuteDataset(string queryString, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            this.RunDataset(CommandType.Text, queryString, ds, tableName, cmdParameters);
        }

        /// <summary>
        /// Procedure-name counterparts of the four text overloads, differing only in the command
        /// type passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpExecuteDataset(string spName, DataSet ds)
        {
            this.RunDataset(CommandType.StoredProcedure, spName, ds, null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpExecuteDataset(string spName, DataSet ds, string tableName)
        {
            this.RunDataset(CommandType.StoredProcedure, spName, ds, tableName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpExecuteDataset(string spName, DataSet ds, params IDataParameter[] cmdParameters)
        {
            this.RunDataset(CommandType.StoredProcedure, spName, ds, null, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpExecuteDataset(string spName, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            this.RunDataset(CommandType.StoredProcedure, spName, ds, tableName, cmdParameters);
        }

        //
        // CRUD dataset SQL/SP nonblocking methods  ------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SqlExecuteDatasetAsync(string queryString, DataSet ds)
        {
            // RunDatasetAsync gets the same DataSet reference the caller holds, and the caller
            // receives the subclass's task itself.
            return this.RunDatasetAsync(CommandType.Text, queryString, ds, null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SqlExecuteDatasetAsync(string queryString, DataSet ds, string tableName)
        {
            return this.RunDatasetAsync(CommandType.Text, queryString, ds, tableName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SqlExecuteDatasetAsync(string queryString, DataSet ds, params IDataParameter[] cmdParameters)
        {
            return this.RunDatasetAsync(CommandType.Text, queryString, ds, null, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SqlExecuteDatasetAsync(string queryString, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            return this.RunDatasetAsync(CommandType.Text, queryString, ds, tableName, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SpExecuteDatasetAsync(string spName, DataSet ds)
        {
            return this.RunDatasetAsync(CommandType.StoredProcedure, spName, ds, null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SpExecuteDatasetAsync(string spName, DataSet ds, string tableName)
        {
            return this.RunDatasetAsync(CommandType.StoredProcedure, spName, ds, tableName, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SpExecuteDatasetAsync(string spName, DataSet ds, params IDataParameter[] cmdParameters)
        {
            return this.RunDatasetAsync(CommandType.StoredProcedure, spName, ds, null, cmdParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SpExecuteDatasetAsync(string spName, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            return this.RunDatasetAsync(CommandType.StoredProcedure, spName, ds, tableName, cmdParameters);
        }

        //
        // blocking conversion methods -------------------------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<T> SqlExecute<T>(string queryString, params IDataParameter[] Params) where T : class, new()
        {
            // The class, new() constraint guarantees T has a parameterless constructor, so
            // implementations can instantiate result objects; Params is forwarded as the caller
            // passed it.
            return this.RunCommand<T>(CommandType.Text, queryString, Params);
        }

        /// <summary>
        /// Passing an IDataParameter as the second argument selects the params-only overload above,
        /// because an identity conversion beats conversion to object; source is used only for other
        /// argument types, and its properties come before Params in the final array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<T> SqlExecute<T>(string queryString, object source, params IDataParameter[] Params) where T : class, new()
        {
            return this.RunCommand<T>(CommandType.Text, queryString, this.BuildSourceParameters(source, Params));
        }

        /// <summary>
        /// Procedure variant; the array reaches RunCommand&lt;T&gt; unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<T> SpExecute<T>(string spName, params IDataParameter[] Params) where T : class, new()
        {
            return this.RunCommand<T>(CommandType.StoredProcedure, spName, Params);
        }

        /// <summary>
        /// Procedure variant that flattens source before calling RunCommand&lt;T&gt;, exactly as
        /// the text overload does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<T> SpExecute<T>(string spName, object source, params IDataParameter[] Params) where T : class, new()
        {
            return this.RunCommand<T>(CommandType.StoredProcedure, spName, this.BuildSourceParameters(source, Params));
        }

        //
        // nonblocking conversion methods -------------------------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IEnumerable<T>> SqlExecuteAsync<T>(string queryString, params IDataParameter[] Params) where T : class, new()
        {
            // Async counterpart; BuildSourceParameters in the overloads below runs synchronously
            // before the task is obtained.
            return this.RunCommandAsync<T>(CommandType.Text, queryString, Params);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IEnumerable<T>> SqlExecuteAsync<T>(string queryString, object source, params IDataParameter[] Params) where T : class, new()
        {
            return this.RunCommandAsync<T>(CommandType.Text, queryString, this.BuildSourceParameters(source, Params));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IEnumerable<T>> SpExecuteAsync<T>(string spName, params IDataParameter[] Params) where T : class, new()
        {
            return this.RunCommandAsync<T>(CommandType.StoredProcedure, spName, Params);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<IEnumerable<T>> SpExecuteAsync<T>(string spName, object source, params IDataParameter[] Params) where T : class, new()
        {
            return this.RunCommandAsync<T>(CommandType.StoredProcedure, spName, this.BuildSourceParameters(source, Params));
        }

        //
        // blocking fluent sql/sp methods -------------------------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SqlExecute(string queryString, params IDataParameter[] Params)
        {
            // Non-generic counterpart that returns an int from RunCommand instead of a sequence of
            // T.
            return this.RunCommand(CommandType.Text, queryString, Params);
        }

        /// <summary>
        /// The source object is flattened first, so any reflection error is thrown before
        /// RunCommand is reached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SqlExecute(string queryString, object source, params IDataParameter[] Params)
        {
            return this.RunCommand(CommandType.Text, queryString, this.BuildSourceParameters(source, Params));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SpExecute(string spName, params IDataParameter[] Params)
        {
            return this.RunCommand(CommandType.StoredProcedure, spName, Params);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SpExecute(string spName, object source, params IDataParameter[] Params)
        {
            return this.RunCommand(CommandType.StoredProcedure, spName, this.BuildSourceParameters(source, Params));
        }

        //
        // nonblocking fluent sql/sp methods -------------------------------------------------------------------------------
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SqlExecuteAsync(string queryString, params IDataParameter[] Params)
        {
            // Async non-generic variants with the same argument shaping as the blocking ones
            // above.
            return this.RunCommandAsync(CommandType.Text, queryString, Params);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SqlExecuteAsync(string queryString, object source, params IDataParameter[] Params)
        {
            return this.RunCommandAsync(CommandType.Text, queryString, this.BuildSourceParameters(source, Params));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SpExecuteAsync(string spName, params IDataParameter[] Params)
        {
            return this.RunCommandAsync(CommandType.StoredProcedure, spName, Params);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<int> SpExecuteAsync(string spName, object source, params IDataParameter[] Params)
        {
            return this.RunCommandAsync(CommandType.StoredProcedure, spName, this.BuildSourceParameters(source, Params));
        }

        /// <summary>
        /// Every public property of source becomes one input parameter named exactly as the
        /// property, and the explicit Params follow after them in their given order. A null source
        /// throws NullReferenceException at GetType before anything is built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDataParameter[] BuildSourceParameters(object source, params IDataParameter[] Params)
        {
            // A growable list is used because the final count, properties plus Params, is known
            // only after reflection.
            var cmdParameters = new List<IDataParameter>();

            //
            // first, add your POCO's properties
            //

            PropertyInfo[] props = source.GetType().GetProperties();

            // These three hold the current property's data and are overwritten on each pass of the
            // loop.
            var propName = string.Empty;

            object propVal = null;

            int propSize = 0;

            // Parameter order follows whatever order GetProperties yields; nothing is sorted or
            // filtered, so read-only and static public properties are included too.
            for (int i = 0; i < props.Length; i++)
            {
                propName = props[i].Name;

                // The property getter runs here; if it throws, the exception leaves this method
                // wrapped by reflection and no array is returned.
                propVal = props[i].GetValue(source, null);

                // The size is the length of the value's text form, so an int 12345 gives 5 and a
                // null value gives 0.
                propSize = propVal == null ? 0 : propVal.ToString().Length;

                // Every property is typed DbType.String whatever its CLR type, and 50 is added to
                // the text length: 12345 yields size 55, and null yields size 50 with a null
                // value.
                IDataParameter param = this.CreateParameterInput(propName, DbType.String, propSize + 50, propVal);

                // Names are not checked for clashes, so a property and an explicit parameter with
                // the same name both end up in the array.
                cmdParameters.Add(param);
            }

            //
            // next, add the params passed as method parameters
            //

            cmdParameters.AddRange(Params);

            // Reached only after AddRange succeeds; AddRange throws ArgumentNullException when
            // Params is null, which happens when a caller explicitly passes null for the array.
            return cmdParameters.ToArray();
        }

        /// <summary>
        /// Within this class, only CreateParameterReturn uses this static lookup; it returns what
        /// StringResourceLookup.StringResources.J7MQOY2VHm gives for id as an untyped object, which
        /// the caller casts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object ResolveParameterName(int id)
        {
            return StringResourceLookup.StringResources.J7MQOY2VHm(id);
        }

        /// <summary>
        /// Called from the constructor, so it runs every time any subclass is instantiated, before
        /// jO9NGW5c9LyuUYRnQED receives the instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitializeDependencies()
        {
            StartupInitializer.RuntimeHelper.lYJcBG3zlef2I();
        }

        #region abstract methods
        /// <summary>
        /// Every public CreateParameter method funnels into this factory; the subclass creates the
        /// provider's parameter type and applies name, type, size, direction and value, where size
        /// may be 0 and value null.
        /// </summary>
        protected abstract IDataParameter BuildParameter(string parameterName, DbType dbType, int size, ParameterDirection direction, object value);

        /// <summary>
        /// Transaction control is left entirely to the subclass; no method in this class calls
        /// these three.
        /// </summary>
        public abstract void TransactionBegin();

        public abstract void TransactionCommit();

        public abstract void TransactionRollBack();

        /// <summary>
        /// The subclass reports its database kind and exposes its connection string; nothing in
        /// this class reads either.
        /// </summary>
        public abstract DatabaseType DatabaseType { get; }

        public abstract string ConnectionString { get; }

        /// <summary>
        /// Every NonQuery wrapper ends here; cmdParameters is null from the parameterless overloads
        /// and otherwise the caller's array.
        /// </summary>
        protected abstract int RunNonQuery(CommandType commandType, string commandText, params IDataParameter[] cmdParameters);

        protected abstract Task<int> RunNonQueryAsync(CommandType commandType, string commandText, params IDataParameter[] cmdParameters);

        /// <summary>
        /// Both reader wrapper families return this reader to the caller without touching it.
        /// </summary>
        protected abstract IDataReader RunReader(CommandType commandType, string commandText, params IDataParameter[] cmdParameters);

        protected abstract Task<IDataReader> RunReaderAsync(CommandType commandType, string commandText, params IDataParameter[] cmdParameters);

        /// <summary>
        /// Scalar wrappers pass their result straight through, so whatever this returns, including
        /// null, reaches the caller.
        /// </summary>
        protected abstract object RunScalar(CommandType commandType, string commandText, params IDataParameter[] cmdParameters);

        protected abstract Task<object> RunScalarAsync(CommandType commandType, string commandText, params IDataParameter[] cmdParameters);

        /// <summary>
        /// dataSet is the caller's own object; tableName and cmdParameters can each be null
        /// depending on the overload used.
        /// </summary>
        protected abstract void RunDataset(CommandType commandType, string commandText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters);

        protected abstract Task RunDatasetAsync(CommandType commandType, string commandText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters);

        /// <summary>
        /// Serves both the plain and the source-based generic overloads; when a source was given,
        /// Params already holds its property parameters ahead of the caller's own.
        /// </summary>
        protected abstract IEnumerable<T> RunCommand<T>(CommandType commandType, string commandText, params IDataParameter[] Params) where T : class, new();

        protected abstract Task<IEnumerable<T>> RunCommandAsync<T>(CommandType commandType, string commandText, params IDataParameter[] Params) where T : class, new();

        /// <summary>
        /// Non-generic form returning int, with the same parameter shape and source flattening as
        /// RunCommand&lt;T&gt;.
        /// </summary>
        protected abstract int RunCommand(CommandType commandType, string commandText, params IDataParameter[] Params);

        protected abstract Task<int> RunCommandAsync(CommandType commandType, string commandText, params IDataParameter[] Params);
        #endregion
    }
}
