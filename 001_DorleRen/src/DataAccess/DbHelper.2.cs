using System;
using System.Data;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Data.Odbc;

using System.Collections.Generic;

using Cloning;
using DorleRen.Extension;
using DorleRen.Framework.QueryEngine;

namespace DataAccess
{
    /// <summary>
    /// Holds only static members. The private constructor keeps the class from being instantiated.
    /// </summary>
    internal sealed class DbHelper
    {
        #region Constructors
        /// <summary>
        /// This constructor simply prevents the DbHelper class
        /// from being instantiated.
        /// </summary>
        private DbHelper() { }
        #endregion

        #region Methods
        #region CreateParameter
        /// <summary>
        /// Creates a database parameter that takes no value.
        /// </summary>
        public static IDataParameter CreateParameter2(IDbConnection dbConnection, string parameterName, DbType dbType, ParameterDirection direction)
        {
            #region Code
            try
            {
                // Size 0 and a null value mean the size and value are left at the provider
                // defaults.
                return BuildConnectionParameter(dbConnection, parameterName, dbType, 0, direction, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Creates a database parameter that takes no value.
        /// </summary>
        public static IDataParameter CreateParameterWithSize(IDbConnection dbConnection, string parameterName, DbType dbType, int size, ParameterDirection direction)
        {
            #region Code
            try
            {
                // The value is null, so it is left unset on the new parameter.
                return BuildConnectionParameter(dbConnection, parameterName, dbType, size, direction, null);
            }
            catch { throw; }
            #endregion
        }
        /// <summary>
        /// Creates a database parameter that takes the given value.
        /// </summary>
        public static IDataParameter CreateParameterWithValue(IDbConnection dbConnection, string parameterName, DbType dbType, ParameterDirection direction, object value)
        {
            #region Code
            try
            {
                // Size 0 leaves the size at the provider default.
                return BuildConnectionParameter(dbConnection, parameterName, dbType, 0, direction, value);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Creates a database parameter that takes the given value, if any.
        /// </summary>
        public static IDataParameter BuildConnectionParameter(IDbConnection dbConnection, string parameterName, DbType dbType, int size, ParameterDirection direction, object value)
        {
            #region Code
            try
            {
                // The parameter comes from a command that is never used, so it carries the
                // provider-specific type for this connection without being attached to any
                // command.
                IDbDataParameter dataParameter = dbConnection.CreateCommand().CreateParameter();

                dataParameter.ParameterName = parameterName;
                dataParameter.DbType = dbType;

                // A size of 0 means the provider's default size is kept. There is no other way to
                // ask for a size of 0.
                if (size != 0)
                {
                    dataParameter.Size = size;
                }

                dataParameter.Direction = direction;

                // A null value leaves Value unset. To send a database NULL, callers must pass
                // DBNull.Value.
                if (value != null)
                {
                    dataParameter.Value = value;
                }

                return dataParameter;
            }
            catch (SqlException sqlException)
            {
                // Provider errors are wrapped in QEException with a per-provider message, and the
                // original exception kept as the inner exception.
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Creates a database parameter that takes no value.
        /// </summary>
        public static IDataParameter CreateTransactionParameter(IDbTransaction dbConnection, string parameterName, DbType dbType, ParameterDirection direction)
        {
            #region Code
            try
            {
                // Size 0 and a null value keep the provider defaults.
                return BuildTransactionParameter(dbConnection, parameterName, dbType, 0, direction, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Creates a database parameter that takes no value.
        /// </summary>
        public static IDataParameter CreateTransactionParameterWithSize(IDbTransaction dbConnection, string parameterName, DbType dbType, int size, ParameterDirection direction)
        {
            #region Code
            try
            {
                return BuildTransactionParameter(dbConnection, parameterName, dbType, size, direction, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Creates a database parameter that takes the given value.
        /// </summary>
        public static IDataParameter CreateTransactionParameterWithValue(IDbTransaction dbConnection, string parameterName, DbType dbType, ParameterDirection direction, object value)
        {
            #region Code
            try
            {
                return BuildTransactionParameter(dbConnection, parameterName, dbType, 0, direction, value);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Creates a database parameter that takes the given value, if any.
        /// </summary>
        public static IDataParameter BuildTransactionParameter(IDbTransaction dbConnection, string parameterName, DbType dbType, int size, ParameterDirection direction, object value)
        {
            #region Code
            try
            {
                // The parameter is built from the transaction's connection, so the transaction
                // must still have a live connection. Its type matches the provider in use.
                IDbDataParameter dataParameter = dbConnection.Connection.CreateCommand().CreateParameter();

                dataParameter.ParameterName = parameterName;
                dataParameter.DbType = dbType;

                // A size of 0 keeps the provider default.
                if (size != 0)
                {
                    dataParameter.Size = size;
                }

                dataParameter.Direction = direction;

                // A null value stays unset, so pass DBNull.Value for a database NULL.
                if (value != null)
                {
                    dataParameter.Value = value;
                }

                return dataParameter;
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            #endregion
        }
        #endregion

        #region Execute (non-query)
        /// <summary>
        /// Execute a SQL query or stored procedure that does not return
        /// any data in the form of a database's record/record-set. The SQL
        /// query or stored procedure may take values (parameters) as input if
        /// needed. This method returns the number of rows affected by the operation.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        public static int ExecuteNonQuery2(IDbConnection connection, CommandType commandType, string commandText )
        {
            #region Code
            try
            {
                // Passing null gives PrepareCommand a null array, which it treats as no
                // parameters.
                return ExecuteNonQueryWithParams(connection, commandType, commandText, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Execute a SQL query or stored procedure that does not return
        /// any data in the form of a database's record/record-set. The SQL
        /// query or stored procedure may take values (parameters) as input if
        /// needed. This method returns the number of rows affected by the operation.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        public static int ExecuteNonQueryWithParams(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                IDbCommand dbCommand = connection.CreateCommand();

                PrepareCommand(dbCommand, connection, null, commandType, commandText, cmdParameters);

                // The count the provider reports depends on the command. For statements that
                // affect no rows it can be -1.
                int numberOfRowsAffected = dbCommand.ExecuteNonQuery();
                // Clearing detaches the parameters so the same objects can be added to another
                // command. This runs only when execution returns normally.
                dbCommand.Parameters.Clear();

                return numberOfRowsAffected;
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            finally
            {
                #region Cleanup
                // The caller's connection is always closed here, on success and on failure, even
                // when the caller opened it beforehand.
                connection.Close();
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Execute a SQL query or stored procedure that does not return
        /// any data in the form of a database's record/record-set. The SQL
        /// query or stored procedure may take values (parameters) as input if
        /// needed. This method returns the number of rows affected by the operation.
        /// </summary>
        /// <param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        public static int ExecuteTransactionNonQuery(IDbTransaction transaction, CommandType commandType, string commandText )
        {
            #region Code
            try
            {
                return ExecuteTransactionNonQueryWithParams(transaction, commandType, commandText, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Execute a SQL query or stored procedure that does not return
        /// any data in the form of a database's record/record-set. The SQL
        /// query or stored procedure may take values (parameters) as input if
        /// needed. This method returns the number of rows affected by the operation.
        /// </summary>
        /// <param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        public static int ExecuteTransactionNonQueryWithParams(IDbTransaction transaction, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                // The command uses the connection the transaction is bound to. The connection is
                // not closed here because the transaction still needs it.
                IDbConnection connection = transaction.Connection;
                IDbCommand dbCommand = connection.CreateCommand();

                // Passing the transaction binds the command to it. Most providers reject a command
                // on a connection with an open transaction unless the command is enlisted.
                PrepareCommand(dbCommand, connection, transaction, commandType, commandText, cmdParameters);

                int numberOfRowsAffected = dbCommand.ExecuteNonQuery();
                // Clearing detaches the parameters for reuse. Output parameter values stay
                // readable on the parameter objects afterwards.
                dbCommand.Parameters.Clear();

                return numberOfRowsAffected;
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            #endregion
        }
        #endregion

        #region ExecuteReader
        /// <summary>
        /// Executes the current query with an IDataReader object as result.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <returns>An IDataReader object containing the result of the executed task.</returns>
        public static IDataReader ExecuteReader2(IDbConnection connection, CommandType commandType, string commandText )
        {
            #region Code
            try
            {
                // Null parameters are treated as none. The returned reader keeps its own cloned
                // connection open.
                return ExecuteReaderWithParams(connection, commandType, commandText, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes the current query with an IDataReader object as result.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        /// <returns>An IDataReader object containing the result of the executed task.</returns>
        public static IDataReader ExecuteReaderWithParams(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                // The command runs on a clone of the caller's connection, not on the caller's
                // connection itself. The returned reader depends on that clone staying open, so
                // the caller owns the reader and must close it to release the clone.
                // The clone keeps the source's connection string as it was given: read back from an
                // opened connection it has lost its password.
                IDbConnection dbConnection = ConnectionCloner.Clone<IDbConnection>(connection);

                IDbCommand dbCommand = dbConnection.CreateCommand();

                IDataReader dataReader;
                try
                {
                    PrepareCommand(dbCommand, dbConnection, null, commandType, commandText, cmdParameters);

                    // Closing the returned reader also closes the cloned connection.
                    dataReader = dbCommand.ExecuteReader(CommandBehavior.CloseConnection);
                }
                catch
                {
                    dbConnection.Close();
                    throw;
                }
                // The parameters are detached right after ExecuteReader. Output parameters of a
                // reader may not be filled in until the reader is closed.
                dbCommand.Parameters.Clear();

                return dataReader;
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            finally
            {
                #region Cleanup
                // This closes only the caller's connection. The clone stays open under the
                // returned reader. The state check skips a redundant Close when the caller's
                // connection was never opened.
                if (!connection.State.Equals(ConnectionState.Closed))
                {
                    connection.Close();
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Executes the current query with an IDataReader object as result.
        /// </summary>
        /// <param name="transaction">The transaction whose connection is used in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <returns>An IDataReader object containing the result of the executed task.</returns>
        public static IDataReader ExecuteTransactionReader(IDbTransaction transaction, CommandType commandType, string commandText )
        {
            #region Code
            try
            {
                // The reader returned here runs on the transaction's connection within the transaction.
                return ExecuteTransactionReaderWithParams(transaction, commandType, commandText, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes the current query with an IDataReader object as result.
        /// </summary>
        /// <param name="transaction">The transaction whose connection is used in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        /// <returns>An IDataReader object containing the result of the executed task.</returns>
        public static IDataReader ExecuteTransactionReaderWithParams(IDbTransaction transaction, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                IDbConnection connection = transaction.Connection;
                // The reader runs on the transaction's connection and the command is enlisted in
                // the caller's transaction. The connection stays open after the reader is closed.
                IDbCommand dbCommand = connection.CreateCommand();

                PrepareCommand(dbCommand, connection, transaction, commandType, commandText, cmdParameters);

                IDataReader dataReader = dbCommand.ExecuteReader() as IDataReader;
                dbCommand.Parameters.Clear();

                return dataReader;
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            #endregion
        }
        #endregion

        #region ExecuteScalar
        /// <summary>
        /// Executes the current query and returns the first column of the first row.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <returns>An object containing the value in the first column of the first row from the recordset.</returns>
        public static object ExecuteScalar2(IDbConnection connection, CommandType commandType, string commandText )
        {
            #region Code
            try
            {
                return ExecuteScalarWithParams(connection, commandType, commandText, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes the current query and returns the first column of the first row.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        /// <returns>An object containing the value in the first column of the first row from the recordset.</returns>
        public static object ExecuteScalarWithParams(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                IDbCommand dbCommand = connection.CreateCommand();

                PrepareCommand(dbCommand, connection, null, commandType, commandText, cmdParameters);

                // The result is null when there are no rows and DBNull.Value when the first cell
                // is a database NULL.
                object scalar = dbCommand.ExecuteScalar();
                // Clearing lets the caller reuse these parameter objects on another command.
                dbCommand.Parameters.Clear();

                return scalar;
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            finally
            {
                #region Cleanup
                // The connection is closed on every path, even when the caller opened it before
                // calling.
                connection.Close();
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Executes the current query and returns the first column of the first row.
        /// </summary>
        /// <param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <returns>An object containing the value in the first column of the first row from the recordset.</returns>
        public static object ExecuteTransactionScalar(IDbTransaction transaction, CommandType commandType, string commandText )
        {
            #region Code
            try
            {
                return ExecuteTransactionScalarWithParams(transaction, commandType, commandText, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes the current query and returns the first column of the first row.
        /// </summary>
        /// <param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        /// <returns>An object containing the value in the first column of the first row from the recordset.</returns>
        public static object ExecuteTransactionScalarWithParams(IDbTransaction transaction, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                // The transaction's connection stays open after this call so the transaction can
                // go on.
                IDbConnection connection = transaction.Connection;
                IDbCommand dbCommand = connection.CreateCommand();                                

                PrepareCommand(dbCommand, connection, transaction, commandType, commandText, cmdParameters);

                // The result is null when the query returns no rows and DBNull.Value when the
                // first column holds a database NULL.
                object scalar = dbCommand.ExecuteScalar() as object;
                dbCommand.Parameters.Clear();

                return scalar;
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            #endregion
        }
        #endregion

        #region Fill(DataSet)
        /// <summary>
        /// Executes the query, and returns the results in a DataTable
        /// object in the given DataSet.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="dataSet">DataSet to store the results of the query in.</param>
        public static void FillDataSet(IDbConnection connection, CommandType commandType, string commandText, DataSet dataSet)
        {
            #region Code
            try
            {
                // Both a null table name and null parameters select the default behaviour in the
                // core method.
                FillDataSetCore(connection, commandType, commandText, dataSet, null, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes the query, and returns the results in a DataTable
        /// object in the given DataSet.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="dataSet">DataSet to store the results of the query in.</param>
        /// <param name="tableName">The table name to refer to the result in the the fetched data set.</param>
        public static void FillDataSetWithTable(IDbConnection connection, CommandType commandType, string commandText, DataSet dataSet, string tableName )
        {
            #region Code
            try
            {
                // Passing null means no parameters are added.
                FillDataSetCore(connection, commandType, commandText, dataSet, tableName, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes the query, and returns the results in a DataTable
        /// object in the given DataSet.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="dataSet">An ADO.NET DataSet to store the returned data in.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        public static void FillDataSetWithParams(IDbConnection connection, CommandType commandType, string commandText, DataSet dataSet, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                // A null table name leaves the result tables with the adapter's default names.
                FillDataSetCore(connection, commandType, commandText, dataSet, null, cmdParameters);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes the query, and returns the results in a DataTable
        /// object in the given DataSet.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="dataSet">DataSet to store the results of the query in.</param>
        /// <param name="tableName">The table name to refer to the result in the the fetched data set.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        public static void FillDataSetCore(IDbConnection connection, CommandType commandType, string commandText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                IDbCommand dbCommand = connection.CreateCommand();
                PrepareCommand(dbCommand, connection, null, commandType, commandText, cmdParameters);

                // The provider is chosen by comparing the connection's full type name with the
                // stored signatures. A connection type that matches none of them fills nothing and
                // raises no error, so the data set comes back unchanged.
                if (connection.GetType().ToString().Equals(Resources.SqlConnectionTypeSignature))
                {
                    // The adapter opens nothing itself because PrepareCommand has already opened
                    // the connection. Fill without a table name gives the results the adapter's
                    // default table names.
                    var dataAdapter = new SqlDataAdapter(dbCommand as SqlCommand);

                    if (tableName == null)
                    {
                        dataAdapter.Fill(dataSet);
                    }
                    else
                    {
                        dataAdapter.Fill(dataSet, tableName);
                    }
                }
                else if (connection.GetType().ToString().Equals(Resources.OleDbConnectionTypeSignature))
                {
                    var dataAdapter = new OleDbDataAdapter(dbCommand as OleDbCommand);

                    if (tableName == null)
                    {
                        dataAdapter.Fill(dataSet);
                    }
                    else
                    {
                        dataAdapter.Fill(dataSet, tableName);
                    }
                }
                else if (connection.GetType().ToString().Equals(Resources.OracleConnectionTypeSignature))
                {
                    var dataAdapter = new OracleDataAdapter(dbCommand as OracleCommand);

                    if (tableName == null)
                    {
                        dataAdapter.Fill(dataSet);
                    }
                    else
                    {
                        dataAdapter.Fill(dataSet, tableName);
                    }
                }
                else if (connection.GetType().ToString().Equals(Resources.OdbcConnectionTypeSignature))
                {
                    var dataAdapter = new OdbcDataAdapter(dbCommand as OdbcCommand);

                    if (tableName == null)
                    {
                        dataAdapter.Fill(dataSet);
                    }
                    else
                    {
                        dataAdapter.Fill(dataSet, tableName);
                    }
                }

                // Detaching the parameters after Fill allows the same objects to be passed to a
                // later call.
                dbCommand.Parameters.Clear();
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            finally
            {
                #region Cleanup
                // The caller's connection is closed whether the fill succeeded or not.
                connection.Close();
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Executes the query, and returns the results in a DataTable
        /// object in the given DataSet.
        /// </summary>
        /// <param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="dataSet">DataSet to store the results of the query in.</param>
        public static void FillTransactionDataSet(IDbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet )
        {
            #region Code
            try
            {
                FillTransactionDataSetCore(transaction, commandType, commandText, dataSet, null, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes the query, and returns the results in a DataTable
        /// object in the given DataSet.
        /// </summary>
        /// <param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="dataSet">DataSet to store the results of the query in.</param>
        /// <param name="tableName">The table name to refer to the result in the the fetched data set.</param>
        public static void FillTransactionDataSetWithTable(IDbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet, string tableName )
        {
            #region Code
            try
            {
                FillTransactionDataSetCore(transaction, commandType, commandText, dataSet, tableName, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes the query, and returns the results in a DataTable
        /// object in the given DataSet.
        /// </summary>
        /// <param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="dataSet">An ADO.NET DataSet to store the returned data in.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        public static void FillTransactionDataSetWithParams(IDbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                FillTransactionDataSetCore(transaction, commandType, commandText, dataSet, null, cmdParameters);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes the query, and returns the results in a DataTable
        /// object in the given DataSet.
        /// </summary>
        /// <param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="dataSet">DataSet to store the results of the query in.</param>
        /// <param name="tableName">The table name to refer to the result in the the fetched data set.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        public static void FillTransactionDataSetCore(IDbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                // The transaction's connection is left open because the transaction still depends
                // on it.
                IDbConnection connection = transaction.Connection;
                IDbCommand dbCommand = connection.CreateCommand();

                // The command is enlisted in the caller's transaction.
                PrepareCommand(dbCommand, connection, transaction, commandType, commandText, cmdParameters);

                // The provider is chosen by full type name. An unmatched connection type leaves
                // the data set untouched without raising an error.
                if (connection.GetType().ToString().Equals(Resources.SqlConnectionTypeSignature))
                {
                    var dataAdapter = new SqlDataAdapter(dbCommand as SqlCommand);

                    if (tableName == null)
                    {
                        dataAdapter.Fill(dataSet);
                    }
                    else
                    {
                        dataAdapter.Fill(dataSet, tableName);
                    }
                }
                else if (connection.GetType().ToString().Equals(Resources.OleDbConnectionTypeSignature))
                {
                    var dataAdapter = new OleDbDataAdapter(dbCommand as OleDbCommand);

                    if (tableName == null)
                    {
                        dataAdapter.Fill(dataSet);
                    }
                    else
                    {
                        dataAdapter.Fill(dataSet, tableName);
                    }
                }
                else if (connection.GetType().ToString().Equals(Resources.OracleConnectionTypeSignature))
                {
                    var dataAdapter = new OracleDataAdapter(dbCommand as OracleCommand);

                    if (tableName == null)
                    {
                        dataAdapter.Fill(dataSet);
                    }
                    else
                    {
                        dataAdapter.Fill(dataSet, tableName);
                    }
                }
                else if (connection.GetType().ToString().Equals(Resources.OdbcConnectionTypeSignature))
                {
                    var dataAdapter = new OdbcDataAdapter(dbCommand as OdbcCommand);

                    if (tableName == null)
                    {
                        dataAdapter.Fill(dataSet);
                    }
                    else
                    {
                        dataAdapter.Fill(dataSet, tableName);
                    }
                }

                dbCommand.Parameters.Clear();
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            #endregion
        }
        #endregion

        #region Fill<T>
        /// <summary>
        /// Executes a data fetch query that returns the result as a collection
        /// of entities that match the model class of T.
        /// </summary>
        /// <param name="connection">An open database connection.</param>
        /// <param name="commandType">The CommandType of the SQL text to be executed.</param>
        /// <param name="commandText">A SQL text to be executed.</param>
        public static IEnumerable<T> QueryList<T>(IDbConnection connection, CommandType commandType, string commandText) where T : class, new()
        {
            #region Code
            try
            {
                // The result is null, not empty, when the query returns no rows.
                return QueryListWithParams<T>(connection, commandType, commandText, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes a data fetch query that returns the result as a collection
        /// of entities that match the model class of T.
        /// </summary>
        /// <param name="connection">An open database connection.</param>
        /// <param name="commandType">The CommandType of the SQL text to be executed.</param>
        /// <param name="commandText">A SQL text to be executed.</param>
        /// <param name="cmdParameters">Parameters used to aid the execution of the query.</param>
        public static IEnumerable<T> QueryListWithParams<T>(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            #region Code
            try
            {
                IDbCommand dbCommand = connection.CreateCommand();
                PrepareCommand(dbCommand, connection, null, commandType, commandText, cmdParameters);

                DataSet dataSet = new DataSet();

                // Provider dispatch is by full type name. An unrecognised connection type fills
                // nothing, which produces the null result below.
                if (connection.GetType().ToString().Equals(Resources.SqlConnectionTypeSignature))
                {
                    new SqlDataAdapter(dbCommand as SqlCommand).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(Resources.OleDbConnectionTypeSignature))
                {
                    new OleDbDataAdapter(dbCommand as OleDbCommand).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(Resources.OracleConnectionTypeSignature))
                {
                    new OracleDataAdapter(dbCommand as OracleCommand).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(Resources.OdbcConnectionTypeSignature))
                {
                    new OdbcDataAdapter(dbCommand as OdbcCommand).Fill(dataSet);
                }

                // This stays null when the query yields no table or no rows, so callers get null
                // rather than an empty sequence and must check for it.
                IEnumerable<T> entityCollection = null;

                // Only the first result table is mapped. Any further result sets the command
                // returns are ignored.
                if (!(dataSet.Tables.Count == 0) && !(dataSet.Tables[0].Rows.Count == 0))
                {
                    entityCollection = dataSet.Tables[0].ToList<T>();
                }

                dbCommand.Parameters.Clear();

                return entityCollection;
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            finally
            {
                #region Cleanup
                // The connection is always closed after mapping, including when mapping throws.
                connection.Close();
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Executes a data fetch query that returns the result as a collection
        /// of entities that match the model class of T.
        /// </summary>
        /// <param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The CommandType of the SQL text to be executed.</param>
        /// <param name="commandText">A SQL text to be executed.</param>
        public static IEnumerable<T> QueryTransactionList<T>(IDbTransaction transaction, CommandType commandType, string commandText) where T : class, new()
        {
            #region Code
            try
            {
                // The result is null when the query returns no rows.
                return QueryTransactionListWithParams<T>(transaction, commandType, commandText, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Executes a data fetch query that returns the result as a collection
        /// of entities that match the model class of T.
        /// </summary>
        /// <param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The CommandType of the SQL text to be executed.</param>
        /// <param name="commandText">A SQL text to be executed.</param>
        /// <param name="cmdParameters">Parameters used to aid the execution of the query.</param>
        public static IEnumerable<T> QueryTransactionListWithParams<T>(IDbTransaction transaction, CommandType commandType, string commandText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            #region Code
            try
            {
                // The connection stays open for the rest of the transaction.
                IDbConnection connection = transaction.Connection;
                IDbCommand dbCommand = connection.CreateCommand();

                PrepareCommand(dbCommand, connection, transaction, commandType, commandText, cmdParameters);

                DataSet dataSet = new DataSet();

                // The provider is picked by full type name. A connection matching no signature
                // leaves the data set empty, and the method then returns null.
                if (connection.GetType().ToString().Equals(Resources.SqlConnectionTypeSignature))
                {
                    new SqlDataAdapter(dbCommand as SqlCommand).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(Resources.OleDbConnectionTypeSignature))
                {
                    new OleDbDataAdapter(dbCommand as OleDbCommand).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(Resources.OracleConnectionTypeSignature))
                {
                    new OracleDataAdapter(dbCommand as OracleCommand).Fill(dataSet);
                }
                else if (connection.GetType().ToString().Equals(Resources.OdbcConnectionTypeSignature))
                {
                    new OdbcDataAdapter(dbCommand as OdbcCommand).Fill(dataSet);
                }

                // This stays null when the query yields no table or no rows, so callers must check
                // for null rather than expect an empty sequence.
                IEnumerable<T> entityCollection = null;

                // Only the first result table is mapped to T. Later result sets are dropped.
                if (!(dataSet.Tables.Count == 0) && !(dataSet.Tables[0].Rows.Count == 0))
                {
                    entityCollection = dataSet.Tables[0].ToList<T>();
                }

                dbCommand.Parameters.Clear();

                return entityCollection;
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            #endregion
        }
        #endregion

        #region ExecuteNonQuery
        /// <summary>
        /// Execute a SQL query or stored procedure that does not return
        /// any data in the form of a database's record/record-set. The SQL
        /// query or stored procedure may take values (parameters) as input if
        /// needed. This method returns the number of rows affected by the operation.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        public static int ExecuteNonQueryCount(IDbConnection connection, CommandType commandType, string commandText )
        {
            #region Code
            try
            {
                // Null is treated as no parameters.
                return ExecuteNonQueryCountWithParams(connection, commandType, commandText, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Execute a SQL query or stored procedure that does not return
        /// any data in the form of a database's record/record-set. The SQL
        /// query or stored procedure may take values (parameters) as input if
        /// needed. This method returns the number of rows affected by the operation.
        /// </summary>
        /// <param name="connection">Database connection to close after executing the query.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        public static int ExecuteNonQueryCountWithParams(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                IDbCommand dbCommand = connection.CreateCommand();

                PrepareCommand(dbCommand, connection, null, commandType, commandText, cmdParameters);

                // This is the same path as the other non-query helpers: the row count is returned
                // and the connection closed afterwards.
                int numberOfRowsAffected = dbCommand.ExecuteNonQuery();
                dbCommand.Parameters.Clear();

                return numberOfRowsAffected;
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            finally
            {
                #region Cleanup
                // The connection is always closed, on success or failure.
                connection.Close();
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Execute a SQL query or stored procedure that does not return
        /// any data in the form of a database's record/record-set. The SQL
        /// query or stored procedure may take values (parameters) as input if
        /// needed. This method returns the number of rows affected by the operation.
        /// </summary>
        /// <param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        public static int ExecuteTransactionNonQueryCount(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            #region Code
            try
            {
                // Null is treated as no parameters.
                return ExecuteTransactionNonQueryCountWithParams(transaction, commandType, commandText, null);
            }
            catch { throw; }
            #endregion
        }

        /// <summary>
        /// Execute a SQL query or stored procedure that does not return
        /// any data in the form of a database's record/record-set. The SQL
        /// query or stored procedure may take values (parameters) as input if
        /// needed. This method returns the number of rows affected by the operation.
        /// </summary>
        ///<param name="transaction">The transaction to perform in this context.</param>
        /// <param name="commandType">The type of command to execute against the database.</param>
        /// <param name="commandText">The SQL query or stored procedure statment to execute.</param>
        /// <param name="cmdParameters">A set of values to be used as command parameters. Values of null are accepted.</param>
        public static int ExecuteTransactionNonQueryCountWithParams(IDbTransaction transaction, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            #region Code
            try
            {
                // The transaction's connection is used and left open after the call.
                IDbConnection connection = transaction.Connection as IDbConnection;
                IDbCommand dbCommand = connection.CreateCommand();

                // The command is enlisted in the transaction.
                PrepareCommand(dbCommand, connection, transaction, commandType, commandText, cmdParameters);

                int numberOfRowsAffected = dbCommand.ExecuteNonQuery();
                dbCommand.Parameters.Clear();

                return numberOfRowsAffected;
            }
            catch (SqlException sqlException)
            {
                throw new QEException(Resources.MsSqlServerMessage, sqlException);
            }
            catch (OracleException oracleException)
            {
                throw new QEException(Resources.OracleMessage, oracleException);
            }
            catch (OleDbException oleDbException)
            {
                throw new QEException(Resources.OleDbException, oleDbException);
            }
            catch (OdbcException odbcException)
            {
                throw new QEException(Resources.OdbcProviderMessage, odbcException);
            }
            catch { throw; }
            #endregion
        }
        #endregion
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes/prepares a command for execution against a database.
        /// </summary>
        private static void PrepareCommand(IDbCommand dbCommand, IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText, IDataParameter[] cmdParameters)
        {
            #region Code
            // Any state other than Open triggers Open, including Closed and Broken. The connection
            // methods in this class close the connection again when they finish, so callers should
            // not expect it to stay open.
            if (connection.State.Equals(ConnectionState.Open) != true)
            {
                connection.Open();
            }

            dbCommand.Connection = connection;
            dbCommand.CommandType = commandType;
            dbCommand.CommandText = commandText;

            // The transaction is attached only when one is given. The transaction methods pass
            // their own connection's transaction so the command takes part in it.
            if (transaction != null)
            {
                dbCommand.Transaction = transaction;
            }

            // A null array means no parameters. Each element is cast to IDbDataParameter while
            // looping, so every element must implement that interface.
            if (cmdParameters != null)
            {
                foreach (IDbDataParameter value in cmdParameters)
                {
                    // A provider parameter object can belong to only one command's collection at a
                    // time, which is why each method clears the collection after executing.
                    dbCommand.Parameters.Add(value);
                }
            }
            #endregion
        }
        #endregion
    }
}
