/*
 * Wraps ADO.NET work against SqlClient, OracleClient, OLE DB and ODBC connections behind the
 * provider-neutral IDb interfaces: building parameters, running non-queries, scalars and readers,
 * filling DataSets, and mapping the first result table to objects. Each operation comes in a
 * connection form and a transaction form, and the short overloads pass a null parameter array or a
 * null table name on to a core method that does the work. Every core method that runs a command
 * sets it up through PrepareCommand, which opens the connection when needed and attaches the
 * transaction and the parameters. Connection forms that run a command close the caller's
 * connection before returning, while transaction forms leave it open for the transaction's owner.
 * Exceptions from the four client libraries are wrapped in QEException with a provider-specific
 * key, and any other exception propagates unchanged.
 */
using DorleRen.Extension;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using Framework = DorleRen.Framework;

namespace DbHelpers
{
    /// <summary>
    /// The provider is chosen from the runtime connection. Parameters and commands come from
    /// conn.CreateCommand(), so they are the provider's own types, and data adapters are picked by
    /// the connection's type name.
    /// </summary>
    internal sealed class DbHelperDynamic
    {
        /// <summary>
        /// Private, so the type cannot be instantiated; every member is static.
        /// </summary>
        private DbHelperDynamic() { }

        #region Parameter/Command
        /// <summary>
        /// Builds a parameter with no size and no value. BuildParameter treats size 0 and value
        /// null as "not given" and leaves those properties at the provider defaults.
        /// </summary>
        public static IDataParameter CreateParameter2(IDbConnection conn, string paramName, DbType dbType, ParameterDirection direct)
        {
            try
            {
                return BuildParameter(conn, paramName, dbType, 0, direct, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same as CreateParameter2 but also sets Size, for example 50 for a variable-length string
        /// column. A size of 0 passed here still counts as unset.
        /// </summary>
        public static IDataParameter CreateSizedParameter(IDbConnection conn, string paramName, DbType dbType, int size, ParameterDirection direct)
        {
            try
            {
                return BuildParameter(conn, paramName, dbType, size, direct, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sets a value without a size. A null value is not assigned at all, so a database NULL has
        /// to be passed as DBNull.Value to reach the parameter.
        /// </summary>
        public static IDataParameter CreateValuedParameter(IDbConnection conn, string paramName, DbType dbType, ParameterDirection direct, object value)
        {
            try
            {
                return BuildParameter(conn, paramName, dbType, 0, direct, value);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the parameter through a throwaway command from conn, so its concrete type
        /// matches the connection's provider, for example a SqlParameter for a SqlConnection. The
        /// connection is neither opened nor closed here. Any of the Create overloads ends up in
        /// this method.
        /// </summary>
        public static IDataParameter BuildParameter(IDbConnection conn, string paramName, DbType dbType, int size, ParameterDirection direct, object value)
        {
            IDataParameter param = null;
            try
            {
                IDbDataParameter parameter = conn.CreateCommand().CreateParameter();

                parameter.ParameterName = paramName;
                parameter.DbType = dbType;

                // Zero is the sentinel for no size. The provider's default or inferred size is
                // kept, so a fixed-size type such as DbType.Int32 needs no size.
                if (size != 0)
                {
                    parameter.Size = size;
                }

                parameter.Direction = direct;

                // Null means no value was supplied. The property keeps its default instead of
                // being set to null, which matters for output parameters that get their value from
                // the database.
                if (value != null)
                {
                    parameter.Value = value;
                }

                param = parameter;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                // A provider failure becomes a QEException that carries a message key for that
                // provider and the original exception. Exception types not listed here fall
                // through to the bare rethrow below.
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
            // Reached only when the try block completed, so param holds the parameter built above.
            return param;
        }

        /// <summary>
        /// Transaction form of CreateParameter2. The parameter comes from trans.Connection, so it
        /// matches the provider the transaction runs on.
        /// </summary>
        public static IDataParameter CreateTransactionParameter(IDbTransaction trans, string paramName, DbType dbType, ParameterDirection direct)
        {
            try 
	        {	        
		        return BuildTransactionParameter(trans, paramName, dbType, 0, direct, null);
	        }
	        catch
	        {
		        throw;
	        }
        }

        /// <summary>
        /// Transaction form of CreateSizedParameter. A size of 0 is again treated as unset.
        /// </summary>
        public static IDataParameter CreateTransactionSizedParameter(IDbTransaction trans, string paramName, DbType dbType, int size, ParameterDirection direct)
        {
            try 
	        {	        
		        return BuildTransactionParameter(trans, paramName, dbType, size, direct, null);
	        }
	        catch
	        {
		        throw;
	        }
        }

        /// <summary>
        /// Transaction form of CreateValuedParameter. A null value is left unassigned, as in
        /// BuildParameter.
        /// </summary>
        public static IDataParameter CreateTransactionValuedParameter(IDbTransaction trans, string paramName, DbType dbType, ParameterDirection direct, object value)
        {
            try 
	        {	        
		        return BuildTransactionParameter(trans, paramName, dbType, 0, direct, value);
	        }
	        catch
	        {
		        throw;
	        }
        }

        /// <summary>
        /// Mirrors BuildParameter but reaches the connection through trans.Connection. If that
        /// property is null, the call fails with a NullReferenceException, which is not a provider
        /// exception and so propagates unchanged.
        /// </summary>
        public static IDataParameter BuildTransactionParameter(IDbTransaction trans, string paramName, DbType dbType, int size, ParameterDirection direct, object value)
        {
            IDataParameter param = null;
            try
            {
                IDbDataParameter parameter = trans.Connection.CreateCommand().CreateParameter();

                parameter.ParameterName = paramName;
                parameter.DbType = dbType;

                // Same zero-size sentinel as in BuildParameter.
                if (size != 0)
                {
                    parameter.Size = size;
                }

                parameter.Direction = direct;

                // Same rule as BuildParameter: null leaves Value at its default.
                if (value != null)
                {
                    parameter.Value = value;
                }

                param = parameter;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
            return param;
        }
        #endregion

        #region ExecuteNonQuery
        /// <summary>
        /// Runs a statement with no parameters. The open/close handling is the one in
        /// ExecuteNonQueryWithParameters.
        /// </summary>
        public static int ExecuteNonQuery2(IDbConnection conn, CommandType cmdType, string cmdText)
        {
            try
            {
                // The cast makes null bind as the whole params array, so PrepareCommand gets a
                // null array and adds no parameters.
                return ExecuteNonQueryWithParameters(conn, cmdType, cmdText, (IDataParameter[])null);
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// Opens conn if needed, runs the command and returns the provider's affected-row count,
        /// for example 3 for an UPDATE that changes three rows. Providers commonly report -1 for
        /// statements such as SELECT. The finally block closes conn whether the call succeeds or
        /// fails, including a connection the caller had opened beforehand.
        /// </summary>
        public static int ExecuteNonQueryWithParameters(IDbConnection conn, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbCommand cmd = conn.CreateCommand();
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParameters);

                int val = cmd.ExecuteNonQuery();
                // Clearing detaches the caller's parameter objects from this command so they can
                // be added to another command afterwards. Providers such as SqlClient reject a
                // parameter that still belongs to another command's collection.
                cmd.Parameters.Clear();

                return val;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs after success and after every wrapped or rethrown exception, so conn always
                // ends up closed.
                conn.Close();
            }
        }

        /// <summary>
        /// Transaction counterpart of ExecuteNonQuery2.
        /// </summary>
        public static int ExecuteTransactionNonQuery(IDbTransaction trans, CommandType cmdType, string cmdText)
        {
            try
            {
                return ExecuteTransactionNonQueryWithParameters(trans, cmdType, cmdText, (IDataParameter[])null); //if no paramters, give a NULL caller
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs on trans.Connection with the command enlisted in trans. There is no finally block,
        /// so the connection stays open after success or failure. Committing, rolling back and
        /// closing are left to whoever owns the transaction.
        /// </summary>
        public static int ExecuteTransactionNonQueryWithParameters(IDbTransaction trans, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbConnection conn = trans.Connection;
                IDbCommand cmd = conn.CreateCommand();
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParameters);

                int val = cmd.ExecuteNonQuery();
                // Detaches the parameters so the same objects can be reused by later commands in
                // the transaction.
                cmd.Parameters.Clear();

                return val;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region ExecuteDataReader
        /// <summary>
        /// Parameterless form. The caller must close the returned reader, which also closes the
        /// connection the reader runs on.
        /// </summary>
        public static IDataReader ExecuteReader(IDbConnection conn, CommandType cmdType, string cmdText)
        {
            try
            {
                return ExecuteReaderWithParameters(conn, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an open reader whose connection is closeCn, while the caller's conn is closed
        /// before the method returns. The caller owns the reader and must close or dispose it;
        /// through CommandBehavior.CloseConnection, that also closes closeCn.
        /// </summary>
        public static IDataReader ExecuteReaderWithParameters(IDbConnection conn, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Stays null unless ExecuteReader succeeds.
            IDataReader dr = null;
            // Declared outside the try so the finally block can reach it. It stays null if the
            // call that produces it throws.
            IDbConnection closeCn = null;
            try
            {

                ////////////////////////////////////////////////////////////////////////////////////////////////////////////
                //we create a new conn here and throw the old one then do close.
                //so it wont effect outside if we close in DBHelper.
                //////////////////////////////////////////////////////////////////////////////////////////////////////////
                // closeCn keeps the caller's connection string as it was given: read back from an
                // opened connection it has lost its password.
                closeCn = ConnectionAccessor.hGaPefTrZ<IDbConnection>(conn);
                // The command is created on closeCn, not on conn, so the reader is bound to
                // closeCn.
                IDbCommand cmd = closeCn.CreateCommand();
                PrepareCommand(cmd, closeCn, null, cmdType, cmdText, cmdParameters);

                // CloseConnection ties closeCn's lifetime to the reader: closing the reader closes
                // closeCn.
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Detaches the caller's parameters while the reader stays open.
                cmd.Parameters.Clear();
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Only the caller's connection is closed here, and only when it is not already
                // closed. The reader was opened on closeCn, which stays open until the returned
                // reader is closed, and is closed here when no reader was returned.
                if (!conn.State.Equals(ConnectionState.Closed))
                    conn.Close();
                if (dr == null && closeCn != null)
                    closeCn.Close();
            }

            // Reached only when no exception escaped, so dr is an open reader here.
            return dr;
        }

        /// <summary>
        /// Parameterless transaction reader.
        /// </summary>
        public static IDataReader ExecuteTransactionReader(IDbTransaction trans, CommandType cmdType, string cmdText)
        {
            try
            {
                return ExecuteTransactionReaderWithParameters(trans, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The reader is opened without CommandBehavior.CloseConnection, so closing it leaves
        /// trans.Connection open for the rest of the transaction. Nothing here closes the reader,
        /// so the caller must close it.
        /// </summary>
        public static IDataReader ExecuteTransactionReaderWithParameters(IDbTransaction trans, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            IDataReader dr = null;
            try
            {
                IDbConnection conn = trans.Connection;
                IDbCommand cmd = conn.CreateCommand();
                // The command is bound to the transaction's connection and runs inside trans.
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParameters);

                // With the default behaviour, the reader does not change the connection's state
                // when it closes.
                dr = cmd.ExecuteReader();
                cmd.Parameters.Clear();
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
            // Reached only on success, so dr is the open reader.
            return dr;
        }
        #endregion

        #region ExecuteScalar
        /// <summary>
        /// Parameterless scalar query.
        /// </summary>
        public static object ExecuteScalar(IDbConnection conn, CommandType cmdType, string cmdText)
        {
            try
            {
                return ExecuteScalarWithParameters(conn, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, as ExecuteScalar defines it: null when there
        /// are no rows, and DBNull.Value when that cell holds a database NULL. For SELECT COUNT(*)
        /// over 12 rows the result is a boxed 12, and its exact numeric type depends on the
        /// provider. conn is closed in the finally block.
        /// </summary>
        public static object ExecuteScalarWithParameters(IDbConnection conn, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbCommand cmd = conn.CreateCommand();
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParameters);

                // Extra rows and columns of the result are ignored by ExecuteScalar.
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return val;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes conn even when the caller had opened it before the call.
                conn.Close();
            }
        }

        /// <summary>
        /// Parameterless transaction scalar.
        /// </summary>
        public static object ExecuteTransactionScalar(IDbTransaction trans, CommandType cmdType, string cmdText)
        {
            try
            {
                return ExecuteTransactionScalarWithParameters(trans, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same result rules as ExecuteScalarWithParameters, but the command runs in trans and
        /// there is no finally block, so trans.Connection stays open.
        /// </summary>
        public static object ExecuteTransactionScalarWithParameters(IDbTransaction trans, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbConnection conn = trans.Connection;
                IDbCommand cmd = conn.CreateCommand();
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParameters);

                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return val;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Fill
        /// <summary>
        /// Passes no table name and no parameters, so FillDataSetCore fills default-named tables.
        /// </summary>
        public static void FillDataSet(IDbConnection conn, CommandType cmdType, string cmdText, DataSet dataSet) 
        {
            try 
	        {
                FillDataSetCore(conn, cmdType, cmdText, dataSet, null, null);
	        }	
	        catch
	        {
		        throw;
	        }
        }

        /// <summary>
        /// Loads the first result set into the table named tableName, which the adapter creates if
        /// dataSet lacks it. Later result sets go to tableName1, tableName2 and so on.
        /// </summary>
        public static void FillDataSetWithTable(IDbConnection conn, CommandType cmdType, string cmdText, DataSet dataSet, string tableName) 
        {
            try 
	        {
                FillDataSetCore(conn, cmdType, cmdText, dataSet, tableName, null);
	        }
	        catch
	        {
		        throw;
	        }
        }

        /// <summary>
        /// Parameterised fill into default-named tables.
        /// </summary>
        public static void FillDataSetWithParameters(IDbConnection conn, CommandType cmdType, string cmdText, DataSet dataSet, params IDataParameter[] cmdParameters)
        {
            try
            {
                FillDataSetCore(conn, cmdType, cmdText, dataSet, null, cmdParameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Prepares the command, picks the matching provider DataAdapter by the connection's full
        /// type name and fills dataSet. The adapter wraps the command that is already prepared, so
        /// it runs on the opened connection, and the finally block closes conn. A connection of any
        /// other type matches no branch, so nothing is filled and no exception is raised.
        /// </summary>
        public static void FillDataSetCore(IDbConnection conn, CommandType cmdType, string cmdText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters) 
        {
            try
            {
                IDbCommand comm = conn.CreateCommand();
                PrepareCommand(comm, conn, null, cmdType, cmdText, cmdParameters);

                // Matching uses the exact runtime type name, so a class derived from one of these
                // connection types matches no branch.
                string cn = conn.GetType().ToString();

                //we cannot find any exactly way to use on way.So DO NOT simplify it as the new dotnet framework(4.0).
                if (cn.Equals("System.Data.SqlClient.SqlConnection"))
                {
                    // comm was created by a SqlConnection, so the as-cast yields its SqlCommand
                    // and not null.
                    SqlDataAdapter da = new SqlDataAdapter(comm as SqlCommand);
                    // A null tableName selects the overload that names tables Table, Table1 and so
                    // on, in result-set order.
                    if (tableName != null) 
                    {
                        da.Fill(dataSet, tableName);
                    } else 
                    {
                        da.Fill(dataSet);
                    }
                }
                else if (cn.Equals("System.Data.OleDb.OleDbConnection"))
                {
                    // comm was created by an OleDbConnection, so the as-cast yields an
                    // OleDbCommand.
                    OleDbDataAdapter da = new OleDbDataAdapter(comm as OleDbCommand);
                    if (tableName != null) 
                    {
                        da.Fill(dataSet, tableName);
                    } else 
                    {
                        da.Fill(dataSet);
                    }
                }
                else if (cn.Equals("System.Data.OracleClient.OracleConnection"))
                {
                    // comm was created by an OracleConnection, so the as-cast yields an
                    // OracleCommand.
                    OracleDataAdapter da = new OracleDataAdapter(comm as OracleCommand);
                    if (tableName != null)
                    {
                        da.Fill(dataSet, tableName);
                    }
                    else
                    {
                        da.Fill(dataSet);
                    }
                }
                else if (cn.Equals("System.Data.Odbc.OdbcConnection"))
                {
                    // comm was created by an OdbcConnection, so the as-cast yields an OdbcCommand.
                    OdbcDataAdapter da = new OdbcDataAdapter(comm as OdbcCommand);
                    if (tableName != null)
                    {
                        da.Fill(dataSet, tableName);
                    }
                    else
                    {
                        da.Fill(dataSet);
                    }
                }
                // Detaches the caller's parameters from the command after the fill.
                comm.Parameters.Clear();
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes conn after the fill or after any failure.
                conn.Close();
            }
        }

        /// <summary>
        /// Transaction fill into default-named tables, with no parameters.
        /// </summary>
        public static void FillTransactionDataSet(IDbTransaction trans, CommandType cmdType, string cmdText, DataSet dataSet) 
        {
            try 
	        {
                FillTransactionDataSetCore(trans, cmdType, cmdText, dataSet, null, null);
	        }	
	        catch
	        {
		        throw;
	        }
        }

        /// <summary>
        /// Transaction fill of the first result set into tableName, with later result sets numbered
        /// after it.
        /// </summary>
        public static void FillTransactionDataSetWithTable(IDbTransaction trans, CommandType cmdType, string cmdText, DataSet dataSet, string tableName) 
        {
            try 
	        {
                FillTransactionDataSetCore(trans, cmdType, cmdText, dataSet, tableName, null);
	        }
	        catch
	        {
		        throw;
	        }
        }

        /// <summary>
        /// Parameterised transaction fill into default-named tables.
        /// </summary>
        public static void FillTransactionDataSetWithParameters(IDbTransaction trans, CommandType cmdType, string cmdText, DataSet dataSet, params IDataParameter[] cmdParameters)
        {
            try
            {
                FillTransactionDataSetCore(trans, cmdType, cmdText, dataSet, null, cmdParameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Transaction form of FillDataSetCore, with the same provider dispatch and tableName
        /// handling. The command carries trans, and there is no finally block, so the connection
        /// stays open.
        /// </summary>
        public static void FillTransactionDataSetCore(IDbTransaction trans, CommandType cmdType, string cmdText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters) 
        {
            try 
	        {
		        IDbConnection conn = trans.Connection;
                IDbCommand comm = conn.CreateCommand();
                PrepareCommand(comm, conn, trans, cmdType, cmdText, cmdParameters);

                string cn = conn.GetType().ToString();

                //we cannot find any exactly way to use on way.So DO NOT simplify it as the new dotnet framework(4.0).
                if (cn.Equals("System.Data.SqlClient.SqlConnection"))
                {
                    SqlDataAdapter da = new SqlDataAdapter(comm as SqlCommand);
                    if (tableName != null)
                    {
                        da.Fill(dataSet, tableName);
                    } else 
                    {
                        da.Fill(dataSet);
                    }
                }
                else if (cn.Equals("System.Data.OleDb.OleDbConnection"))
                {
                    OleDbDataAdapter da = new OleDbDataAdapter(comm as OleDbCommand);
                    if (tableName != null) 
                    {
                        da.Fill(dataSet, tableName);
                    } else 
                    {
                        da.Fill(dataSet);
                    }
                }
                else if (cn.Equals("System.Data.OracleClient.OracleConnection"))
                {
                    OracleDataAdapter da = new OracleDataAdapter(comm as OracleCommand);

                    if (tableName != null)
                    {
                        da.Fill(dataSet, tableName);
                    }
                    else
                    {
                        da.Fill(dataSet);
                    }
                }
                else if (conn.GetType().ToString().Equals("System.Data.Odbc.OdbcConnection"))
                {
                    OdbcDataAdapter da = new OdbcDataAdapter(comm as OdbcCommand);
                    
                    if (tableName != null)
                    {
                        da.Fill(dataSet, tableName);
                    }
                    else
                    {
                        da.Fill(dataSet);
                    }
                }
                // Detaches the parameters so later commands in the transaction can reuse them.
                comm.Parameters.Clear();
	        }
	        catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch 
	        {
		        throw;
	        }
        }
        #endregion

        #region ExecuteIList
        /// <summary>
        /// Parameterless mapping query that runs on a connection.
        /// </summary>
        public static IEnumerable<T> Execute<T>(IDbConnection conn, CommandType cmdType, string cmdText) where T : class, new() 
        {
            try 
	        {	        
		        return Execute<T>(conn, cmdType, cmdText, (System.Data.IDataParameter[])null); //if no paramters, give a NULL caller
	        }
	        catch
	        {
		        throw;
	        }
        }

        /// <summary>
        /// Fills a local DataSet with the matching provider adapter, then maps the rows of its
        /// first table to T. Returns null, not an empty sequence, when the query yields no table or
        /// a table with zero rows, so callers must check for null. conn is closed in the finally
        /// block.
        /// </summary>
        public static IEnumerable<T> Execute<T>(IDbConnection conn, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            try
            {
                IDbCommand comm = conn.CreateCommand();
                PrepareCommand(comm, conn, null, cmdType, cmdText, cmdParameters);

                // A local DataSet, so the intermediate tables never reach the caller.
                DataSet ds = new DataSet();
                string cn = conn.GetType().ToString();

                if (cn.Equals("System.Data.SqlClient.SqlConnection"))
                {
                    new System.Data.SqlClient.SqlDataAdapter(comm as System.Data.SqlClient.SqlCommand).Fill(ds);
                }
                else if (cn.Equals("System.Data.OleDb.OleDbConnection"))
                {
                    new System.Data.OleDb.OleDbDataAdapter(comm as System.Data.OleDb.OleDbCommand).Fill(ds);
                }
                else if (cn.Equals("System.Data.OracleClient.OracleConnection"))
                {
                    new System.Data.OracleClient.OracleDataAdapter(comm as System.Data.OracleClient.OracleCommand).Fill(ds);
                }
                else if (cn.Equals("System.Data.Odbc.OdbcConnection"))
                {
                    new System.Data.Odbc.OdbcDataAdapter(comm as System.Data.Odbc.OdbcCommand).Fill(ds);
                }

                IEnumerable<T> ie = null;
                // The table count check guards the Tables[0] indexer. With 0 tables or 0 rows, ie
                // keeps its null value.
                if (ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
                {
                    // Only the first result table is mapped. ToList<T> comes from
                    // DorleRen.Extension and creates a T per row, which is why T needs a public
                    // parameterless constructor.
                    ie = ds.Tables[0].ToList<T>();
                }

                // Detaches the caller's parameters before returning.
                comm.Parameters.Clear();
                return ie;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes conn whether the mapping succeeded or threw.
                conn.Close();
            }
        }

        /// <summary>
        /// Parameterless mapping query inside a transaction.
        /// </summary>
        public static IEnumerable<T> Execute<T>(IDbTransaction trans, CommandType cmdType, string cmdText) where T : class, new()
        {
            try
            {
                return Execute<T>(trans, cmdType, cmdText, (System.Data.IDataParameter[])null); //if no paramters, give a NULL caller
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same steps and null-on-empty rule as the connection form, but the command runs in trans
        /// and the connection is left open.
        /// </summary>
        public static IEnumerable<T> Execute<T>(IDbTransaction trans, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            try
            {
                IDbConnection conn = trans.Connection;
                IDbCommand comm = conn.CreateCommand();
                PrepareCommand(comm, conn, trans, cmdType, cmdText, cmdParameters);

                DataSet ds = new DataSet();
                string cn = conn.GetType().ToString();

                if (cn.Equals("System.Data.SqlClient.SqlConnection"))
                {
                    new System.Data.SqlClient.SqlDataAdapter(comm as System.Data.SqlClient.SqlCommand).Fill(ds);
                }
                else if (cn.Equals("System.Data.OleDb.OleDbConnection"))
                {
                    new System.Data.OleDb.OleDbDataAdapter(comm as System.Data.OleDb.OleDbCommand).Fill(ds);
                }
                else if (cn.Equals("System.Data.OracleClient.OracleConnection"))
                {
                    new System.Data.OracleClient.OracleDataAdapter(comm as System.Data.OracleClient.OracleCommand).Fill(ds);
                }
                else if (cn.Equals("System.Data.Odbc.OdbcConnection"))
                {
                    new System.Data.Odbc.OdbcDataAdapter(comm as System.Data.Odbc.OdbcCommand).Fill(ds);
                }

                IEnumerable<T> ie = null;
                // For example, a query that returns a table with 0 rows makes this method return
                // null.
                if (ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
                {
                    ie = ds.Tables[0].ToList<T>();
                }

                comm.Parameters.Clear();
                return ie;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Execute
        /// <summary>
        /// Parameterless non-query using the Execute overload.
        /// </summary>
        public static int Execute(IDbConnection conn, CommandType cmdType, string cmdText)
        {
            try
            {
                return Execute(conn, cmdType, cmdText, (IDataParameter[])null); //if no paramters, give a NULL caller
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same steps and result as ExecuteNonQueryWithParameters: opens conn if needed, returns
        /// the affected-row count and closes conn in the finally block.
        /// </summary>
        public static int Execute(IDbConnection conn, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbCommand comm = conn.CreateCommand();
                PrepareCommand(comm, conn, null, cmdType, cmdText, cmdParameters);

                int affected = comm.ExecuteNonQuery();
                comm.Parameters.Clear();

                return affected;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Parameterless non-query inside a transaction.
        /// </summary>
        public static int Execute(IDbTransaction trans, CommandType cmdType, string cmdText)
        {
            try
            {
                return Execute(trans, cmdType, cmdText, (IDataParameter[])null); //if no paramters, give a NULL caller
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the affected-row count of a command run in trans. There is no finally block, so
        /// trans.Connection stays open for the transaction's further work.
        /// </summary>
        public static int Execute(IDbTransaction trans, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            try
            {
                IDbConnection conn = trans.Connection;
                IDbCommand comm = conn.CreateCommand();
                PrepareCommand(comm, conn, trans, cmdType, cmdText, cmdParameters);

                int affected = comm.ExecuteNonQuery();
                comm.Parameters.Clear();

                return affected;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.SQL_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OracleClient.OracleException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ORACLE_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.OLEDB_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                throw new Framework.QueryEngine.QEException("Framework.QueryEngine.Support.ODBC_DBHELPER_SETPARAMETER_EXCEPTION", e);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Shared setup for every command. Opens conn unless its state is Open, sets the command's
        /// connection, type and text, attaches trans when one is given and appends the parameters
        /// in array order. Positional providers such as OLE DB and ODBC bind '?' placeholders by
        /// that order.
        /// </summary>
        private static void PrepareCommand(IDbCommand cmd, IDbConnection conn, IDbTransaction trans, CommandType cmdType, string cmdText, IDataParameter[] cmdParameters)
        {
            // An already open connection is reused as it is, including one the caller opened.
            if (!conn.State.Equals(ConnectionState.Open))
            {
                conn.Open();
            }

            cmd.Connection = conn;
            cmd.CommandType = cmdType;
            cmd.CommandText = cmdText;

            // A null trans leaves the command's Transaction unset, as in the connection-based
            // methods.
            if (trans != null)
            {
                cmd.Transaction = trans;
            }

            // A null array from the parameterless overloads adds nothing, and so does an empty
            // array.
            if (cmdParameters != null)
            {
                foreach (IDataParameter parameter in cmdParameters)
                {
                    // Each element must implement IDbDataParameter, or the cast throws an
                    // InvalidCastException that the callers rethrow unchanged. A parameter also
                    // has to belong to the command's provider; the Build methods meet that by
                    // creating it from the same connection type.
                    cmd.Parameters.Add((IDbDataParameter)parameter);
                }
            }
        }
    }
}
