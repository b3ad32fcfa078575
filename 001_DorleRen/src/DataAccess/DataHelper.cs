using System;
using System.Data;
using System.Web;
using System.Collections;
using Npgsql;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.OracleClient;
using MySqlConnector;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Collections.Generic;
using DorleRen.Framework;
using DorleRen.Framework.QueryEngine;
using DorleRen.Extension;

namespace DataAccess
{
    /// <summary>
    /// Provider independent helper that creates parameters and executes commands
    /// against any ADO.NET connection or transaction.
    /// </summary>
    internal sealed class DataHelper
    {
        /// <summary>
        /// The constructor is private and every member is static, so this class is never
        /// instantiated.
        /// </summary>
        private DataHelper() { }

        #region method to prepare Commands

        /// <summary>
        /// Creates a parameter for the given connection.
        /// </summary>
        public static IDataParameter CreateConnectionParameter(
            IDbConnection connection,
            string name,
            DbType type,
            ParameterDirection direction)
        {
            try
            {
                // A size of 0 and a null value mean that neither is applied. The parameter keeps
                // its provider defaults for both.
                return BuildConnectionParameter(connection, name, type, 0, direction, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a parameter with a size for the given connection.
        /// </summary>
        public static IDataParameter CreateConnectionParameterWithSize(
            IDbConnection connection,
            string name,
            DbType type,
            int size,
            ParameterDirection direction)
        {
            try
            {
                // A size of 0 passed here is ignored, just as in BuildConnectionParameter.
                return BuildConnectionParameter(connection, name, type, size, direction, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a parameter with a value for the given connection.
        /// </summary>
        public static IDataParameter CreateConnectionParameterWithValue(
            IDbConnection connection,
            string name,
            DbType type,
            ParameterDirection direction,
            object value)
        {
            try
            {
                // Passing null as the value is the same as calling CreateConnectionParameter. Use
                // DBNull.Value to send a database null.
                return BuildConnectionParameter(connection, name, type, 0, direction, value);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a parameter for the given connection. A size of 0 and a null value are not applied.
        /// </summary>
        public static IDataParameter BuildConnectionParameter(
            IDbConnection connection,
            string name,
            DbType type,
            int size,
            ParameterDirection direction,
            object value)
        {
            try
            {
                // The command exists only to create a parameter of the provider's own type and is
                // dropped right after. The parameter is not attached to any command until
                // prepareCommand adds it.
                IDbDataParameter param = (IDbDataParameter)connection.CreateCommand().CreateParameter();

                param.ParameterName = name;
                param.DbType = type;
                // A size of 0 means the size is left unset, so 0 can never be set as an explicit
                // size through this method.
                if (size != 0)
                    param.Size = size;
                param.Direction = direction;

                // A null value leaves Value unset. To send a database null, pass DBNull.Value,
                // because null is treated here as "no value given".
                if (value != null)
                    param.Value = value;

                return param;
            }
            catch(System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a parameter for the connection of the given transaction.
        /// </summary>
        public static IDataParameter CreateTransactionParameter(
            IDbTransaction transaction,
            string name,
            DbType type,
            ParameterDirection direction)
        {
            try
            {
                // The cast does not change anything, because BuildTransactionParameter already
                // returns IDataParameter.
                return (IDataParameter)BuildTransactionParameter(transaction, name, type, 0, direction, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a parameter with a size for the connection of the given transaction.
        /// </summary>
        public static IDataParameter CreateTransactionParameterWithSize(
            IDbTransaction transaction,
            string name,
            DbType type,
            int size,
            ParameterDirection direction)
        {
            try
            {
                return (IDataParameter)BuildTransactionParameter(transaction, name, type, size, direction, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a parameter with a value for the connection of the given transaction.
        /// </summary>
        public static IDataParameter CreateTransactionParameterWithValue(
            IDbTransaction transaction,
            string name,
            DbType type,
            ParameterDirection direction,
            object value)
        {
            try
            {
                // A null value is not applied here either, so use DBNull.Value to send a database
                // null.
                return (IDataParameter)BuildTransactionParameter(transaction, name, type, 0, direction, value);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a parameter for the connection of the given transaction. A size of 0 and a null value are not applied.
        /// </summary>
        public static IDataParameter BuildTransactionParameter(
            IDbTransaction transaction,
            string name,
            DbType type,
            int size,
            ParameterDirection direction,
            object value)
        {
            try
            {
                // The transaction must still have a connection. After a commit or rollback many
                // providers set Connection to null, and this line then throws a
                // NullReferenceException, which is not wrapped.
                IDbDataParameter parameter = transaction.Connection.CreateCommand().CreateParameter();

                parameter.ParameterName = name;
                parameter.DbType = type;
                if (size != 0)
                    parameter.Size = size;
                parameter.Direction = direction;

                if (value != null)
                    parameter.Value = value;

                return parameter;
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Prepare a command for execution
        /// </summary>
        /// <param name="cmd">Command object</param>
        /// <param name="conn">Connection object, opened if it is not open</param>
        /// <param name="trans">Transaction object or null</param>
        /// <param name="cmdType">Cmd type e.g. StoredProcedure or Text</param>
        /// <param name="cmdText">Command text, e.g. Select * from Products</param>
        /// <param name="cmdParms">Parameters to use in the command</param>
        static void prepareCommand(IDbCommand cmd, IDbConnection conn, IDbTransaction trans, CommandType cmdType, string cmdText, IDataParameter[] cmdParms)
        {
            // Any connection state other than Open, such as Closed or Broken, leads to an Open
            // call. Most providers throw when Open is called on a broken connection, and that
            // error reaches the caller through the provider catch blocks.
            if (conn.State != ConnectionState.Open)
                conn.Open();

            // The connection must be assigned before the transaction, because providers check that
            // the transaction belongs to the command's connection.
            cmd.Connection = conn;
            cmd.CommandText = cmdText;

            // With a null transaction the command's Transaction property is left unset, and the
            // command runs in autocommit mode.
            if (trans != null)
                cmd.Transaction = trans;

            cmd.CommandType = cmdType;

            // A null array adds no parameters. A null element inside the array is still passed to
            // Add, and the provider decides whether to accept it.
            if (cmdParms != null)
            {
                // The collection is used through IList because IDataParameterCollection has no
                // typed Add. Each element must be of the provider's own parameter type, or Add
                // throws.
                foreach (IDbDataParameter parm in cmdParms)
                    ((IList)cmd.Parameters).Add(parm);
            }
        }
        #endregion

        #region ExecuteNonQuery
        /// <summary>
        /// Executes a command that returns no resultset on the connection and closes the connection.
        /// </summary>
        /// <returns>The number of rows affected by the command</returns>
        public static int ExecuteNonQueryOnConnection(IDbConnection connection, CommandType commandType, string commandText)
        {
            try
            {
                // The null array is cast so the params overload receives a null array instead of
                // an array holding one null element. prepareCommand then adds no parameters.
                return ExecuteNonQueryWithParams(connection, commandType, commandText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Executes a command that returns no resultset on the connection using the provided parameters
        /// and closes the connection.
        /// </summary>
        /// <returns>The number of rows affected by the command</returns>
        public static int ExecuteNonQueryWithParams(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                //create a command and prepare it for execution
                object cmd = connection.CreateCommand();

                prepareCommand((IDbCommand)cmd, connection, null, commandType, commandText, cmdParameters);

                //finally, execute the command.
                int retval = ((IDbCommand)cmd).ExecuteNonQuery();

                //detach the parameters from the command object, so they can be used again.
                ((IList)((IDbCommand)cmd).Parameters).Clear();

                // The result is the provider's affected-row count, which many providers report as
                // -1 for a SELECT or for DDL.
                return retval;
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
            finally
            {
                // The connection is closed even when it was already open before the call. A caller
                // that shares one connection across several calls must expect to find it closed
                // afterwards, and prepareCommand reopens it on the next call.
                connection.Close();
            }
        }

        /// <summary>
        /// Executes a command that returns no resultset within an existing transaction.
        /// </summary>
        /// <returns>The number of rows affected by the command</returns>
        public static int ExecuteTransactionNonQuery(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            try
            {
                // The cast to IDataParameter[] passes no parameters rather than a single null one.
                return ExecuteTransactionNonQueryWithParams(transaction, commandType, commandText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Executes a command that returns no resultset within an existing transaction
        /// using the provided parameters.
        /// </summary>
        /// <returns>The number of rows affected by the command</returns>
        public static int ExecuteTransactionNonQueryWithParams(IDbTransaction transaction, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                // The transaction's connection is never closed here, because the transaction owns
                // it. Committing or rolling back is left to the caller.
                IDbConnection cnn = transaction.Connection;

                //create a command and prepare it for execution
                object cmd = cnn.CreateCommand();

                prepareCommand((IDbCommand)cmd, cnn, transaction, commandType, commandText, cmdParameters);

                //finally, execute the command.
                int cmdexecd = ((IDbCommand)cmd).ExecuteNonQuery();

                //detach the parameters from the command object, so they can be used again.
                ((IList)((IDbCommand)cmd).Parameters).Clear();

                return cmdexecd;
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region ExecuteReader

        /// <summary>
        /// Executes a command that returns a resultset on a new connection of the same type
        /// and connection string as the given one.
        /// </summary>
        /// <returns>A data reader containing the results</returns>
        public static IDataReader ExecuteReaderFromConnection(IDbConnection connection, CommandType commandType, string commandText)
        {
            try
            {
                // The reader returned here comes from a second connection that the caller must
                // close by closing or disposing the reader.
                return ExecuteReaderWithParams(connection, commandType, commandText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Executes a command that returns a resultset on a new connection of the same type
        /// and connection string as the given one, using the provided parameters.
        /// The given connection is closed afterwards.
        /// </summary>
        /// <returns>A data reader containing the results</returns>
        public static IDataReader ExecuteReaderWithParams(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                //open a separate connection for the reader
                var cnn = (IDbConnection)((ICloneable)connection).Clone();

                // Only the connection string is copied, as it was given: the string read back from
                // a connection once opened has lost its password. Any state set on the caller's
                // connection after it was opened is not carried over. prepareCommand opens this
                // new connection.

                //create a command and prepare it for execution
                object cmd = cnn.CreateCommand();

                IDataReader dataReader;
                try
                {
                    prepareCommand((IDbCommand)cmd, cnn, null, commandType, commandText, cmdParameters);

                    //create a reader
                    dataReader = (IDataReader)((IDbCommand)cmd).ExecuteReader(CommandBehavior.CloseConnection);
                }
                catch
                {
                    // No reader holds the new connection, so it is closed here.
                    cnn.Close();
                    throw;
                }

                //detach the parameters from the command object, so they can be used again.
                ((IList)((IDbCommand)cmd).Parameters).Clear();

                // The new connection is never closed in this method. It stays open for as long as
                // the returned reader is in use, and closing the reader closes it.
                return dataReader;
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
            finally
            {
                // This runs on success and on failure and closes only the caller's connection. The
                // reader's own connection is left open, so a reader returned above can still be
                // read.
                if(!connection.State.Equals(ConnectionState.Closed))
                    connection.Close();
            }
        }

        /// <summary>
        /// Executes a command that returns a resultset within an existing transaction.
        /// </summary>
        /// <returns>A data reader containing the results</returns>
        public static IDataReader ExecuteTransactionReader(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            try
            {
                return ExecuteTransactionReaderWithParams(transaction, commandType, commandText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Executes a command that returns a resultset within an existing transaction, using the
        /// provided parameters. The command runs on the transaction's connection, so it sees the
        /// transaction's uncommitted changes.
        /// </summary>
        /// <returns>A data reader containing the results</returns>
        public static IDataReader ExecuteTransactionReaderWithParams(IDbTransaction transaction, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                var cnn = (IDbConnection)transaction.Connection;

                //create a command and prepare it for execution
                object cmd = cnn.CreateCommand();

                prepareCommand((IDbCommand)cmd, cnn, transaction, commandType, commandText, cmdParameters);

                //create a reader
                var dataReader = (IDataReader)((IDbCommand)cmd).ExecuteReader();

                //detach the parameters from the command object, so they can be used again.
                ((IList)((IDbCommand)cmd).Parameters).Clear();

                // The transaction's connection is left open: the transaction owns it, and the
                // reader must be closed before its next command.
                return dataReader;
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region ExecuteScalar

        /// <summary>
        /// Executes a command that returns the first column of the first record on the connection
        /// and closes the connection.
        /// </summary>
        /// <returns>An object that should be converted to the expected type using Convert.To{Type}</returns>
        public static object ExecuteScalarOnConnection(IDbConnection connection, CommandType commandType, string commandText)
        {
            try
            {
                // The caller's connection is closed before this method returns.
                return ExecuteScalarWithParams(connection, commandType, commandText,
                                   (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Executes a command that returns the first column of the first record on the connection
        /// using the provided parameters and closes the connection.
        /// </summary>
        /// <returns>An object that should be converted to the expected type using Convert.To{Type}</returns>
        public static object ExecuteScalarWithParams(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                //create a command and prepare it for execution
                object cmd = connection.CreateCommand();

                prepareCommand(
                   (IDbCommand)cmd,
                   connection,
                   null,
                   commandType,
                   commandText,
                   cmdParameters);

                //execute the command & return the results
                object val = ((IDbCommand)cmd).ExecuteScalar();

                //detach the parameters from the command object, so they can be used again.
                ((IList)((IDbCommand)cmd).Parameters).Clear();

                return val;
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
            finally
            {
                // The same rule holds as for the non-query: the connection is always closed, even
                // if the caller opened it.
                connection.Close();
            }
        }

        /// <summary>
        /// Executes a command that returns the first column of the first record within an existing transaction.
        /// </summary>
        /// <returns>An object that should be converted to the expected type using Convert.To{Type}</returns>
        public static object ExecuteTransactionScalar(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            try
            {
                return ExecuteTransactionScalarWithParams(transaction, commandType, commandText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Executes a command that returns the first column of the first record within an existing transaction
        /// using the provided parameters.
        /// </summary>
        /// <returns>An object that should be converted to the expected type using Convert.To{Type}</returns>
        public static object ExecuteTransactionScalarWithParams(IDbTransaction transaction, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbConnection cnn = transaction.Connection;

                //create a command and prepare it for execution
                object cmd = cnn.CreateCommand();

                prepareCommand(
                   (IDbCommand)cmd,
                   cnn,
                   transaction,
                   commandType,
                   commandText,
                   cmdParameters);

                //execute the command & return the results
                object val = ((IDbCommand)cmd).ExecuteScalar();

                //detach the parameters from the command object, so they can be used again.
                ((IList)((IDbCommand)cmd).Parameters).Clear();

                return val;
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Fill

        /// <summary>
        /// Fills the dataset with the results of a command on the connection and closes the connection.
        /// </summary>
        public static void FillDataSet(IDbConnection connection, CommandType commandType, string commandText, DataSet dataset)
        {
            try
            {
                // Passing null as the table name fills the dataset's default table.
                FillDataSetFull(connection, commandType, commandText, dataset, null,(IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the named table of the dataset with the results of a command on the connection and closes the connection.
        /// </summary>
        public static void FillDataSetWithTable(IDbConnection connection, CommandType commandType, string commandText, DataSet dataset,string table)
        {
            try
            {
                FillDataSetFull(connection, commandType, commandText, dataset, table, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the dataset with the results of a command on the connection using the provided parameters
        /// and closes the connection.
        /// </summary>
        public static void FillDataSetWithParams(IDbConnection connection, CommandType commandType, string commandText, DataSet dataset, params IDataParameter[] cmdParameters)
        {
            try
            {
                FillDataSetFull(connection, commandType, commandText, dataset, null, cmdParameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the dataset, or its named table when a table name is given, with the results of a command
        /// on the connection using the provided parameters and closes the connection.
        /// </summary>
        public static void FillDataSetFull(IDbConnection connection, CommandType commandType, string commandText, DataSet dataset, string table, params IDataParameter[] cmdParameters)
        {
            try
            {
                //create a command and prepare it for execution
                var cmd = (IDbCommand)connection.CreateCommand();

                prepareCommand(
                   (IDbCommand)cmd,
                   connection,
                   null,
                   commandType,
                   commandText,
                   cmdParameters);

                // The provider is chosen by comparing the connection's full type name with a
                // constant. A connection of any other type matches no branch, so nothing is filled
                // and no error is raised.
                if (connection.GetType().ToString().Equals(Constant.sql_server))
                {
                    // The adapter takes its SELECT from the prepared command, which already has
                    // its connection, parameters and type. If the connection is open, Fill leaves
                    // it open, and the finally block closes it.
                    var dataAdapter = new SqlDataAdapter(cmd as SqlCommand);

                    // With no table name, Fill uses the adapter's default table name. With a name,
                    // the rows go into that table, and the table is created if the dataset does
                    // not already have it.
                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }

                else if (connection.GetType().ToString().Equals(Constant.ole_db))
                {
                    var dataAdapter = new OleDbDataAdapter(cmd as OleDbCommand);

                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }
                else if (connection.GetType().ToString()
                                    .Equals(Constant.oracle_client))
                {
                    var dataAdapter = new OracleDataAdapter(cmd as OracleCommand);

                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }
                else if (connection.GetType().ToString()
                                    .Equals(Constant.odbc_client))
                {
                    var dataAdapter = new OdbcDataAdapter(cmd as OdbcCommand);

                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }
                else if (connection.GetType().ToString()
                                   .Equals(Constant.mysql_client))
                {
                    // A MySqlConnector connection has to reach this branch, because the adapter
                    // must be of the same provider as the command. Casting with "as" to the wrong
                    // command type would give the adapter a null command.
                    var dataAdapter = new MySqlDataAdapter(cmd as MySqlCommand);
                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }
                else if (connection.GetType().ToString()
                                    .Equals(Constant.lite_client))
                {
                    var dataAdapter = new SQLiteDataAdapter(cmd as SQLiteCommand);
                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }
                else if (connection.GetType().ToString()
                                   .Equals(Constant.npgsql_client))
                {
                    var dataAdapter = new NpgsqlDataAdapter(cmd as NpgsqlCommand);
                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }

                //detach the parameters from the command object, so they can be used again.
                ((IList)cmd.Parameters).Clear();
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
            finally
            {
                // The connection is closed whether Fill succeeded or failed. A dataset that was
                // only partly filled keeps the rows it received before the error.
                connection.Close();
            }
        }

        /// <summary>
        /// Fills the dataset with the results of a command within an existing transaction.
        /// </summary>
        public static void FillTransactionDataSet(IDbTransaction transaction, CommandType commandType, string commandText, DataSet dataset)
        {
            try
            {
                // Passing null as the table name fills the default table, inside the caller's
                // transaction.
                FillTransactionDataSetFull(transaction, commandType, commandText, dataset, null, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the named table of the dataset with the results of a command within an existing transaction.
        /// </summary>
        public static void FillTransactionDataSetWithTable(IDbTransaction transaction, CommandType commandType, string commandText, DataSet dataset, string table)
        {
            try
            {
                FillTransactionDataSetFull(transaction, commandType, commandText, dataset, table, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the dataset with the results of a command within an existing transaction
        /// using the provided parameters.
        /// </summary>
        public static void FillTransactionDataSetWithParams(IDbTransaction transaction, CommandType commandType, string commandText, DataSet dataset, params IDataParameter[] cmdParameters)
        {
            try
            {
                FillTransactionDataSetFull(transaction, commandType, commandText, dataset, null, cmdParameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the dataset, or its named table when a table name is given, with the results of a command
        /// within an existing transaction using the provided parameters.
        /// </summary>
        public static void FillTransactionDataSetFull(IDbTransaction transaction, CommandType commandType, string commandText, DataSet dataset, string table, params IDataParameter[] cmdParameters)
        {
            try
            {
                // This method does not close the connection, because doing so would end work that
                // is still pending in the transaction.
                IDbConnection cnn = transaction.Connection;

                //create a command and prepare it for execution
                var cmd = (IDbCommand)cnn.CreateCommand();

                prepareCommand(
                   (IDbCommand)cmd,
                   cnn,
                   transaction,
                   commandType,
                   commandText,
                   cmdParameters);

                //fill the dataset using default options
                if (cnn.GetType().ToString().Equals(Constant.sql_server))
                {

                    var dataAdapter = new SqlDataAdapter(cmd as SqlCommand);

                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }
                else if (cnn.GetType().ToString().Equals(Constant.ole_db))
                {
                    var dataAdapter = new OleDbDataAdapter(cmd as OleDbCommand);

                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }
                else if (cnn.GetType().ToString()
                                    .Equals(Constant.oracle_client))
                {
                    var dataAdapter = new OracleDataAdapter(cmd as OracleCommand);

                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }
                else if (cnn.GetType().ToString()
                                    .Equals(Constant.odbc_client))
                {
                    var dataAdapter = new OdbcDataAdapter(cmd as OdbcCommand);

                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }
                else if (cnn.GetType().ToString()
                                   .Equals(Constant.mysql_client))
                {

                    var dataAdapter = new MySqlDataAdapter(cmd as MySqlCommand);
                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }
                else if (cnn.GetType().ToString()
                                   .Equals(Constant.lite_client))
                {
                    var dataAdapter = new SQLiteDataAdapter(cmd as SQLiteCommand);
                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }
                else if (cnn.GetType().ToString()
                                   .Equals(Constant.npgsql_client))
                {
                    var dataAdapter = new NpgsqlDataAdapter(cmd as NpgsqlCommand);
                    if (table == null)
                        dataAdapter.Fill(dataset);
                    else
                        dataAdapter.Fill(dataset, table);
                }

                //detach the parameters from the command object, so they can be used again.
                ((IList)cmd.Parameters).Clear();
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region mapping ef

        /// <summary>
        /// Executes a command on the connection and maps the first result table to a list of T.
        /// The connection is closed afterwards.
        /// </summary>
        /// <returns>The mapped rows, or null when there are none</returns>
        public static IEnumerable<T> QueryListFromConnection<T>(IDbConnection connection, CommandType commandType, string commandText) where T : class, new()
        {
            try
            {
                // The result may be null. The connection is closed afterwards.
                return QueryListWithParams<T>(connection, commandType, commandText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Executes a command on the connection using the provided parameters and maps the first
        /// result table to a list of T. The connection is closed afterwards.
        /// </summary>
        /// <returns>The mapped rows, or null when there are none</returns>
        public static IEnumerable<T> QueryListWithParams<T>(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            try
            {
                IDbCommand cmd = connection.CreateCommand();

                prepareCommand(cmd, connection, null, commandType, commandText, cmdParameters);

                // A new dataset is used on every call, so the results of earlier calls never mix
                // into it. Only the first result table is mapped. If the query returns several
                // result sets, the rest are ignored.
                DataSet dataset = new DataSet();

                if (connection.GetType().ToString().Equals(Constant.sql_server))
                {

                    var dataAdapter = new SqlDataAdapter(cmd as SqlCommand);

                    dataAdapter.Fill(dataset);
                }
                else if (connection.GetType().ToString().Equals(Constant.ole_db))
                {
                    var dataAdapter = new OleDbDataAdapter(cmd as OleDbCommand);

                    dataAdapter.Fill(dataset);
                }
                else if (connection.GetType().ToString()
                                   .Equals(Constant.oracle_client))
                {
                    var dataAdapter = new OracleDataAdapter(cmd as OracleCommand);

                    dataAdapter.Fill(dataset);
                }
                else if (connection.GetType().ToString()
                                   .Equals(Constant.odbc_client))
                {
                    var dataAdapter = new OdbcDataAdapter(cmd as OdbcCommand);

                    dataAdapter.Fill(dataset);
                }
                else if (connection.GetType().ToString()
                                   .Equals(Constant.mysql_client))
                {
                    var dataAdapter = new MySqlDataAdapter(cmd as MySqlCommand);

                    dataAdapter.Fill(dataset);
                }
                else if (connection.GetType().ToString()
                                   .Equals(Constant.lite_client))
                {
                    var dataAdapter = new SQLiteDataAdapter(cmd as SQLiteCommand);

                    dataAdapter.Fill(dataset);
                }
                else if (connection.GetType().ToString()
                   .Equals(Constant.npgsql_client))
                {

                    var dataAdapter = new NpgsqlDataAdapter(cmd as NpgsqlCommand);

                    dataAdapter.Fill(dataset);
                }

                // The method returns null, not an empty sequence, when no table or no rows come
                // back. Callers must check for null before they enumerate.
                IEnumerable<T> table = null;

                if (dataset.Tables.Count != 0)
                {
                    // ToList<T> is an extension method from the imported namespaces. Every row is
                    // mapped to a new T, which is why T must be a class with a parameterless
                    // constructor.
                    if(dataset.Tables[0].Rows.Count != 0)
                    table = dataset.Tables[0].ToList<T>();
                }

                ((IList)cmd.Parameters).Clear();

                return table;
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
            finally
            {
                // The connection is always closed. The mapped list does not depend on it, because
                // the rows have already been copied into the dataset.
                connection.Close();
            }
        }

        /// <summary>
        /// Executes a command within an existing transaction and maps the first result table to a list of T.
        /// </summary>
        /// <returns>The mapped rows, or null when there are none</returns>
        public static IEnumerable<T> QueryTransactionList<T>(IDbTransaction transaction, CommandType commandType, string commandText) where T : class, new()
        {
            try
            {
                // The result may be null. The transaction and its connection are left open.
                return QueryTransactionListWithParams<T>(transaction, commandType, commandText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Executes a command within an existing transaction using the provided parameters and maps
        /// the first result table to a list of T.
        /// </summary>
        /// <returns>The mapped rows, or null when there are none</returns>
        public static IEnumerable<T> QueryTransactionListWithParams<T>(IDbTransaction transaction, CommandType commandType, string commandText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            try
            {
                // The transaction owns this connection, so it is left open. The query runs inside
                // the transaction and sees the changes it has not yet committed.
                IDbConnection cnn = transaction.Connection;

                IDbCommand cmd = cnn.CreateCommand();

                prepareCommand(cmd, cnn, transaction, commandType, commandText, cmdParameters);

                DataSet dataset = new DataSet();

                if (cnn.GetType().ToString().Equals(Constant.sql_server))
                {

                    var dataAdapter = new SqlDataAdapter(cmd as SqlCommand);

                    dataAdapter.Fill(dataset);
                }
                else if (cnn.GetType().ToString().Equals(Constant.ole_db))
                {
                    var dataAdapter = new OleDbDataAdapter(cmd as OleDbCommand);

                    dataAdapter.Fill(dataset);
                }
                else if (cnn.GetType().ToString()
                                    .Equals(Constant.oracle_client))
                {
                    var dataAdapter = new OracleDataAdapter(cmd as OracleCommand);

                    dataAdapter.Fill(dataset);
                }
                else if (cnn.GetType().ToString()
                                   .Equals(Constant.odbc_client))
                {
                    var dataAdapter = new OdbcDataAdapter(cmd as OdbcCommand);


                    dataAdapter.Fill(dataset);
                }
                else if (cnn.GetType().ToString()
                                   .Equals(Constant.mysql_client))
                {

                    var dataAdapter = new MySqlDataAdapter(cmd as MySqlCommand);

                    dataAdapter.Fill(dataset);
                }
                else if (cnn.GetType().ToString()
                                   .Equals(Constant.lite_client))
                {
                    var dataAdapter = new SQLiteDataAdapter(cmd as SQLiteCommand);

                    dataAdapter.Fill(dataset);
                }
                else if (cnn.GetType().ToString()
                   .Equals(Constant.npgsql_client))
                {

                    var dataAdapter = new NpgsqlDataAdapter(cmd as NpgsqlCommand);

                    dataAdapter.Fill(dataset);
                }

                // As in the connection version, null means no table or no rows were returned.
                IEnumerable<T> table = null;

                if (dataset.Tables.Count != 0)
                {
                    if (dataset.Tables[0].Rows.Count != 0)
                        table = dataset.Tables[0].ToList<T>();
                }

                ((IList)cmd.Parameters).Clear();

                return table;
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region ExecuteCommand

        /// <summary>
        /// Executes a command that returns no resultset on the connection and closes the connection.
        /// </summary>
        /// <returns>The number of rows affected by the command</returns>
        public static int ExecuteCommandNonQuery(IDbConnection connection, CommandType commandType, string commandText)
        {
            try
            {
                // This method and its overloads do the same work as ExecuteNonQueryOnConnection,
                // but the command is held as a typed IDbCommand rather than as an object.
                return ExecuteCommandNonQueryWithParams(connection, commandType, commandText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Executes a command that returns no resultset on the connection using the provided parameters
        /// and closes the connection.
        /// </summary>
        /// <returns>The number of rows affected by the command</returns>
        public static int ExecuteCommandNonQueryWithParams(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                //create a command and prepare it for execution
                IDbCommand cmd = connection.CreateCommand();

                prepareCommand(cmd, connection, null, commandType, commandText, cmdParameters);

                //finally, execute the command.
                int retval = cmd.ExecuteNonQuery();

                //detach the parameters from the command object, so they can be used again.
                ((IList)cmd.Parameters).Clear();

                return retval;
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
            finally
            {
                // The connection is always closed, even if it was open before the call, so a
                // caller reusing it depends on prepareCommand to reopen it.
                connection.Close();
            }
        }

        /// <summary>
        /// Executes a command that returns no resultset within an existing transaction.
        /// </summary>
        /// <returns>The number of rows affected by the command</returns>
        public static int ExecuteTransactionCommandNonQuery(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            try
            {
                // The null parameter array adds no parameters to the command.
                return ExecuteTransactionCommandNonQueryWithParams(transaction, commandType, commandText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Executes a command that returns no resultset within an existing transaction
        /// using the provided parameters.
        /// </summary>
        /// <returns>The number of rows affected by the command</returns>
        public static int ExecuteTransactionCommandNonQueryWithParams(IDbTransaction transaction, CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
        {
            try
            {
                // The transaction's connection is not closed. The caller commits or rolls back,
                // and then disposes the transaction and the connection.
                IDbConnection cnn = transaction.Connection;

                //create a command and prepare it for execution
                object cmd = cnn.CreateCommand();

                prepareCommand((IDbCommand)cmd, cnn, transaction, commandType, commandText, cmdParameters);

                //finally, execute the command.
                int cmdexecd = ((IDbCommand)cmd).ExecuteNonQuery();

                //detach the parameters from the command object, so they can be used again.
                ((IList)((IDbCommand)cmd).Parameters).Clear();

                // The result is the provider's count of affected rows. Many providers return -1
                // for statements that are not INSERT, UPDATE or DELETE.
                return cmdexecd;
            }
            catch (System.Data.SqlClient.SqlException sex)
            {
                throw new QEException(Constant.sql_exception, sex);
            }
            catch (System.Data.OracleClient.OracleException oex)
            {
                throw new QEException(Constant.oracle_exception, oex);
            }
            catch (MySqlException msex)
            {
                throw new QEException(Constant.mysql_exception, msex);
            }
            catch (System.Data.SQLite.SQLiteException lsex)
            {
                throw new QEException(Constant.lite_exception, lsex);
            }
            catch (NpgsqlException ngex)
            {
                throw new QEException(Constant.npgsql_exception, ngex);
            }
            catch (System.Data.OleDb.OleDbException osdbex)
            {
                throw new QEException(Constant.oledb_exception, osdbex);
            }
            catch (System.Data.Odbc.OdbcException odbcex)
            {
                throw new QEException(Constant.odbc_exception, odbcex);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
