/*
 * Wraps ADO.NET command execution in static helpers that accept any IDbConnection or
 * IDbTransaction from the SQL Server, Oracle, SQLite, PostgreSQL, OLE DB or ODBC providers. Each
 * shorter overload forwards to a full overload. The full overload builds a command from the
 * connection and hands it to PrepareCommand, which opens the connection, attaches the transaction
 * and adds the parameters; it then runs the command and clears the parameter collection. Executing
 * overloads that take a connection close it when they finish, on success and on failure, so each
 * call stands alone. Transaction overloads leave the connection open for the caller's further work
 * in that transaction. Provider exceptions come back as QEException with the original as the inner
 * exception, and all others are rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Data.OleDb;
using System.Data.Odbc;
using Npgsql;
using System.Data.OracleClient;
using DorleRen.Framework.QueryEngine;
using DorleRen.Extension;

namespace DataAccess
{
    /// <summary>
    /// Holds only static members, grouped in overload families that each pair a connection form
    /// with a transaction form.
    /// </summary>
    internal sealed class DbHelper
    {
        /// <summary>
        /// Being private, the constructor keeps callers from creating instances, so they use the
        /// static methods directly.
        /// </summary>
        private DbHelper()
        {
        }

        /// <summary>
        /// Forwards with size 0 and a null value, which the full overload reads as "leave Size and
        /// Value at the provider's defaults".
        /// </summary>
        public static IDataParameter CreateParameter(IDbConnection connection, String paramName, DbType dbType, ParameterDirection parameterDirection)
        {
            try { return CreateParameter(connection, paramName, dbType, 0, parameterDirection, null); }
            catch { throw; }
        }
        /// <summary>
        /// Forwards with a null value, so Value stays unset; this suits output parameters that need
        /// an explicit Size.
        /// </summary>
        public static IDataParameter CreateParameter(IDbConnection connection, String paramName, DbType dbType, Int32 size, ParameterDirection parameterDirection)
        {
            try { return CreateParameter(connection, paramName, dbType, size, parameterDirection, null); }
            catch { throw; }
        }
        /// <summary>
        /// Forwards with size 0, so the provider settles Size itself.
        /// </summary>
        public static IDataParameter CreateParameter(IDbConnection connection, String paramName, DbType dbType, ParameterDirection parameterDirection, object paramValue)
        {
            try { return CreateParameter(connection, paramName, dbType, 0, parameterDirection, paramValue); }
            catch { throw; }
        }
        /// <summary>
        /// Builds a provider-specific parameter without knowing the provider: the connection's own
        /// command returns the matching parameter class. The cast to IDbDataParameter is what
        /// allows Size to be set.
        /// </summary>
        public static IDataParameter CreateParameter(IDbConnection connection, String paramName, DbType dbType, Int32 size, ParameterDirection parameterDirection, object value)
        {
            // Each catch below turns one provider's exception type into a QEException, with a
            // looked-up message and the original as inner exception. The last bare catch rethrows
            // anything else with its stack intact, such as an InvalidCastException from the cast.
            try
            {
                // The command is used only to produce the parameter and is then dropped.
                // IDbCommand.CreateParameter does not add the parameter to that command's
                // collection, so PrepareCommand can later add it to the executing command.
                IDbDataParameter param = (IDbDataParameter)connection.CreateCommand().CreateParameter();
                param.ParameterName = paramName;
                param.DbType = dbType;
                // Zero means "no size given". For example, size 50 sets Size to 50, while 0 keeps
                // whatever the provider chooses.
                if (size != 0) param.Size = size;
                param.Direction = parameterDirection;
                // A null value skips the assignment, so Value stays as the provider initialised
                // it. To send SQL NULL, a caller passes DBNull.Value; it is not null, so it gets
                // assigned here.
                if (!(value == null)) param.Value = value;
                return param;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
        }
        /// <summary>
        /// Transaction forms mirror the connection forms but take the connection from the
        /// transaction.
        /// </summary>
        public static IDataParameter CreateParameter(IDbTransaction transaction, String paramName, DbType dbType, ParameterDirection parameterDirection)
        {
            try { return CreateParameter(transaction, paramName, dbType, 0, parameterDirection, null); }
            catch { throw; }
        }
        public static IDataParameter CreateParameter(IDbTransaction transaction, String paramName, DbType dbType, Int32 size, ParameterDirection parameterDirection)
        {
            try { return CreateParameter(transaction, paramName, dbType, size, parameterDirection, null); }
            catch { throw; }
        }
        public static IDataParameter CreateParameter(IDbTransaction transaction, String paramName, DbType dbType, ParameterDirection parameterDirection, object paramValue)
        {
            try { return CreateParameter(transaction, paramName, dbType, 0, parameterDirection, paramValue); }
            catch { throw; }
        }
        /// <summary>
        /// Takes the same steps as the connection overload, with the factory command coming from
        /// transaction.Connection. The parameter itself is not tied to the transaction;
        /// PrepareCommand sets the transaction on the executing command instead.
        /// </summary>
        public static IDataParameter CreateParameter(IDbTransaction transaction, String paramName, DbType dbType, Int32 size, ParameterDirection parameterDirection, object value)
        {
            try
            {
                // If the transaction's Connection is null, this line throws
                // NullReferenceException. No provider catch matches that type, so the bare catch
                // rethrows it as is.
                IDbDataParameter param = (IDbDataParameter)transaction.Connection.CreateCommand().CreateParameter();

                param.ParameterName = paramName;
                param.DbType = dbType;
                if (size != 0) param.Size = size;
                param.Direction = parameterDirection;
                if (!(value == null)) param.Value = value;
                return param;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
        }
        /// <summary>
        /// Passing null as the params argument hands the full overload a null array rather than an
        /// array holding null. PrepareCommand skips a null array, so no parameters are added.
        /// </summary>
        public static int ExecuteNonQuery(IDbConnection conn, CommandType cmdType, String cmdText)
        {
            try { return ExecuteNonQuery(conn, cmdType, cmdText, null); }
            catch { throw; }
        }
        /// <summary>
        /// Opens conn if needed, runs the statement and returns the provider's affected-row count.
        /// The finally block closes conn whether the call succeeds or fails. A caller therefore
        /// cannot keep one connection open across several calls made through this overload.
        /// </summary>
        public static int ExecuteNonQuery(IDbConnection conn, CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbCommand command = conn.CreateCommand();

                // No transaction is passed, so the command's Transaction property is left unset.
                PrepareCommand(command, conn, null, cmdType, cmdText, cmdParameters);
                // For SELECT statements, providers such as SqlClient return -1 here rather than a
                // row count.
                int retval = command.ExecuteNonQuery();
                // Clearing detaches the caller's parameter objects from this command, so the same
                // objects can be passed to a later call. SqlClient, for one, rejects a parameter
                // that still belongs to another command's collection. Output values stay readable
                // on the caller's own objects.
                command.Parameters.Clear();
                return retval;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
            finally
            {
                // Runs after the return value is captured and also after a wrapped exception. The
                // connection is closed even when the caller had opened it before the call.
                conn.Close();
            }
        }
        /// <summary>
        /// Transaction form; forwards with a null parameter array.
        /// </summary>
        public static int ExecuteNonQuery(IDbTransaction trans, CommandType cmdType, String cmdText)
        {
            try { return ExecuteNonQuery(trans, cmdType, cmdText, null); }
            catch { throw; }
        }
        /// <summary>
        /// Runs inside trans on trans.Connection and never closes that connection, because the
        /// caller still needs it to commit or roll back.
        /// </summary>
        public static int ExecuteNonQuery(IDbTransaction trans, CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                // Taking the transaction's own connection makes the command and the transaction
                // share one connection, as the providers require before the command can execute.
                IDbConnection conn = trans.Connection;
                IDbCommand command = conn.CreateCommand();

                // PrepareCommand opens conn only if it is not already Open, which is normally the
                // case for an active transaction. Here that step mostly binds the command type,
                // text, transaction and parameters.
                PrepareCommand(command, conn, trans, cmdType, cmdText, cmdParameters);
                int retval = command.ExecuteNonQuery();
                command.Parameters.Clear();
                return retval;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
        }
        /// <summary>
        /// Forwards with a null parameter array.
        /// </summary>
        public static IDataReader ExecuteReader(IDbConnection conn, CommandType cmdType, String cmdText)
        {
            try { return ExecuteReader(conn, cmdType, cmdText, null); }
            catch { throw; }
        }
        /// <summary>
        /// Returns a live reader that the caller must dispose; disposing it releases the connection
        /// the reader runs on. conn itself is closed before this method returns, so it cannot be
        /// used afterwards as an open connection.
        /// </summary>
        public static IDataReader ExecuteReader(IDbConnection conn, CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                // The reader runs on a second connection built from conn, so closing conn in the
                // finally block leaves the returned reader usable. The copy keeps conn's connection
                // string as it was given: read back from an opened connection it has lost its password.
                IDbConnection c = m2G6puYFs0ToVwXr9u.yZ1VPyCK18af6tnZjN.TfKHW6wQ2<IDbConnection>(conn);

                // The command is created on c, not conn, so it runs on the connection whose
                // lifetime the reader controls.
                IDbCommand command = c.CreateCommand();
                IDataReader dr;
                try
                {
                    // A newly built connection starts closed, and PrepareCommand opens it here.
                    PrepareCommand(command, c, null, cmdType, cmdText, cmdParameters);
                    // Disposing the reader closes c as well.
                    dr = command.ExecuteReader(CommandBehavior.CloseConnection);
                }
                catch
                {
                    // If preparing or executing fails, there is no reader to close c, so it is
                    // closed here. The exception then moves on to the outer catches.
                    c.Close();
                    throw;
                }
                // Clearing frees the caller's parameter objects for reuse, as in the other
                // overloads.
                command.Parameters.Clear();
                return dr;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
            finally
            {
                // conn is closed only when it is in some other state than Closed. The returned
                // reader does not depend on conn, since it runs on c.
                if (!conn.State.Equals(ConnectionState.Closed)) conn.Close();
            }
        }
        /// <summary>
        /// Forwards with a null parameter array.
        /// </summary>
        public static IDataReader ExecuteReader(IDbTransaction trans, CommandType cmdType, String cmdText)
        {
            try { return ExecuteReader(trans, cmdType, cmdText, null); }
            catch { throw; }
        }
        /// <summary>
        /// While the returned reader is open, it keeps trans.Connection busy. Providers such as
        /// SqlClient without multiple active result sets refuse further commands on that connection
        /// until the caller closes the reader.
        /// </summary>
        public static IDataReader ExecuteReader(IDbTransaction trans, CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbConnection conn = trans.Connection;
                // The reader runs on trans.Connection and PrepareCommand gets trans, so this
                // query runs inside trans and sees its uncommitted changes.
                IDbCommand command = conn.CreateCommand();
                // Binding the command to trans keeps the query inside the caller's transaction,
                // and the connection stays open because the caller owns it.
                PrepareCommand(command, conn, trans, cmdType, cmdText, cmdParameters);

                // No CommandBehavior.CloseConnection here, so closing the reader leaves the
                // connection open for the rest of the transaction.
                IDataReader dr = command.ExecuteReader();
                command.Parameters.Clear();
                return dr;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
        }
        /// <summary>
        /// Forwards with a null parameter array.
        /// </summary>
        public static object ExecuteScalar(IDbConnection conn, CommandType cmdType, String cmdText)
        {
            try { return ExecuteScalar(conn, cmdType, cmdText, null); }
            catch { throw; }
        }
        /// <summary>
        /// Returns the first column of the first row, or null when the result has no rows. A SQL
        /// NULL in that cell comes back as DBNull.Value, so callers must check for both null and
        /// DBNull.Value.
        /// </summary>
        public static object ExecuteScalar(IDbConnection conn, CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbCommand command = conn.CreateCommand();
                PrepareCommand(command, conn, null, cmdType, cmdText, cmdParameters);
                object retval = command.ExecuteScalar();
                command.Parameters.Clear();
                return retval;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
            finally
            {
                // Closes conn on success and failure alike, after the scalar has been read.
                conn.Close();
            }
        }
        /// <summary>
        /// Forwards with a null parameter array.
        /// </summary>
        public static object ExecuteScalar(IDbTransaction trans, CommandType cmdType, String cmdText)
        {
            try { return ExecuteScalar(trans, cmdType, cmdText, null); }
            catch { throw; }
        }
        /// <summary>
        /// Same as the connection form, but runs inside trans and leaves its connection open.
        /// </summary>
        public static object ExecuteScalar(IDbTransaction trans, CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbConnection conn = trans.Connection;
                IDbCommand command = conn.CreateCommand();
                PrepareCommand(command, conn, trans, cmdType, cmdText, cmdParameters);
                object retval = command.ExecuteScalar();
                command.Parameters.Clear();
                return retval;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
        }
        /// <summary>
        /// A null tableName makes the full overload call Fill(dataSet), so rows go into the
        /// adapter's default table.
        /// </summary>
        public static void FillDataSet(IDbConnection conn, CommandType cmdType, String cmdText, DataSet dataSet)
        {
            try { FillDataSet(conn, cmdType, cmdText, dataSet, null, null); }
            catch { throw; }
        }
        /// <summary>
        /// Fills a named table without parameters.
        /// </summary>
        public static void FillDataSet(IDbConnection conn, CommandType cmdType, String cmdText, DataSet dataSet, String tableName)
        {
            try { FillDataSet(conn, cmdType, cmdText, dataSet, tableName, null); }
            catch { throw; }
        }
        /// <summary>
        /// Takes parameters but no table name, so rows go into the default table.
        /// </summary>
        public static void FillDataSetWithParameters(IDbConnection conn, CommandType cmdType, String cmdText, DataSet dataSet, params IDataParameter[] cmdParameters)
        {
            try { FillDataSet(conn, cmdType, cmdText, dataSet, null, cmdParameters); }
            catch { throw; }
        }
        /// <summary>
        /// Chooses a DataAdapter by comparing conn's runtime type name with six looked-up strings,
        /// one per adapter class; the first match fills dataSet. If no string matches, no adapter
        /// runs and dataSet is left as it was, with no exception.
        /// </summary>
        public static void FillDataSet(IDbConnection conn, CommandType cmdType, String cmdText, DataSet dataSet, String tableName, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbCommand command = conn.CreateCommand();
                // PrepareCommand has already opened conn. A DataAdapter leaves an open connection
                // open during Fill, and the finally block below does the closing.
                PrepareCommand(command, conn, null, cmdType, cmdText, cmdParameters);

                // The comparison is an exact match on the full type name, so a subclass or wrapper
                // of a provider connection matches no branch.
                if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12028)))
                {
                    // The as-cast yields null if the command belongs to a different provider
                    // class. The adapter then has no SelectCommand, and Fill throws
                    // InvalidOperationException, which the bare catch passes on.
                    SqlDataAdapter sqlAdapter = new SqlDataAdapter(command as SqlCommand);
                    // With no name, Fill uses the default table name "Table", then "Table1" and so
                    // on for further result sets. With a name, rows go into that table, which is
                    // created if missing, and they are added to any rows already there.
                    if (tableName == null) sqlAdapter.Fill(dataSet);
                    else sqlAdapter.Fill(dataSet, tableName);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12102)))
                {
                    // Same pattern with the OLE DB adapter and command classes.
                    OleDbDataAdapter oleAdapter = new OleDbDataAdapter(command as OleDbCommand);
                    if (tableName == null) oleAdapter.Fill(dataSet);
                    else oleAdapter.Fill(dataSet, tableName);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12172)))
                {
                    // Same pattern with the Oracle adapter and command classes.
                    OracleDataAdapter oracleAdapter = new OracleDataAdapter(command as OracleCommand);
                    if (tableName == null) oracleAdapter.Fill(dataSet);
                    else oracleAdapter.Fill(dataSet, tableName);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12258)))
                {
                    // Same pattern with the ODBC adapter and command classes.
                    OdbcDataAdapter odbcAdapter = new OdbcDataAdapter(command as OdbcCommand);
                    if (tableName == null) odbcAdapter.Fill(dataSet);
                    else odbcAdapter.Fill(dataSet, tableName);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12324)))
                {
                    // Same pattern with the SQLite adapter and command classes.
                    SQLiteDataAdapter sqlLiteAdapter = new SQLiteDataAdapter(command as SQLiteCommand);
                    if (tableName == null) sqlLiteAdapter.Fill(dataSet);
                    else sqlLiteAdapter.Fill(dataSet, tableName);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12398)))
                {
                    // Same pattern with the Npgsql adapter and command classes.
                    NpgsqlDataAdapter npAdapter = new NpgsqlDataAdapter(command as NpgsqlCommand);
                    if (tableName == null) npAdapter.Fill(dataSet);
                    else npAdapter.Fill(dataSet, tableName);
                }
                command.Parameters.Clear();
                // The explicit return still runs the finally block, so conn is closed.
                return;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
            finally
            {
                // Closes conn whichever adapter ran, including when none matched.
                conn.Close();
            }
        }
        /// <summary>
        /// Transaction form that fills the default table without parameters.
        /// </summary>
        public static void FillDataSet(IDbTransaction trans, CommandType cmdType, String cmdText, DataSet dataSet)
        {
            try { FillDataSet(trans, cmdType, cmdText, dataSet, null, null); }
            catch { throw; }
        }
        /// <summary>
        /// Transaction form that fills a named table without parameters.
        /// </summary>
        public static void FillDataSet(IDbTransaction trans, CommandType cmdType, String cmdText, DataSet dataSet, String tableName)
        {
            try { FillDataSet(trans, cmdType, cmdText, dataSet, tableName, null); }
            catch { throw; }
        }
        /// <summary>
        /// Transaction form with parameters that fills the default table.
        /// </summary>
        public static void FillDataSetWithParameters(IDbTransaction trans, CommandType cmdType, String cmdText, DataSet dataSet, params IDataParameter[] cmdParameters)
        {
            try { FillDataSet(trans, cmdType, cmdText, dataSet, null, cmdParameters); }
            catch { throw; }
        }
        /// <summary>
        /// Makes the same adapter choice as the connection form, but runs inside trans. It never
        /// closes the connection: Fill finds it open and leaves it that way.
        /// </summary>
        public static void FillDataSet(IDbTransaction trans, CommandType cmdType, String cmdText, DataSet dataSet, String tableName, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbConnection conn = trans.Connection;
                IDbCommand command = conn.CreateCommand();
                PrepareCommand(command, conn, trans, cmdType, cmdText, cmdParameters);

                if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12028)))
                {
                    SqlDataAdapter sqlAdapter = new SqlDataAdapter(command as SqlCommand);
                    if (tableName == null) sqlAdapter.Fill(dataSet);
                    else sqlAdapter.Fill(dataSet, tableName);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12102)))
                {
                    OleDbDataAdapter oleAdapter = new OleDbDataAdapter(command as OleDbCommand);
                    if (tableName == null) oleAdapter.Fill(dataSet);
                    else oleAdapter.Fill(dataSet, tableName);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12172)))
                {
                    OracleDataAdapter oracleAdapter = new OracleDataAdapter(command as OracleCommand);
                    if (tableName == null) oracleAdapter.Fill(dataSet);
                    else oracleAdapter.Fill(dataSet, tableName);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12258)))
                {
                    OdbcDataAdapter odbcAdapter = new OdbcDataAdapter(command as OdbcCommand);
                    if (tableName == null) odbcAdapter.Fill(dataSet);
                    else odbcAdapter.Fill(dataSet, tableName);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12324)))
                {
                    SQLiteDataAdapter sqlLiteAdapter = new SQLiteDataAdapter(command as SQLiteCommand);
                    if (tableName == null) sqlLiteAdapter.Fill(dataSet);
                    else sqlLiteAdapter.Fill(dataSet, tableName);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12398)))
                {
                    NpgsqlDataAdapter npAdapter = new NpgsqlDataAdapter(command as NpgsqlCommand);
                    if (tableName == null) npAdapter.Fill(dataSet);
                    else npAdapter.Fill(dataSet, tableName);
                }
                // No return or finally follows, because the connection belongs to the transaction
                // and stays open.
                command.Parameters.Clear();
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
        }
        /// <summary>
        /// Forwards with a null parameter array.
        /// </summary>
        public static IEnumerable<T> ExecuteList<T>(IDbConnection conn, CommandType cmdType, String cmdText) where T : class, new()
        {
            try { return ExecuteList<T>(conn, cmdType, cmdText, null); }
            catch { throw; }
        }
        /// <summary>
        /// Loads the whole result into a DataSet, then converts only the first table with
        /// DataTableExtension.ToList&lt;T&gt;. Returns null, not an empty sequence, when there is
        /// no table or the table has no rows.
        /// </summary>
        public static IEnumerable<T> ExecuteList<T>(IDbConnection conn, CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            try
            {
                IDbCommand command = conn.CreateCommand();
                PrepareCommand(command, conn, null, cmdType, cmdText, cmdParameters);

                // A fresh DataSet per call means results from other calls never mix in. All rows
                // sit in memory before the conversion starts.
                DataSet dataSet = new DataSet();

                if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12028)))
                {
                    SqlDataAdapter sqlAdapter = new SqlDataAdapter(command as SqlCommand);
                    sqlAdapter.Fill(dataSet);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12102)))
                {
                    OleDbDataAdapter oleAdapter = new OleDbDataAdapter(command as OleDbCommand);
                    oleAdapter.Fill(dataSet);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12172)))
                {
                    OracleDataAdapter oracleAdapter = new OracleDataAdapter(command as OracleCommand);
                    oracleAdapter.Fill(dataSet);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12258)))
                {
                    OdbcDataAdapter odbcAdapter = new OdbcDataAdapter(command as OdbcCommand);
                    odbcAdapter.Fill(dataSet);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12324)))
                {
                    SQLiteDataAdapter sqlLiteAdapter = new SQLiteDataAdapter(command as SQLiteCommand);
                    sqlLiteAdapter.Fill(dataSet);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12398)))
                {
                    NpgsqlDataAdapter npAdapter = new NpgsqlDataAdapter(command as NpgsqlCommand);
                    npAdapter.Fill(dataSet);
                }

                // Stays null for an empty result and for an unmatched connection type. For
                // example, a query matching zero rows still yields one table with columns, so
                // Tables.Count is 1, Rows.Count is 0, and null is returned.
                IEnumerable<T> values = null;
                // The && order matters: Tables[0] is read only after Count confirms that a table
                // exists, since indexing an empty collection throws.
                if (dataSet.Tables.Count != 0 && dataSet.Tables[0].Rows.Count != 0)
                {
                    // Only the first result set is converted; any further tables from a batch are
                    // left out.
                    values = DataTableExtension.ToList<T>(dataSet.Tables[0]);
                }
                command.Parameters.Clear();
                return values;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
            finally
            {
                // Closes conn after the conversion, so the returned values do not depend on the
                // connection.
                conn.Close();
            }
        }
        /// <summary>
        /// Forwards with a null parameter array.
        /// </summary>
        public static IEnumerable<T> ExecuteList<T>(IDbTransaction trans, CommandType cmdType, String cmdText) where T : class, new()
        {
            try { return ExecuteList<T>(trans, cmdType, cmdText, null); }
            catch { throw; }
        }
        /// <summary>
        /// Same as the connection form, including the null result for an empty table, but runs
        /// inside trans and leaves the connection open.
        /// </summary>
        public static IEnumerable<T> ExecuteList<T>(IDbTransaction trans, CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            try
            {
                IDbConnection conn = trans.Connection;
                IDbCommand command = conn.CreateCommand();
                PrepareCommand(command, conn, trans, cmdType, cmdText, cmdParameters);

                DataSet dataSet = new DataSet();

                if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12028)))
                {
                    SqlDataAdapter sqlAdapter = new SqlDataAdapter(command as SqlCommand);
                    sqlAdapter.Fill(dataSet);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12102)))
                {
                    OleDbDataAdapter oleAdapter = new OleDbDataAdapter(command as OleDbCommand);
                    oleAdapter.Fill(dataSet);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12172)))
                {
                    OracleDataAdapter oracleAdapter = new OracleDataAdapter(command as OracleCommand);
                    oracleAdapter.Fill(dataSet);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12258)))
                {
                    OdbcDataAdapter odbcAdapter = new OdbcDataAdapter(command as OdbcCommand);
                    odbcAdapter.Fill(dataSet);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12324)))
                {
                    SQLiteDataAdapter sqlLiteAdapter = new SQLiteDataAdapter(command as SQLiteCommand);
                    sqlLiteAdapter.Fill(dataSet);
                }
                else if (conn.GetType().ToString().Equals(StringResourceLookup.StringResources.J7MQOY2VHm(12398)))
                {
                    NpgsqlDataAdapter npAdapter = new NpgsqlDataAdapter(command as NpgsqlCommand);
                    npAdapter.Fill(dataSet);
                }

                IEnumerable<T> values = null;
                if (dataSet.Tables.Count != 0 && dataSet.Tables[0].Rows.Count != 0)
                {
                    // Only the first table is converted here as well.
                    values = DataTableExtension.ToList<T>(dataSet.Tables[0]);
                }
                command.Parameters.Clear();
                return values;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
        }
        /// <summary>
        /// Forwards with a null parameter array.
        /// </summary>
        public static int ExecuteCommand(IDbConnection conn, CommandType cmdType, String cmdText)
        {
            try { return ExecuteCommand(conn, cmdType, cmdText, null); }
            catch { throw; }
        }
        /// <summary>
        /// Takes the same steps and gives the same result as ExecuteNonQuery for a connection,
        /// including closing conn afterwards.
        /// </summary>
        public static int ExecuteCommand(IDbConnection conn, CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbCommand command = conn.CreateCommand();

                PrepareCommand(command, conn, null, cmdType, cmdText, cmdParameters);
                int retval = command.ExecuteNonQuery();
                command.Parameters.Clear();
                return retval;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
            finally
            {
                // Closes conn on success and on failure.
                conn.Close();
            }
        }
        /// <summary>
        /// Forwards with a null parameter array.
        /// </summary>
        public static int ExecuteCommand(IDbTransaction trans, CommandType cmdType, String cmdText)
        {
            try { return ExecuteCommand(trans, cmdType, cmdText, null); }
            catch { throw; }
        }
        /// <summary>
        /// Same as the transaction form of ExecuteNonQuery: runs inside trans and returns the
        /// affected-row count without closing the connection.
        /// </summary>
        public static int ExecuteCommand(IDbTransaction trans, CommandType cmdType, String cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbConnection conn = trans.Connection;
                IDbCommand command = conn.CreateCommand();

                PrepareCommand(command, conn, trans, cmdType, cmdText, cmdParameters);
                int retval = command.ExecuteNonQuery();
                command.Parameters.Clear();
                return retval;
            }
            catch (SqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11836), e); }
            catch (OracleException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11864), e); }
            catch (SQLiteException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11898), e); }
            catch (Npgsql.NpgsqlException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11932), e); }
            catch (OleDbException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11966), e); }
            catch (OdbcException e) { throw new QEException(StringResourceLookup.StringResources.J7MQOY2VHm(11998), e); }
            catch { throw; }
        }
        /// <summary>
        /// Every executing method goes through here. Connection is set before Transaction, so the
        /// command already points at the connection the transaction belongs to.
        /// </summary>
        private static void PrepareCommand(IDbCommand command, IDbConnection conn, IDbTransaction trans, CommandType cmdType, String cmdText, IDataParameter[] cmdParameters)
        {
            // Opens only when the state is not Open, so a connection the caller opened, or one
            // held by a transaction, is reused. For the connection forms, the matching Close sits
            // in each caller's finally block.
            if (conn.State != ConnectionState.Open) conn.Open();
            command.Connection = conn;

            command.CommandType = cmdType;

            command.CommandText = cmdText;
            // With a null trans, the command's Transaction property stays unset.
            if (trans != null) command.Transaction = trans;

            // A null array from a forwarding overload skips the loop; an empty array adds nothing
            // either.
            if (cmdParameters != null)
            {
                for (int i = 0; i < cmdParameters.Length; i++)
                {
                    // Each element must implement IDbDataParameter, or the cast throws
                    // InvalidCastException and the callers rethrow it unchanged. Parameters are
                    // added in array order. Order matters for OLE DB and ODBC, whose "?"
                    // placeholders bind by position.
                    IDbDataParameter parameter = (IDbDataParameter)(cmdParameters[i]);
                    command.Parameters.Add(parameter);
                }
            }
        }
    }
}
