/*
 * Runs SQL through the IDbConnection, IDbCommand and IDbTransaction interfaces, so one set of
 * static helpers serves SqlClient, OracleClient, OleDb and Odbc connections. Most operations come
 * in a connection form and a transaction form, and thin overloads forward to a core method,
 * passing null for the table name or the parameter array. A core method gets a command from the
 * connection and hands it to PrepareCommand, which opens the connection and attaches text, type,
 * transaction and parameters. It then runs the command and clears the command's parameter list.
 * Provider exceptions are rethrown as QEException with a resource message; connection forms close
 * the connection in a finally block, and transaction forms leave it open.
 */
namespace DataAccess
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Data.Odbc;
    using System.Data.OracleClient;
    using System.Data.SqlClient;

    /// <summary>
    /// Has only static members. The private constructor below stops instances from being created,
    /// and sealed stops the class from being derived from.
    /// </summary>
    internal sealed class DbHelper
    {
        private DbHelper()
        {
        }

        /// <summary>
        /// Creates a parameter of the connection's provider type with no size and no value. Passing
        /// 0 and null makes BuildConnectionParameter skip both assignments, which suits an Output
        /// or ReturnValue parameter that the caller reads back after execution.
        /// </summary>
        public static IDataParameter CreateParameter2(IDbConnection connection, string parameterName, DbType dbType, ParameterDirection direction)
        {
            // The bare catch rethrows and keeps the original stack trace. Exceptions from
            // BuildConnectionParameter therefore reach the caller as they are, already wrapped in
            // QEException if a provider raised them.
            try
            {
                return DbHelper.BuildConnectionParameter(connection, parameterName, dbType, 0, direction, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Goes through BuildConnectionParameterBoxed, which casts its object arguments back and
        /// calls BuildConnectionParameter. For example, size 50 with DbType.String and Input gives
        /// a parameter with Size 50 and Value left unassigned.
        /// </summary>
        public static IDataParameter CreateSizedParameter(IDbConnection connection, string parameterName, DbType dbType, int size, ParameterDirection direction)
        {
            try
            {
                return (IDataParameter)DbHelper.BuildConnectionParameterBoxed(connection, parameterName, dbType, size, direction, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Size 0 leaves the parameter's Size untouched, so only name, type, direction and value
        /// are set here.
        /// </summary>
        public static IDataParameter CreateValuedParameter(IDbConnection connection, string parameterName, DbType dbType, ParameterDirection direction, object value)
        {
            try
            {
                return DbHelper.BuildConnectionParameter(connection, parameterName, dbType, 0, direction, value);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Shared builder for the connection-based parameter factories. The parameter's concrete
        /// type comes from the connection's provider, so it can be added to commands of that
        /// provider.
        /// </summary>
        public static IDataParameter BuildConnectionParameter(System.Data.IDbConnection connection, string parameterName, System.Data.DbType dbType, int size, System.Data.ParameterDirection direction, object value)
        {
            try
            {
                // A command is created only to call its CreateParameter, which returns the
                // provider's own parameter class, such as a SqlParameter from a SqlConnection. The
                // command itself is not kept or executed.
                IDbDataParameter idbDataParameter = ((IDbCommand)DbHelper.CreateCommandFromConnection(connection)).CreateParameter();
                idbDataParameter.ParameterName = parameterName;
                idbDataParameter.DbType = dbType;
                // Zero means the size was not given, so a size of 0 can't be requested through
                // this method. Any nonzero value goes straight to the provider's Size setter.
                if (size != 0)
                {
                    idbDataParameter.Size = size;
                }
                idbDataParameter.Direction = direction;
                // Null skips the assignment, so the parameter keeps its provider default.
                // DBNull.Value is not null and is assigned, which is how a caller sends a database
                // null.
                if (value != null)
                {
                    idbDataParameter.Value = value;
                }
                return idbDataParameter;
            }
            catch (SqlException innerException)
            {
                // GetErrorMessage only forwards to StringResources.Resources.tiDHbGOnjg. Calls
                // through either route therefore give the same text for the same index.
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13082), innerException4);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// In the transaction forms, transaction.Connection supplies the provider. SqlClient
        /// reports a null Connection once the transaction is committed or rolled back, so the
        /// transaction must still be live.
        /// </summary>
        public static IDataParameter CreateTransactionParameter(IDbTransaction transaction, string parameterName, DbType dbType, ParameterDirection direction)
        {
            try
            {
                return (IDataParameter)DbHelper.BuildTransactionParameterBoxed(transaction, parameterName, dbType, 0, direction, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same as CreateTransactionParameter, but also sets an explicit nonzero size.
        /// </summary>
        public static IDataParameter CreateTransactionSizedParameter(IDbTransaction transaction, string parameterName, DbType dbType, int size, ParameterDirection direction)
        {
            try
            {
                return DbHelper.BuildTransactionParameter(transaction, parameterName, dbType, size, direction, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sets a value but leaves the size at the provider default.
        /// </summary>
        public static IDataParameter CreateTransactionValuedParameter(IDbTransaction transaction, string parameterName, DbType dbType, ParameterDirection direction, object value)
        {
            try
            {
                return DbHelper.BuildTransactionParameter(transaction, parameterName, dbType, 0, direction, value);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same steps as BuildConnectionParameter. The only difference is that the
        /// command comes from the transaction's connection. The parameter is tied to the provider,
        /// not to the transaction.
        /// </summary>
        public static IDataParameter BuildTransactionParameter(System.Data.IDbTransaction transaction, string parameterName, System.Data.DbType dbType, int size, System.Data.ParameterDirection direction, object value)
        {
            try
            {
                // If the transaction has no connection, CreateCommand is called on null. The
                // resulting NullReferenceException is not a provider exception and reaches the
                // caller unwrapped.
                IDbDataParameter idbDataParameter = ((IDbConnection)DbHelper.GetTransactionConnection(transaction)).CreateCommand().CreateParameter();
                idbDataParameter.ParameterName = parameterName;
                idbDataParameter.DbType = dbType;
                if (size != 0)
                {
                    idbDataParameter.Size = size;
                }
                idbDataParameter.Direction = direction;
                if (value != null)
                {
                    idbDataParameter.Value = value;
                }
                return idbDataParameter;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13082), innerException4);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Passes an explicit null as the params array. PrepareCommand then sees null rather than
        /// an empty array and returns before its parameter loop.
        /// </summary>
        public static int ExecuteNonQuery2(IDbConnection connection, System.Data.CommandType commandType, string commandText)
        {
            try
            {
                return DbHelper.ExecuteNonQueryWithParams(connection, commandType, commandText, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs a statement on the caller's connection, opening it if needed, and returns
        /// ExecuteNonQuery's count. For UPDATE, INSERT and DELETE that count is the number of rows
        /// affected.
        /// </summary>
        public static int ExecuteNonQueryWithParams(IDbConnection connection, System.Data.CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbCommand idbCommand = connection.CreateCommand();
                // Goes through the object-typed wrapper, which casts each argument back and calls
                // PrepareCommand. A null params array casts to a null IDataParameter[] without
                // error.
                DbHelper.ApplyCommandSettingsBoxed(idbCommand, connection, null, commandType, commandText, cmdParameters);
                int result = DbHelper.ExecuteNonQueryCommand(idbCommand);
                // Clearing detaches the caller's parameter objects from this command so they can
                // be added to another command. SqlClient, for one, refuses a parameter that still
                // belongs to another collection. Output values stay readable on those objects.
                DbHelper.ClearParameters(idbCommand.Parameters);
                return result;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13082), innerException4);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes the connection whether or not it was open on entry, so a caller that
                // opened it beforehand finds it closed afterwards. The close also runs when
                // execution throws.
                DbHelper.CloseConnection(connection);
            }
        }

        /// <summary>
        /// Transaction form of ExecuteNonQuery2. The null params array likewise skips the parameter
        /// loop.
        /// </summary>
        public static int ExecuteNonQueryInTransaction(IDbTransaction transaction, System.Data.CommandType commandType, string commandText)
        {
            try
            {
                return DbHelper.ExecuteNonQueryInTransactionWithParams(transaction, commandType, commandText, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the statement inside the transaction on the transaction's own connection. It never
        /// closes that connection, so commit or rollback, and closing, stay with the caller.
        /// </summary>
        public static int ExecuteNonQueryInTransactionWithParams(IDbTransaction transaction, System.Data.CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbConnection idbConnection = (IDbConnection)DbHelper.GetTransactionConnection(transaction);
                // The command is held as object because of the boxed helpers, and is cast back to
                // IDbCommand where its Parameters are needed.
                object obj = DbHelper.CreateCommandFromConnection(idbConnection);
                DbHelper.ApplyCommandSettingsBoxed(obj, idbConnection, transaction, commandType, commandText, cmdParameters);
                int result = DbHelper.ExecuteNonQueryCommand(obj);
                ((IDbCommand)obj).Parameters.Clear();
                return result;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13082), innerException4);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Forwards with a null parameter array. The reader returned keeps the connection it uses
        /// open until the reader is closed.
        /// </summary>
        public static IDataReader ExecuteReader(IDbConnection connection, System.Data.CommandType commandType, string commandText)
        {
            try
            {
                return DbHelper.ExecuteReaderWithParams(connection, commandType, commandText, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The command runs on the connection returned by TypeCaster.CF0Rnkux7, which keeps the
        /// caller's connection string as it was given (read back from an opened connection it has
        /// lost its password). The finally block below checks the state of the caller's
        /// connection, not the one the command used.
        /// </summary>
        public static IDataReader ExecuteReaderWithParams(System.Data.IDbConnection connection, System.Data.CommandType commandType, string commandText, params System.Data.IDataParameter[] cmdParameters)
        {
            try
            {
                System.Data.IDbConnection idbConnection = TypeCaster.CF0Rnkux7<System.Data.IDbConnection>(connection);
                System.Data.IDbCommand idbCommand = idbConnection.CreateCommand();
                System.Data.IDataReader result;
                // The inner try closes the connection the command used when preparing or executing
                // fails, since no reader exists yet to close it. The exception then reaches the
                // outer catches to be wrapped.
                try
                {
                    DbHelper.ApplyCommandSettingsBoxed(idbCommand, idbConnection, null, commandType, commandText, cmdParameters);
                    // Closing the returned reader also closes idbConnection.
                    result = idbCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                }
                catch
                {
                    DbHelper.CloseConnection(idbConnection);
                    throw;
                }
                // Clears the parameter list right after ExecuteReader returns. The caller keeps
                // its own parameter objects, which can be reused once detached.
                DbHelper.ClearParameters(DbHelper.GetCommandParameters(idbCommand));
                return result;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13082), innerException4);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes the caller's connection in every state except Closed, both after success
                // and after a failure.
                if (!connection.State.Equals(System.Data.ConnectionState.Closed))
                {
                    DbHelper.CloseConnection(connection);
                }
            }
        }

        /// <summary>
        /// Transaction form of ExecuteReader, with a null parameter array.
        /// </summary>
        public static IDataReader ExecuteReaderInTransaction(IDbTransaction transaction, System.Data.CommandType commandType, string commandText)
        {
            try
            {
                return DbHelper.ExecuteReaderInTransactionWithParams(transaction, commandType, commandText, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The command runs on the transaction's connection and is enlisted in the transaction.
        /// Nothing here closes that connection; it belongs to the transaction.
        /// </summary>
        public static IDataReader ExecuteReaderInTransactionWithParams(System.Data.IDbTransaction transaction, System.Data.CommandType commandType, string commandText, params System.Data.IDataParameter[] cmdParameters)
        {
            try
            {
                System.Data.IDbConnection connection = transaction.Connection;
                System.Data.IDbCommand idbCommand = connection.CreateCommand();
                DbHelper.PrepareCommand(idbCommand, connection, transaction, commandType, commandText, cmdParameters);
                // The reader is opened without CommandBehavior.CloseConnection, so closing it
                // leaves the transaction's connection open. With SqlClient without multiple active
                // result sets, the reader must be closed before another command runs on that
                // connection.
                System.Data.IDataReader result = idbCommand.ExecuteReader();
                idbCommand.Parameters.Clear();
                return result;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13082), innerException4);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Forwards with a null parameter array to ExecuteScalarWithParams.
        /// </summary>
        public static object ExecuteScalar2(System.Data.IDbConnection connection, System.Data.CommandType commandType, string commandText)
        {
            try
            {
                return DbHelper.ExecuteScalarWithParams(connection, commandType, commandText, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the first column of the first row: null when the result has no rows, and
        /// DBNull.Value when that cell holds a database null. The connection is opened if needed
        /// and closed afterwards.
        /// </summary>
        public static object ExecuteScalarWithParams(System.Data.IDbConnection connection, System.Data.CommandType commandType, string commandText, params System.Data.IDataParameter[] cmdParameters)
        {
            try
            {
                object obj = DbHelper.CreateCommandFromConnection(connection);
                DbHelper.PrepareCommand((System.Data.IDbCommand)obj, connection, null, commandType, commandText, cmdParameters);
                // The command is typed as object here, so execution goes through
                // ExecuteScalarCommand, which casts it back.
                object result = DbHelper.ExecuteScalarCommand(obj);
                ((IDbCommand)obj).Parameters.Clear();
                return result;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13082), innerException4);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Calls Close directly instead of CloseConnection; the effect is the same. It runs
                // on success and on every exception path.
                connection.Close();
            }
        }

        /// <summary>
        /// Transaction form of ExecuteScalar2, with a null parameter array.
        /// </summary>
        public static object ExecuteScalarInTransaction(System.Data.IDbTransaction transaction, System.Data.CommandType commandType, string commandText)
        {
            try
            {
                return DbHelper.ExecuteScalarInTransactionWithParams(transaction, commandType, commandText, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same result rules as ExecuteScalarWithParams. The command is bound to the transaction
        /// and the connection is left open.
        /// </summary>
        public static object ExecuteScalarInTransactionWithParams(System.Data.IDbTransaction transaction, System.Data.CommandType commandType, string commandText, params System.Data.IDataParameter[] cmdParameters)
        {
            try
            {
                System.Data.IDbConnection idbConnection = (IDbConnection)DbHelper.GetTransactionConnection(transaction);
                object obj = DbHelper.CreateCommandFromConnection(idbConnection);
                DbHelper.ApplyCommandSettingsBoxed(obj, idbConnection, transaction, commandType, commandText, cmdParameters);
                object result = ((IDbCommand)obj).ExecuteScalar();
                ((IDbCommand)obj).Parameters.Clear();
                return result;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13082), innerException4);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the DataSet with no table name and no parameters, so results go into the adapter's
        /// default table names.
        /// </summary>
        public static void FillDataSet(IDbConnection connection, System.Data.CommandType commandType, string commandText, DataSet dataSet)
        {
            try
            {
                DbHelper.FillDataSetCore(connection, commandType, commandText, dataSet, null, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// A named target table, but no parameters.
        /// </summary>
        public static void FillDataSetWithTable(IDbConnection connection, System.Data.CommandType commandType, string commandText, DataSet dataSet, string tableName)
        {
            try
            {
                DbHelper.FillDataSetCore(connection, commandType, commandText, dataSet, tableName, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Parameters, but no table name.
        /// </summary>
        public static void FillDataSetWithParams(IDbConnection connection, System.Data.CommandType commandType, string commandText, DataSet dataSet, params IDataParameter[] cmdParameters)
        {
            try
            {
                DbHelper.FillDataSetCore(connection, commandType, commandText, dataSet, null, cmdParameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Shared fill routine for the connection forms. It prepares the command, picks a data
        /// adapter by provider, fills the caller's DataSet, then clears parameters and closes the
        /// connection.
        /// </summary>
        public static void FillDataSetCore(System.Data.IDbConnection connection, System.Data.CommandType commandType, string commandText, System.Data.DataSet dataSet, string tableName, params System.Data.IDataParameter[] cmdParameters)
        {
            try
            {
                System.Data.IDbCommand idbCommand = connection.CreateCommand();
                DbHelper.PrepareCommand(idbCommand, connection, null, commandType, commandText, cmdParameters);
                // Selects the provider by comparing the connection's runtime type name with four
                // resource strings, in ordinal, case-sensitive form. The first match wraps the
                // prepared command in that provider's adapter. If no string matches, nothing is
                // filled, and the method still clears parameters, closes the connection and
                // returns normally.
                if (DbHelper.StringEquals(connection.GetType().ToString(), StringResources.Resources.tiDHbGOnjg(13112)))
                {
                    SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(idbCommand as SqlCommand);
                    // With a null table name, the fill uses DataAdapter.Fill(DataSet), which names
                    // the first result table "Table". With a name, results are mapped into that
                    // table, and it is created if the DataSet lacks it.
                    if (tableName == null)
                    {
                        DbHelper.FillAdapter(sqlDataAdapter, dataSet);
                    }
                    else
                    {
                        ((DbDataAdapter)sqlDataAdapter).Fill(dataSet, tableName);
                    }
                }
                else if (connection.GetType().ToString().Equals(StringResources.Resources.tiDHbGOnjg(13186)))
                {
                    // Same null-or-named choice as the first branch, with an adapter built around
                    // the command cast to OleDbCommand.
                    OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(idbCommand as OleDbCommand);
                    if (tableName == null)
                    {
                        DbHelper.FillAdapter(oleDbDataAdapter, dataSet);
                    }
                    else
                    {
                        ((DbDataAdapter)oleDbDataAdapter).Fill(dataSet, tableName);
                    }
                }
                else if (connection.GetType().ToString().Equals((string)DbHelper.GetErrorMessage(13256)))
                {
                    // The Oracle adapter is filled by direct calls instead of the FillAdapter
                    // helpers; the resulting rows are the same.
                    OracleDataAdapter oracleDataAdapter = new OracleDataAdapter(idbCommand as OracleCommand);
                    if (tableName == null)
                    {
                        oracleDataAdapter.Fill(dataSet);
                    }
                    else
                    {
                        oracleDataAdapter.Fill(dataSet, tableName);
                    }
                }
                else if (connection.GetType().ToString().Equals((string)DbHelper.GetErrorMessage(13342)))
                {
                    // Odbc branch: the helper is used only for the named-table overload.
                    OdbcDataAdapter odbcDataAdapter = new OdbcDataAdapter(idbCommand as OdbcCommand);
                    if (tableName == null)
                    {
                        odbcDataAdapter.Fill(dataSet);
                    }
                    else
                    {
                        DbHelper.FillAdapterWithTable(odbcDataAdapter, dataSet, tableName);
                    }
                }
                ((IList)DbHelper.GetCommandParameters(idbCommand)).Clear();
                return;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13082), innerException4);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes the connection after filling or after any exception, even if it was open
                // before the call.
                connection.Close();
            }
        }

        /// <summary>
        /// Transaction form of FillDataSet, with no table name and no parameters.
        /// </summary>
        public static void FillDataSetInTransaction(IDbTransaction transaction, System.Data.CommandType commandType, string commandText, DataSet dataSet)
        {
            try
            {
                DbHelper.FillDataSetInTransactionCore(transaction, commandType, commandText, dataSet, null, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Transaction form with a named target table.
        /// </summary>
        public static void FillDataSetInTransactionWithTable(IDbTransaction transaction, System.Data.CommandType commandType, string commandText, DataSet dataSet, string tableName)
        {
            try
            {
                DbHelper.FillDataSetInTransactionCore(transaction, commandType, commandText, dataSet, tableName, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Transaction form with parameters and the default table name.
        /// </summary>
        public static void FillDataSetInTransactionWithParams(IDbTransaction transaction, System.Data.CommandType commandType, string commandText, DataSet dataSet, params IDataParameter[] cmdParameters)
        {
            try
            {
                DbHelper.FillDataSetInTransactionCore(transaction, commandType, commandText, dataSet, null, cmdParameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Does the same as FillDataSetCore, except that the command is bound to the transaction
        /// and the connection is never closed here. A connection type matching none of the four
        /// strings again fills nothing and does not throw.
        /// </summary>
        public static void FillDataSetInTransactionCore(IDbTransaction transaction, System.Data.CommandType commandType, string commandText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
        {
            try
            {
                System.Data.IDbConnection idbConnection = (IDbConnection)DbHelper.GetTransactionConnection(transaction);
                object obj = DbHelper.CreateCommandFromConnection(idbConnection);
                DbHelper.PrepareCommand((IDbCommand)obj, idbConnection, transaction, commandType, commandText, cmdParameters);
                // The type name comes from the transaction's connection, so the adapter always
                // belongs to the provider that owns the transaction.
                if (idbConnection.GetType().ToString().Equals((string)DbHelper.GetErrorMessage(13112)))
                {
                    SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(obj as SqlCommand);
                    if (tableName == null)
                    {
                        ((DbDataAdapter)sqlDataAdapter).Fill(dataSet);
                    }
                    else
                    {
                        ((DbDataAdapter)sqlDataAdapter).Fill(dataSet, tableName);
                    }
                }
                else if (idbConnection.GetType().ToString().Equals(StringResources.Resources.tiDHbGOnjg(13186)))
                {
                    OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(obj as OleDbCommand);
                    if (tableName == null)
                    {
                        ((DbDataAdapter)oleDbDataAdapter).Fill(dataSet);
                    }
                    else
                    {
                        // OleDb named-table fill goes through FillAdapterWithTable, which casts to
                        // DbDataAdapter to reach Fill(DataSet, string).
                        DbHelper.FillAdapterWithTable(oleDbDataAdapter, dataSet, tableName);
                    }
                }
                else if (idbConnection.GetType().ToString().Equals(StringResources.Resources.tiDHbGOnjg(13256)))
                {
                    OracleDataAdapter oracleDataAdapter = new OracleDataAdapter(obj as OracleCommand);
                    if (tableName == null)
                    {
                        ((DbDataAdapter)oracleDataAdapter).Fill(dataSet);
                    }
                    else
                    {
                        ((DbDataAdapter)oracleDataAdapter).Fill(dataSet, tableName);
                    }
                }
                else if (DbHelper.StringEquals(idbConnection.GetType().ToString(), StringResources.Resources.tiDHbGOnjg(13342)))
                {
                    OdbcDataAdapter odbcDataAdapter = new OdbcDataAdapter(obj as OdbcCommand);
                    if (tableName == null)
                    {
                        // The Odbc branch uses the helpers for both overloads; the other branches
                        // call Fill directly.
                        DbHelper.FillAdapter(odbcDataAdapter, dataSet);
                    }
                    else
                    {
                        DbHelper.FillAdapterWithTable(odbcDataAdapter, dataSet, tableName);
                    }
                }
                ((IDbCommand)obj).Parameters.Clear();
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13082), innerException4);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Forwards with a null parameter array. T must be a class with a public parameterless
        /// constructor.
        /// </summary>
        public static IEnumerable<T> QueryList<T>(IDbConnection connection, System.Data.CommandType commandType, string commandText) where T : class, new()
        {
            try
            {
                return DbHelper.QueryListWithParams<T>(connection, commandType, commandText, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs a query into a fresh DataSet and turns the first result table into a sequence of T.
        /// The connection is always closed at the end.
        /// </summary>
        public static IEnumerable<T> QueryListWithParams<T>(IDbConnection connection, System.Data.CommandType commandType, string commandText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            try
            {
                IDbCommand idbCommand = connection.CreateCommand();
                DbHelper.PrepareCommand(idbCommand, connection, null, commandType, commandText, cmdParameters);
                // A new DataSet per call, so no rows from earlier calls are mixed in.
                DataSet dataSet = new DataSet();
                if (connection.GetType().ToString().Equals(StringResources.Resources.tiDHbGOnjg(13112)))
                {
                    ((DbDataAdapter)new SqlDataAdapter(idbCommand as SqlCommand)).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(StringResources.Resources.tiDHbGOnjg(13186)))
                {
                    ((DbDataAdapter)new OleDbDataAdapter(idbCommand as OleDbCommand)).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(StringResources.Resources.tiDHbGOnjg(13256)))
                {
                    ((DbDataAdapter)new OracleDataAdapter(idbCommand as OracleCommand)).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(StringResources.Resources.tiDHbGOnjg(13342)))
                {
                    ((DbDataAdapter)new OdbcDataAdapter(idbCommand as OdbcCommand)).Fill(dataSet);
                }
                IEnumerable<T> result = null;
                // Returns null, not an empty sequence, when no adapter matched (zero tables) or
                // the first table has no rows, so callers must check for null. Only the first
                // table is converted. For example, a query yielding 3 rows gives a 3-item result,
                // and 0 rows gives null.
                if (dataSet.Tables.Count != 0 && dataSet.Tables[0].Rows.Count != 0)
                {
                    result = DorleRen.Extension.DataTableExtension.ToList<T>(dataSet.Tables[0]);
                }
                // The parameter list is cleared only on success. On failure the exception leaves
                // with the parameters still attached.
                idbCommand.Parameters.Clear();
                return result;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13082), innerException4);
            }
            catch
            {
                throw;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Transaction form of QueryList, with a null parameter array.
        /// </summary>
        public static IEnumerable<T> QueryListInTransaction<T>(IDbTransaction transaction, System.Data.CommandType commandType, string commandText) where T : class, new()
        {
            try
            {
                return DbHelper.QueryListInTransactionWithParams<T>(transaction, commandType, commandText, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same null-on-empty and first-table-only rules as QueryListWithParams, but bound to the
        /// transaction, and the connection is left open.
        /// </summary>
        public static IEnumerable<T> QueryListInTransactionWithParams<T>(IDbTransaction transaction, System.Data.CommandType commandType, string commandText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            try
            {
                IDbConnection connection = transaction.Connection;
                IDbCommand idbCommand = connection.CreateCommand();
                DbHelper.PrepareCommand(idbCommand, connection, transaction, commandType, commandText, cmdParameters);
                DataSet dataSet = new DataSet();
                if (connection.GetType().ToString().Equals(StringResources.Resources.tiDHbGOnjg(13112)))
                {
                    ((DbDataAdapter)new SqlDataAdapter(idbCommand as SqlCommand)).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(StringResources.Resources.tiDHbGOnjg(13186)))
                {
                    ((DbDataAdapter)new OleDbDataAdapter(idbCommand as OleDbCommand)).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(StringResources.Resources.tiDHbGOnjg(13256)))
                {
                    ((DbDataAdapter)new OracleDataAdapter(idbCommand as OracleCommand)).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(StringResources.Resources.tiDHbGOnjg(13342)))
                {
                    ((DbDataAdapter)new OdbcDataAdapter(idbCommand as OdbcCommand)).Fill(dataSet);
                }
                IEnumerable<T> result = null;
                if (dataSet.Tables.Count != 0 && dataSet.Tables[0].Rows.Count != 0)
                {
                    result = DorleRen.Extension.DataTableExtension.ToList<T>(dataSet.Tables[0]);
                }
                idbCommand.Parameters.Clear();
                return result;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13082), innerException4);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Forwards with a null parameter array.
        /// </summary>
        public static int ExecuteNonQueryAndClose(IDbConnection connection, System.Data.CommandType commandType, string commandText)
        {
            try
            {
                return DbHelper.ExecuteNonQueryAndCloseWithParams(connection, commandType, commandText, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gives the same result and closing as ExecuteNonQueryWithParams, but calls
        /// ExecuteNonQuery on the command directly.
        /// </summary>
        public static int ExecuteNonQueryAndCloseWithParams(IDbConnection connection, System.Data.CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbCommand idbCommand = connection.CreateCommand();
                DbHelper.ApplyCommandSettingsBoxed(idbCommand, connection, null, commandType, commandText, cmdParameters);
                int result = idbCommand.ExecuteNonQuery();
                idbCommand.Parameters.Clear();
                return result;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13082), innerException4);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes the connection even if the caller opened it, on both success and failure.
                connection.Close();
            }
        }

        /// <summary>
        /// Transaction form, with a null parameter array.
        /// </summary>
        public static int ExecuteNonQueryTransactional(IDbTransaction transaction, System.Data.CommandType commandType, string commandText)
        {
            try
            {
                return DbHelper.ExecuteNonQueryTransactionalWithParams(transaction, commandType, commandText, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gives the same result as ExecuteNonQueryInTransactionWithParams. It reads
        /// transaction.Connection and calls PrepareCommand directly, and leaves the connection
        /// open.
        /// </summary>
        public static int ExecuteNonQueryTransactionalWithParams(IDbTransaction transaction, System.Data.CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbConnection connection = transaction.Connection;
                IDbCommand idbCommand = connection.CreateCommand();
                DbHelper.PrepareCommand(idbCommand, connection, transaction, commandType, commandText, cmdParameters);
                int result = DbHelper.ExecuteNonQueryCommand(idbCommand);
                DbHelper.ClearParameters(DbHelper.GetCommandParameters(idbCommand));
                return result;
            }
            catch (SqlException innerException)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(12988), innerException);
            }
            catch (OracleException innerException2)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13016), innerException2);
            }
            catch (OleDbException innerException3)
            {
                throw new DorleRen.Framework.QueryEngine.QEException(StringResources.Resources.tiDHbGOnjg(13050), innerException3);
            }
            catch (OdbcException innerException4)
            {
                throw new DorleRen.Framework.QueryEngine.QEException((string)DbHelper.GetErrorMessage(13082), innerException4);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Central setup used by every execution path. It opens the connection if needed, then sets
        /// the command's connection, type and text, an optional transaction, and the parameters.
        /// </summary>
        private static void PrepareCommand(IDbCommand command, IDbConnection connection, IDbTransaction transaction, System.Data.CommandType commandType, string commandText, IDataParameter[] cmdParameters)
        {
            ConnectionState connectionState = DbHelper.GetConnectionState(connection);
            // Any state other than Open, including Closed, leads to Open. This is why
            // connection-form callers may pass a closed connection.
            if (!connectionState.Equals(System.Data.ConnectionState.Open))
            {
                connection.Open();
            }
            // The connection is assigned before the transaction. SqlClient rejects a command whose
            // Transaction belongs to a different connection than Connection.
            DbHelper.SetCommandConnection(command, connection);
            DbHelper.SetCommandType(command, commandType);
            DbHelper.SetCommandText(command, commandText);
            // The transaction is assigned only when one is given, so commands from the connection
            // forms keep the default of no transaction.
            if (transaction != null)
            {
                command.Transaction = transaction;
            }
            // A null array returns here; an empty array runs the loop zero times, with the same
            // result.
            if (cmdParameters == null)
            {
                return;
            }
            for (int index = 0; index < cmdParameters.Length; index++)
            {
                // Each element is cast to IDbDataParameter. An element that implements only
                // IDataParameter throws InvalidCastException, which reaches callers unwrapped.
                // Adding a parameter that still belongs to another command's collection fails in
                // SqlClient.
                IDbDataParameter idbDataParameter = (IDbDataParameter)cmdParameters[index];
                command.Parameters.Add(idbDataParameter);
            }
        }

        /// <summary>
        /// Object-typed wrapper: casts back and calls BuildConnectionParameter. A wrong argument
        /// type throws InvalidCastException.
        /// </summary>
        internal static object BuildConnectionParameterBoxed(object connection, object parameterName, System.Data.DbType dbType, int size, System.Data.ParameterDirection direction, object value)
        {
            return DbHelper.BuildConnectionParameter((IDbConnection)connection, (string)parameterName, dbType, size, direction, value);
        }

        /// <summary>
        /// Returns the provider's command as object; callers cast it back to IDbCommand.
        /// </summary>
        internal static object CreateCommandFromConnection(object connection)
        {
            return ((IDbConnection)connection).CreateCommand();
        }

        /// <summary>
        /// Same lookup as StringResources.Resources.tiDHbGOnjg, returned as object so that callers
        /// cast the result to string.
        /// </summary>
        internal static object GetErrorMessage(int index)
        {
            return StringResources.Resources.tiDHbGOnjg(index);
        }

        /// <summary>
        /// Object-typed wrapper for BuildTransactionParameter.
        /// </summary>
        internal static object BuildTransactionParameterBoxed(object transaction, object parameterName, System.Data.DbType dbType, int size, System.Data.ParameterDirection direction, object value)
        {
            return DbHelper.BuildTransactionParameter((IDbTransaction)transaction, (string)parameterName, dbType, size, direction, value);
        }

        /// <summary>
        /// Returns null if the transaction reports no connection.
        /// </summary>
        internal static object GetTransactionConnection(object transaction)
        {
            return ((IDbTransaction)transaction).Connection;
        }

        /// <summary>
        /// Casts every argument back and calls PrepareCommand. A null command text or parameter
        /// array casts to null without error.
        /// </summary>
        internal static void ApplyCommandSettingsBoxed(object command, object connection, object transaction, System.Data.CommandType commandType, object commandText, object cmdParameters)
        {
            DbHelper.PrepareCommand((IDbCommand)command, (IDbConnection)connection, (IDbTransaction)transaction, commandType, (string)commandText, (IDataParameter[])cmdParameters);
        }

        /// <summary>
        /// Returns the provider's ExecuteNonQuery count unchanged.
        /// </summary>
        internal static int ExecuteNonQueryCommand(object command)
        {
            return ((IDbCommand)command).ExecuteNonQuery();
        }

        /// <summary>
        /// The cast succeeds on any IDataParameterCollection, because that interface extends IList.
        /// </summary>
        internal static void ClearParameters(object parameters)
        {
            ((IList)parameters).Clear();
        }

        /// <summary>
        /// Closing an already closed connection does not throw on the standard ADO.NET providers.
        /// </summary>
        internal static void CloseConnection(object connection)
        {
            ((IDbConnection)connection).Close();
        }

        /// <summary>
        /// Returns the connection's ConnectionString as object.
        /// </summary>
        internal static object GetConnectionString(object connection)
        {
            return ((IDbConnection)connection).ConnectionString;
        }

        /// <summary>
        /// Returns the command's live collection, not a copy, so clearing the result clears the
        /// command.
        /// </summary>
        internal static object GetCommandParameters(object command)
        {
            return ((IDbCommand)command).Parameters;
        }

        /// <summary>
        /// SqlClient accepts a new connection string only while the connection is closed.
        /// </summary>
        internal static void SetConnectionString(object connection, object connectionString)
        {
            ((IDbConnection)connection).ConnectionString = (string)connectionString;
        }

        /// <summary>
        /// Returns ExecuteScalar's result unchanged, including null or DBNull.Value.
        /// </summary>
        internal static object ExecuteScalarCommand(object command)
        {
            return ((IDbCommand)command).ExecuteScalar();
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison. A null left side throws NullReferenceException; a
        /// null right side gives false.
        /// </summary>
        internal static bool StringEquals(object left, object right)
        {
            return ((string)left).Equals((string)right);
        }

        /// <summary>
        /// DataAdapter.Fill returns the number of rows added or refreshed in the DataSet.
        /// </summary>
        internal static int FillAdapter(object adapter, object dataSet)
        {
            return ((DataAdapter)adapter).Fill((DataSet)dataSet);
        }

        /// <summary>
        /// Fill(DataSet, string) is defined on DbDataAdapter, not DataAdapter, hence the different
        /// cast from FillAdapter.
        /// </summary>
        internal static int FillAdapterWithTable(object adapter, object dataSet, object tableName)
        {
            return ((DbDataAdapter)adapter).Fill((DataSet)dataSet, (string)tableName);
        }

        /// <summary>
        /// Returns the connection's current ConnectionState.
        /// </summary>
        internal static ConnectionState GetConnectionState(object connection)
        {
            return ((IDbConnection)connection).State;
        }

        /// <summary>
        /// Points the command at the given connection.
        /// </summary>
        internal static void SetCommandConnection(object command, object connection)
        {
            ((IDbCommand)command).Connection = (IDbConnection)connection;
        }

        /// <summary>
        /// Sets the command type, which tells the provider how to read the command text.
        /// </summary>
        internal static void SetCommandType(object command, System.Data.CommandType commandType)
        {
            ((IDbCommand)command).CommandType = commandType;
        }

        /// <summary>
        /// The command text is cast to string; a non-string argument throws InvalidCastException.
        /// </summary>
        internal static void SetCommandText(object command, object commandText)
        {
            ((IDbCommand)command).CommandText = (string)commandText;
        }
    }
}
