/*
 * Wraps ADO.NET command execution for several database providers behind IDbConnection and
 * IDbTransaction, so callers can build parameters and run non-query, scalar, reader, DataSet and
 * entity-list queries without naming a provider type. Each public overload either forwards to a
 * fuller overload with null or zero defaults, or, in its full form, creates a command on the
 * connection, hands it to PrepareCommand to open the connection and set text, type, transaction
 * and parameters, executes it, then clears the command's parameters. Connection overloads close
 * the connection in a finally block, while transaction overloads leave it open for the
 * transaction. DataSet and entity queries pick a provider-specific DbDataAdapter by comparing the
 * connection's runtime type name with fixed strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Dm;
using DorleRen.Extension;
using MySqlConnector;
using System.Data.OracleClient;
using Npgsql;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;
using FirebirdSql.Data.FirebirdClient;

namespace DorleRen.Framework.QueryEngine
{
    /// <summary>
    /// ADO.NET 通用提供程序共有达成的事实对象模型
    /// </summary>
    internal sealed class CommonDataAccess
    {
        /// <summary>
        /// The private constructor keeps the type from being instantiated; every member is static,
        /// so callers use CommonDataAccess.Method(...) directly.
        /// </summary>
        private CommonDataAccess() { }

        /// <summary>
        /// 创建数据库参数对象
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="name">参数名称</param>
        /// <param name="type">参数类型</param>
        /// <param name="direction">参数值的方向</param>
        /// <returns>返回IDataParameter对象</returns>
        public static IDataParameter CreateParameter(IDbConnection conn, string name, DbType type, ParameterDirection direction)
        {
            // Forwards with size 0 and a null value, which the full overload reads as leave Size
            // and Value untouched, so the parameter keeps the provider's defaults for both.
            try
            {
                return CreateParameter(conn, name, type, 0, direction, null);
            }
            catch
            {
                // The bare throw rethrows the caught exception unchanged with its original stack
                // trace, so this try/catch adds no handling; the same pattern wraps every method
                // below.
                throw;
            }
        }

        /// <summary>
        /// 创建数据库参数对象
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="name">参数名称</param>
        /// <param name="type">参数类型</param>
        /// <param name="size">参数大小</param>
        /// <param name="direction">参数值的方向</param>
        /// <returns>返回IDataParameter对象</returns>
        public static IDataParameter CreateParameter(IDbConnection conn, string name, DbType type, int size, ParameterDirection direction)
        {
            // Passes a null value so only name, type, size and direction are set; a size of 0 here
            // behaves exactly like the overload without a size.
            try
            {
                return CreateParameter(conn, name, type, size, direction, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 创建数据库参数对象
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="name">参数名称</param>
        /// <param name="type">参数类型</param>
        /// <param name="direction">参数值的方向</param>
        /// <param name="val">参数值</param>
        /// <returns>返回IDataParameter对象</returns>
        public static IDataParameter CreateParameter(IDbConnection conn, string name, DbType type, ParameterDirection direction, object val)
        {
            try
            {
                // Size 0 is forwarded, so the full overload skips Size while still assigning val
                // when it is non-null.
                return CreateParameter(conn, name, type, 0, direction, val);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 创建数据库参数对象
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="name">参数名称</param>
        /// <param name="type">参数类型</param>
        /// <param name="size">参数大小</param>
        /// <param name="direction">参数值的方向</param>
        /// <param name="val">参数值</param>
        /// <returns>返回IDataParameter对象</returns>
        public static IDataParameter CreateParameter(IDbConnection conn, string name, DbType type, int size, ParameterDirection direction, object val)
        {
            // Builds the parameter through a command from the caller's own connection, so the
            // object returned is that provider's concrete parameter type, which the same
            // provider's command accepts later in PrepareCommand.
            try
            {
                // 创建IDbDataParameter对象
                var para = conn.CreateCommand().CreateParameter();

                // The name is copied verbatim, so any prefix the provider expects, such as @ or :,
                // must already be part of name.
                para.ParameterName = name;
                // An explicit DbType is set on every parameter, including output ones that have no
                // value from which a type could be inferred.
                para.DbType = type;

                // 0 is the no-size sentinel: only a non-zero size is written. For example size 50
                // on a string parameter sets Size to 50, while size 0 leaves Size as the provider
                // created it.
                if (size != 0)
                    para.Size = size;

                // Direction is always assigned; for Output, InputOutput or ReturnValue the caller
                // reads the result back from this same object after the command has run.
                para.Direction = direction;

                // A null val means no value and is skipped, so Value keeps its default; to send
                // SQL NULL a caller passes DBNull.Value, which is non-null and is therefore
                // assigned.
                if (val != null)
                    para.Value = val;

                // 返回IDataParameter对象
                return para;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 创建数据库参数对象
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="name">参数名称</param>
        /// <param name="type">参数类型</param>
        /// <param name="direction">参数值的方向</param>
        /// <returns>返回IDataParameter对象</returns>
        public static IDataParameter CreateParameter(IDbTransaction trans, string name, DbType type, ParameterDirection direction)
        {
            // Transaction counterpart of the connection overloads: forwards with size 0 and a null
            // value, giving the same defaults.
            try
            {
                return CreateParameter(trans, name, type, 0, direction, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 创建数据库参数对象
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="name">参数名称</param>
        /// <param name="type">参数类型</param>
        /// <param name="size">参数大小</param>
        /// <param name="direction">参数值的方向</param>
        /// <returns>返回IDataParameter对象</returns>
        public static IDataParameter CreateParameter(IDbTransaction trans, string name, DbType type, int size, ParameterDirection direction)
        {
            try
            {
                // Null value only; name, type, size and direction are set by the full transaction
                // overload.
                return CreateParameter(trans, name, type, size, direction, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 创建数据库参数对象
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="name">参数名称</param>
        /// <param name="type">参数类型</param>
        /// <param name="direction">参数值的方向</param>
        /// <param name="val">参数值</param>
        /// <returns>返回IDataParameter对象</returns>
        public static IDataParameter CreateParameter(IDbTransaction trans, string name, DbType type, ParameterDirection direction, object val)
        {
            try
            {
                // Size 0 is forwarded, so Size stays at the provider default while val is still
                // assigned when non-null.
                return CreateParameter(trans, name, type, 0, direction, val);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 创建数据库参数对象
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="name">参数名称</param>
        /// <param name="type">参数类型</param>
        /// <param name="size">参数大小</param>
        /// <param name="direction">参数值的方向</param>
        /// <param name="val">参数值</param>
        /// <returns>返回IDataParameter对象</returns>
        public static IDataParameter CreateParameter(IDbTransaction trans, string name, DbType type, int size, ParameterDirection direction, object val)
        {
            // Same steps as the connection overload, but the factory command comes from
            // trans.Connection, so trans must still carry a connection; if Connection is null this
            // line throws a NullReferenceException.
            try
            {
                // 创建IDbDataParameter对象
                var para = trans.Connection.CreateCommand().CreateParameter();

                para.ParameterName = name;
                para.DbType = type;

                // Same zero-size sentinel as the connection overload: size 0 leaves Size
                // unchanged.
                if (size != 0)
                    para.Size = size;

                para.Direction = direction;

                // Null again means leave Value unset, not SQL NULL.
                if (val != null)
                    para.Value = val;

                // 返回IDataParameter对象
                return para;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行非查询类(增删改)Sql语句或获取一组存储过程值
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <returns>受影响的行数</returns>
        public static int ExecuteNonQuery(IDbConnection conn, CommandType cmdType, string cmdText)
        {
            try
            {
                // The cast makes null bind as the whole params array rather than as one null
                // element, so PrepareCommand sees cmdParameters == null and adds no parameters.
                return ExecuteNonQuery(conn, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行非查询类(增删改)Sql语句或获取一组存储过程值
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="cmdParameters">IDataParameter对象</param>
        /// <returns>受影响的行数</returns>
        public static int ExecuteNonQuery(IDbConnection conn, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Runs the command once and returns the count the provider reports from
            // ExecuteNonQuery; for statements other than INSERT, UPDATE or DELETE this is commonly
            // -1, so it is not an exact row count for every command type.
            try
            {
                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();

                // 装备IDbCommand对象
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParameters);

                // 执行目标Sql语句
                int val = cmd.ExecuteNonQuery();

                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();

                // 返回val
                return val;
            }
            catch
            {
                throw;
            }
            finally
            {
                // The connection is closed on both success and failure, even if the caller opened
                // it before the call; a later call still works because PrepareCommand reopens any
                // connection that is not Open.
                conn.Close();
            }
        }

        /// <summary>
        /// 执行非查询类(增删改)Sql语句或获取一组存储过程值
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <returns>受影响的行数</returns>
        public static int ExecuteNonQuery(IDbTransaction trans, CommandType cmdType, string cmdText)
        {
            try
            {
                // Forwards a null parameter array, for the same reason as the connection
                // overload's cast.
                return ExecuteNonQuery(trans, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行非查询类(增删改)Sql语句或获取一组存储过程值
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="cmdParameters">IDataParameter对象</param>
        /// <returns>受影响的行数</returns>
        public static int ExecuteNonQuery(IDbTransaction trans, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Runs on trans.Connection with cmd.Transaction set and never closes the connection,
            // since the transaction still has to commit or roll back on it.
            try
            {
                // 获取当前事务连接对象
                var conn = trans.Connection;

                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();

                // 装备IDbCommand对象
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParameters);

                // 执行目标Sql语句
                int val = cmd.ExecuteNonQuery();

                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();

                // 返回val
                return val;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询得到一个DataReader值数据流
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <returns>IDataReader对象</returns>
        public static IDataReader ExecuteReader(IDbConnection conn, CommandType cmdType, string cmdText)
        {
            try
            {
                // Forwards with a null parameter array to the overload that runs the query on a
                // cloned connection.
                return ExecuteReader(conn, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询得到一个DataReader值数据流
        /// </summary>
        /// <param name="_conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="cmdParameters">IDataParameter对象</param>
        /// <returns>IDataReader对象</returns>
        /// <exception cref="Exception">发生异常操作</exception>
        public static IDataReader ExecuteReader(IDbConnection _conn, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // This reader overload does not use _conn itself. It clones it, runs the command on the
            // copy and returns a reader that is still bound to the open copy. The finally block
            // then closes only _conn. Closing the returned reader closes the copy.
            try
            {
                // 创建IDbConnection对象 拷贝连接对象
                IDbConnection conn = (IDbConnection)((ICloneable)_conn).Clone();

                // The clone keeps the connection string as _conn was given it (the string read
                // back from an opened connection has lost its password). PrepareCommand then opens
                // the copy, because a copy that has never been opened is not in the Open state.

                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();
                // Reaching this point means _conn implemented ICloneable; the cast above throws
                // InvalidCastException for a connection type that does not.
                IDataReader val;
                // The inner try covers only preparation and execution, the steps during which no
                // reader yet exists; the parameter clear and the return come after it.
                try
                {
                    // 装备IDbCommand对象
                    PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParameters);

                    // 执行目标Sql语句
                    val = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                }
                catch
                {
                    // No reader holds the copy, so it is closed here.
                    conn.Close();
                    // The exception is rethrown so the outer finally still runs and closes _conn
                    // as well.
                    throw;
                }

                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();

                // 返回val
                return val;
            }
            catch
            {
                // Whether the call returns or throws, a _conn that was Open on entry comes back
                // Closed, even though the query itself ran on the clone.
                throw;
            }
            finally
            {
                // 关闭数据库链接
                if (!_conn.State.Equals(ConnectionState.Closed))
                    _conn.Close();
            }
        }

        /// <summary>
        /// 执行查询得到一个DataReader值数据流
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <returns>IDataReader对象</returns>
        public static IDataReader ExecuteReader(IDbTransaction trans, CommandType cmdType, string cmdText)
        {
            try
            {
                // Forwards with a null parameter array to the transaction reader overload.
                return ExecuteReader(trans, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询得到一个DataReader值数据流
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="cmdParameters">IDataParameter对象</param>
        /// <returns>IDataReader对象</returns>
        public static IDataReader ExecuteReader(IDbTransaction trans, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // The command runs on the transaction's connection and is enlisted in trans, so it
            // sees the transaction's uncommitted changes. The connection is left open because the
            // transaction still needs it; the reader must be closed before its next command.
            try
            {
                // 获取当前事务连接对象
                var conn = trans.Connection;

                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();
                // 装备IDbCommand对象
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParameters);

                // 执行目标Sql语句
                IDataReader val = cmd.ExecuteReader();

                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();

                // 返回val
                return val;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询得返回第一行第一列值
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <returns>第一行第一列值</returns>
        public static object ExecuteScalar(IDbConnection conn, CommandType cmdType, string cmdText)
        {
            try
            {
                // Forwards with a null parameter array; the full overload closes the connection
                // afterwards.
                return ExecuteScalar(conn, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询得返回第一行第一列值
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="cmdParameters">IDataParameter对象</param>
        /// <returns>第一行第一列值</returns>
        public static object ExecuteScalar(IDbConnection conn, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // ExecuteScalar yields the first column of the first row and ignores the rest; an
            // empty result gives null and a SQL NULL cell gives DBNull.Value, so callers must
            // check both before converting.
            try
            {
                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();

                // 装备IDbCommand对象
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParameters);

                // 执行目标Sql语句
                object val = cmd.ExecuteScalar();

                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();

                // 返回1行1列
                return val;
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closed unconditionally, like ExecuteNonQuery; the scalar has already been read
                // into val, so closing here cannot lose it.
                conn.Close();
            }
        }

        /// <summary>
        /// 执行查询得返回第一行第一列值
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <returns>第一行第一列值</returns>
        public static object ExecuteScalar(IDbTransaction trans, CommandType cmdType, string cmdText)
        {
            try
            {
                // Forwards with a null parameter array to the transaction scalar overload.
                return ExecuteScalar(trans, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询得返回第一行第一列值
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="cmdParameters">IDataParameter对象</param>
        /// <returns>第一行第一列值</returns>
        public static object ExecuteScalar(IDbTransaction trans, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Transaction form of the scalar query: the same null or DBNull results, and the
            // connection is left open for the transaction.
            try
            {
                // 获取当前事务连接对象
                var conn = trans.Connection;

                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();

                // 装备IDbCommand对象
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParameters);

                // 执行目标Sql语句
                object val = cmd.ExecuteScalar();

                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();

                // 返回1行1列
                return val;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询并返回相关数据集
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="ds">要填充结果集的DataSet对象</param>
        public static void ExecuteDataset(IDbConnection conn, CommandType cmdType, string cmdText, DataSet ds)
        {
            try
            {
                // Passes a null tableName, so the full overload calls Fill(ds) and the adapter
                // uses its default table naming (Table, Table1, and so on for further result
                // sets).
                ExecuteDataset(conn, cmdType, cmdText, ds, null, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询并返回相关数据集
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="ds">要填充结果集的DataSet对象</param>
        /// <param name="tableName">要填充结果集的表名</param>
        public static void ExecuteDataset(IDbConnection conn, CommandType cmdType, string cmdText, DataSet ds, string tableName)
        {
            try
            {
                // With a table name, Fill(ds, tableName) loads the first result into that table of
                // ds, creating it if absent, and names further result sets tableName1, tableName2,
                // and so on.
                ExecuteDataset(conn, cmdType, cmdText, ds, tableName, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询并返回相关数据集
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="ds">要填充结果集的DataSet对象</param>
        /// <param name="cmdParameters">IDataParameters对象</param>
        public static void ExecuteDataset(IDbConnection conn, CommandType cmdType, string cmdText, DataSet ds, params IDataParameter[] cmdParameters)
        {
            try
            {
                // The parameters pass straight through; tableName stays null, so the adapter's
                // default table names are used.
                ExecuteDataset(conn, cmdType, cmdText, ds, null, cmdParameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询并返回相关数据集
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="ds">要填充结果集的DataSet对象</param>
        /// <param name="tableName">要填充结果集的表名</param>
        /// <param name="cmdParameters">IDataParameters对象</param>
        public static void ExecuteDataset(IDbConnection conn, CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            // Fills ds through a provider adapter wrapped around the prepared command. The adapter
            // is chosen by the connection's full runtime type name; if no branch matches, nothing
            // runs against the database, ds stays as it was and the method returns normally.
            try
            {
                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();

                // 装备IDbCommand对象
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParameters);

                // 创建IDbAdapter对象
                if (conn.GetType().ToString().Equals("System.Data.SqlClient.SqlConnection"))
                {
                    // The adapter takes cmd as its SelectCommand, so Fill runs exactly the text,
                    // type and parameters set by PrepareCommand; since the connection is already
                    // open, Fill leaves it open, and the finally block closes it.
                    var sqlAdapter = GetSqlDataAdapter(cmd);
                    // Only null selects the unnamed Fill; any other value is passed on as the
                    // table name.
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("MySqlConnector.MySqlConnection"))
                {
                    // The as-cast inside the helper matches here because cmd came from this
                    // MySqlConnector connection's own CreateCommand.
                    var sqlAdapter = GetMySqlDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("Oracle.ManagedDataAccess.Client.OracleConnection"))
                {
                    // Taken only when the connection's full type name equals this string exactly;
                    // comparison is case-sensitive and ordinal.
                    var sqlAdapter = GetOracleDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("System.Data.SQLite.SQLiteConnection"))
                {
                    // The SQLite branch follows the same two-way Fill as the others.
                    var sqlAdapter = GetSQLiteDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("Npgsql.NpgsqlConnection"))
                {
                    // The comparisons run in order, and since the type names differ, at most one
                    // branch fills ds.
                    var sqlAdapter = GetNpgsqlDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("System.Data.OleDb.OleDbConnection"))
                {
                    // OleDb branch; the adapter runs the command with the positional parameters
                    // PrepareCommand attached.
                    var sqlAdapter = GetOleDbDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("System.Data.Odbc.OdbcConnection"))
                {
                    // Odbc branch, built the same way through GetOdbcDataAdapter.
                    var sqlAdapter = GetOdbcDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("Dm.DmConnection"))
                {
                    // The Dm branch wraps cmd in a DmDataAdapter from the Dm namespace imported at
                    // the top.
                    var sqlAdapter = GetDmDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("FirebirdSql.Data.FirebirdClient.FbConnection"))
                {
                    // Last branch; a connection whose type name is not listed falls through every
                    // branch, so ds is left unfilled.
                    var sqlAdapter = GetFbDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs after success and failure alike, so the connection is Closed when this
                // method returns, whatever its state was on entry.
                conn.Close();
            }
        }

        /// <summary>
        /// 执行查询并返回相关数据集
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="ds">要填充结果集的DataSet对象</param>
        public static void ExecuteDataset(IDbTransaction trans, CommandType cmdType, string cmdText, DataSet ds)
        {
            try
            {
                // Forwards with no table name and no parameters to the transaction DataSet
                // overload.
                ExecuteDataset(trans, cmdType, cmdText, ds, null, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询并返回相关数据集
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="ds">要填充结果集的DataSet对象</param>
        /// <param name="tableName">要填充结果集的表名</param>
        public static void ExecuteDataset(IDbTransaction trans, CommandType cmdType, string cmdText, DataSet ds, string tableName)
        {
            try
            {
                // Forwards the table name with a null parameter array.
                ExecuteDataset(trans, cmdType, cmdText, ds, tableName, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询并返回相关数据集
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="ds">要填充结果集的DataSet对象</param>
        /// <param name="cmdParameters">IDataParameters对象</param>
        public static void ExecuteDataset(IDbTransaction trans, CommandType cmdType, string cmdText, DataSet ds, params IDataParameter[] cmdParameters)
        {
            try
            {
                // Forwards the parameters with a null table name, so default table naming applies.
                ExecuteDataset(trans, cmdType, cmdText, ds, null, cmdParameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询并返回相关数据集
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="ds">要填充结果集的DataSet对象</param>
        /// <param name="tableName">要填充结果集的表名</param>
        /// <param name="cmdParameters">IDataParameters对象</param>
        public static void ExecuteDataset(IDbTransaction trans, CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
        {
            // Same adapter selection as the connection overload, but the command is enlisted in
            // trans and the connection is not closed afterwards.
            try
            {
                // 获取当前事务连接对象
                var conn = trans.Connection;

                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();

                // 装备IDbCommand对象
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParameters);

                // 创建IDbAdapter对象
                if (conn.GetType().ToString().Equals("System.Data.SqlClient.SqlConnection"))
                {
                    // Fill finds the connection already open and leaves it open, which the
                    // transaction needs for its later commit or rollback.
                    var sqlAdapter = GetSqlDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("MySqlConnector.MySqlConnection"))
                {
                    var sqlAdapter = GetMySqlDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("Oracle.ManagedDataAccess.Client.OracleConnection"))
                {
                    var sqlAdapter = GetOracleDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("System.Data.SQLite.SQLiteConnection"))
                {
                    var sqlAdapter = GetSQLiteDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("Npgsql.NpgsqlConnection"))
                {
                    var sqlAdapter = GetNpgsqlDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("System.Data.OleDb.OleDbConnection"))
                {
                    var sqlAdapter = GetOleDbDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("System.Data.Odbc.OdbcConnection"))
                {
                    var sqlAdapter = GetOdbcDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("Dm.DmConnection"))
                {
                    var sqlAdapter = GetDmDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                else if (conn.GetType().ToString().Equals("FirebirdSql.Data.FirebirdClient.FbConnection"))
                {
                    // As in the connection overload, an unknown connection type falls through
                    // every branch and leaves ds unfilled.
                    var sqlAdapter = GetFbDataAdapter(cmd);
                    if (tableName == null)
                        sqlAdapter.Fill(ds);
                    else
                        sqlAdapter.Fill(ds, tableName);
                }
                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行应用查询并返回结果集
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <returns>List 类型结果集</returns>
        public static IEnumerable<T> Execute<T>(IDbConnection conn, CommandType cmdType, string cmdText) where T : class, new()
        {
            try
            {
                // Forwards with a null parameter array; the result is null when nothing is
                // returned.
                return Execute<T>(conn, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行应用查询并返回结果集
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="cmdParameters">IDataParameters对象</param>
        /// <returns>List 类型结果集</returns>
        public static IEnumerable<T> Execute<T>(IDbConnection conn, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            // Loads the whole result into a new DataSet, then maps only its first table to T; any
            // further result sets are read into memory but discarded.
            try
            {
                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();

                // 装备IDbCommand对象
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParameters);

                // 执行目标Sql语句
                DataSet dsResult = new DataSet();

                // 填充结果集
                if (conn.GetType().ToString().Equals("System.Data.SqlClient.SqlConnection"))
                {
                    // No table name is passed here because only Tables[0] is read later.
                    GetSqlDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("MySqlConnector.MySqlConnection"))
                {
                    GetMySqlDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("Oracle.ManagedDataAccess.Client.OracleConnection"))
                {
                    GetOracleDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("System.Data.SQLite.SQLiteConnection"))
                {
                    GetSQLiteDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("Npgsql.NpgsqlConnection"))
                {
                    GetNpgsqlDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("System.Data.OleDb.OleDbConnection"))
                {
                    GetOleDbDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("System.Data.Odbc.OdbcConnection"))
                {
                    GetOdbcDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("Dm.DmConnection"))
                {
                    GetDmDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("FirebirdSql.Data.FirebirdClient.FbConnection"))
                {
                    GetFbDataAdapter(cmd).Fill(dsResult);
                }

                // Starts as null rather than an empty sequence, so callers get null when the query
                // returned no table, when the first table had zero rows, or when no adapter branch
                // matched the connection type.
                IEnumerable<T> entities = null;
                // Both checks are needed: Tables.Count keeps Tables[0] from throwing when nothing
                // was filled, and Rows.Count skips mapping an empty table. For example a SELECT
                // that matches no rows yields one table with 0 rows, so entities stays null.
                if (dsResult.Tables.Count != 0 && dsResult.Tables[0].Rows.Count != 0)
                {
                    // Rows are turned into T by the ToList<T> extension from DorleRen.Extension;
                    // the class, new() constraint guarantees T has a public parameterless
                    // constructor.
                    entities = dsResult.Tables[0].ToList<T>();
                }

                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();

                // The rows already live in the in-memory DataSet, so closing the connection in
                // finally does not affect what is returned.
                return entities;
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closed after every call, as in the other connection overloads.
                conn.Close();
            }
        }

        /// <summary>
        /// 执行应用查询并返回结果集
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <returns>List 类型结果集</returns>
        public static IEnumerable<T> Execute<T>(IDbTransaction trans, CommandType cmdType, string cmdText) where T : class, new()
        {
            try
            {
                // Forwards with a null parameter array to the transaction entity overload.
                return Execute<T>(trans, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行应用查询并返回结果集
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="cmdParameters">IDataParameters对象</param>
        /// <returns>List 类型结果集</returns>
        public static IEnumerable<T> Execute<T>(IDbTransaction trans, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters) where T : class, new()
        {
            // Transaction form of Execute<T>: the DataSet is filled inside trans, so it includes
            // changes made earlier in the same transaction, and the connection stays open.
            try
            {
                // 获取当前事务连接对象
                var conn = trans.Connection;

                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();

                // 装备IDbCommand对象
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParameters);

                // 执行目标Sql语句
                DataSet dsResult = new DataSet();

                // 填充结果集
                if (conn.GetType().ToString().Equals("System.Data.SqlClient.SqlConnection"))
                {
                    GetSqlDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("MySqlConnector.MySqlConnection"))
                {
                    GetMySqlDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("Oracle.ManagedDataAccess.Client.OracleConnection"))
                {
                    GetOracleDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("System.Data.SQLite.SQLiteConnection"))
                {
                    GetSQLiteDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("Npgsql.NpgsqlConnection"))
                {
                    GetNpgsqlDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("System.Data.OleDb.OleDbConnection"))
                {
                    GetOleDbDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("System.Data.Odbc.OdbcConnection"))
                {
                    GetOdbcDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("Dm.DmConnection"))
                {
                    GetDmDataAdapter(cmd).Fill(dsResult);
                }
                else if (conn.GetType().ToString().Equals("FirebirdSql.Data.FirebirdClient.FbConnection"))
                {
                    GetFbDataAdapter(cmd).Fill(dsResult);
                }

                IEnumerable<T> entities = null;
                // Same null-on-empty rule as the connection overload: no table or zero rows leave
                // entities null.
                if (dsResult.Tables.Count != 0 && dsResult.Tables[0].Rows.Count != 0)
                {
                    entities = dsResult.Tables[0].ToList<T>();
                }

                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();

                return entities;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行应用并返受影响的行数
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <returns>受影响的行数</returns>
        public static int Execute(IDbConnection conn, CommandType cmdType, string cmdText)
        {
            try
            {
                // Forwards with a null parameter array.
                return Execute(conn, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行应用并返受影响的行数
        /// </summary>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="cmdParameters">IDataParameters对象</param>
        /// <returns>受影响的行数</returns>
        public static int Execute(IDbConnection conn, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Same steps and result as ExecuteNonQuery(conn, ...): returns the reported
            // affected-row count and closes the connection afterwards.
            try
            {
                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();

                // 装备IDbCommand对象
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParameters);

                // 执行目标Sql语句
                int val = cmd.ExecuteNonQuery();

                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();

                return val;
            }
            catch
            {
                throw;
            }
            finally
            {
                // The connection is closed whether or not the command succeeded.
                conn.Close();
            }
        }

        /// <summary>
        /// 执行应用并返受影响的行数
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <returns>受影响的行数</returns>
        public static int Execute(IDbTransaction trans, CommandType cmdType, string cmdText)
        {
            try
            {
                // Forwards with a null parameter array to the transaction overload.
                return Execute(trans, cmdType, cmdText, (IDataParameter[])null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 执行应用并返受影响的行数
        /// </summary>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="cmdParameters">IDataParameters对象</param>
        /// <returns>受影响的行数</returns>
        public static int Execute(IDbTransaction trans, CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
        {
            // Mirrors ExecuteNonQuery(trans, ...): the command is enlisted in trans, and the
            // connection is left open.
            try
            {
                // 获取当前事务连接对象
                var conn = trans.Connection;

                // 创建IDbCommand对象
                IDbCommand cmd = conn.CreateCommand();

                // 装备IDbCommand对象
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParameters);

                // 执行目标Sql语句
                int val = cmd.ExecuteNonQuery();

                // 清除IDataParameter对象中的所有参数
                cmd.Parameters.Clear();

                return val;
            }
            catch
            {
                throw;
            }
        }

        #region 内部方法

        /// <summary>
        /// 装备IDbCommand对象
        /// </summary>
        /// <param name="cmd">IDbCommand对象</param>
        /// <param name="conn">IDbConnection数据库连接</param>
        /// <param name="trans">IDbTransaction事务</param>
        /// <param name="cmdType">命令类型(存储过程,命令文本或其它)</param>
        /// <param name="cmdText">存储过程名称或Sql语句</param>
        /// <param name="cmdParameters">IDataParameters对象</param>
        private static void PrepareCommand(IDbCommand cmd, IDbConnection conn, IDbTransaction trans, CommandType cmdType, string cmdText, IDataParameter[] cmdParameters)
        {
            // Opens the connection whenever its state is anything but Open, so callers may pass a
            // closed connection; this lets connection overloads be called again after their
            // finally has closed it.
            if (!conn.State.Equals(ConnectionState.Open))
                conn.Open();

            // 设定连接对象
            cmd.Connection = conn;

            // 设定命令类型
            cmd.CommandType = cmdType;

            // 设定 Sql语句或存储过程名称
            cmd.CommandText = cmdText;

            // 如果IDbTransaction对象不为空
            if (trans != null)
                cmd.Transaction = trans;

            // 设定参数
            if (cmdParameters != null)
            {
                // The foreach casts each element to IDbDataParameter, so an element that
                // implements only IDataParameter throws InvalidCastException; order is kept, which
                // matters for OleDb and Odbc, which bind ? placeholders by position.
                foreach (IDbDataParameter parm in cmdParameters)
                    cmd.Parameters.Add(parm);
            }
        }

        #region 获取Adapter

        /// <summary>
        /// 获取SqlDataAdapter对象
        /// </summary>
        /// <param name="Cmd">IDbCmomand对象</param>
        /// <returns>SqlDataAdapter对象</returns>
        private static DbDataAdapter GetSqlDataAdapter(IDbCommand Cmd)
        {
            // Cmd is passed to the adapter constructor, which makes it the SelectCommand that Fill
            // executes.
            DbDataAdapter sqlAdapter = null;

            // The as-cast matches because callers use this helper only after the connection's type
            // name equals the SqlConnection name, so Cmd came from a SqlConnection.
            sqlAdapter = new SqlDataAdapter(Cmd as SqlCommand);

            // Returned as the DbDataAdapter base type so every branch can call the same Fill(ds)
            // and Fill(ds, tableName) overloads.
            return sqlAdapter;
        }

        /// <summary>
        /// 获取MySqlDataAdapter对象
        /// </summary>
        /// <param name="Cmd">IDbCmomand对象</param>
        /// <returns>MySqlDataAdapter对象</returns>
        private static DbDataAdapter GetMySqlDataAdapter(IDbCommand Cmd)
        {
            // MySqlConnector counterpart; the command built by MySqlConnection.CreateCommand
            // becomes the adapter's SelectCommand.
            DbDataAdapter sqlAdapter = null;

            sqlAdapter = new MySqlDataAdapter(Cmd as MySqlCommand);

            return sqlAdapter;
        }

        /// <summary>
        /// Builds the adapter for the Oracle branch from the OracleDataAdapter type in the imported
        /// System.Data.OracleClient namespace, typed as DbDataAdapter like the others.
        /// </summary>
        private static DbDataAdapter GetOracleDataAdapter(IDbCommand Cmd)
        {
            DbDataAdapter sqlAdapter = null;

            sqlAdapter = new OracleDataAdapter(Cmd as OracleCommand);

            return sqlAdapter;
        }

        /// <summary>
        /// SQLite counterpart of the helpers above; Cmd becomes the adapter's SelectCommand.
        /// </summary>
        private static DbDataAdapter GetSQLiteDataAdapter(IDbCommand Cmd)
        {
            DbDataAdapter sqlAdapter = null;

            sqlAdapter = new SQLiteDataAdapter(Cmd as SQLiteCommand);

            return sqlAdapter;
        }

        /// <summary>
        /// 获取NpgsqlDataAdapter对象
        /// </summary>
        /// <param name="Cmd">IDbCmomand对象</param>
        /// <returns>NpgsqlDataAdapter对象</returns>
        private static DbDataAdapter GetNpgsqlDataAdapter(IDbCommand Cmd)
        {
            // Npgsql counterpart; the adapter runs the prepared NpgsqlCommand when Fill is called.
            DbDataAdapter sqlAdapter = null;

            sqlAdapter = new NpgsqlDataAdapter(Cmd as NpgsqlCommand);

            return sqlAdapter;
        }

        /// <summary>
        /// 获取OleDbDataAdapter对象
        /// </summary>
        /// <param name="Cmd">IDbCmomand对象</param>
        /// <returns>OleDbDataAdapter对象</returns>
        private static DbDataAdapter GetOleDbDataAdapter(IDbCommand Cmd)
        {
            // OleDb counterpart; the command's positional parameters are used as attached by
            // PrepareCommand.
            DbDataAdapter sqlAdapter = null;

            sqlAdapter = new OleDbDataAdapter(Cmd as OleDbCommand);

            return sqlAdapter;
        }

        /// <summary>
        /// 获取OdbcDataAdapter对象
        /// </summary>
        /// <param name="Cmd">IDbCmomand对象</param>
        /// <returns>OdbcDataAdapter对象</returns>
        private static DbDataAdapter GetOdbcDataAdapter(IDbCommand Cmd)
        {
            // Odbc counterpart, built the same way as the other helpers.
            DbDataAdapter sqlAdapter = null;

            sqlAdapter = new OdbcDataAdapter(Cmd as OdbcCommand);

            return sqlAdapter;
        }

        /// <summary>
        /// 获取达梦DmDataAdapter对象
        /// </summary>
        /// <param name="Cmd">IDbCmomand对象</param>
        /// <returns>DmDataAdapter对象</returns>
        private static DbDataAdapter GetDmDataAdapter(IDbCommand Cmd)
        {
            // Dm counterpart, wrapping the command in the Dm provider's adapter.
            DbDataAdapter sqlAdapter = null;

            sqlAdapter = new DmDataAdapter(Cmd as DmCommand);

            return sqlAdapter;
        }

        /// <summary>
        /// 获取FbDataAdapter对象
        /// </summary>
        /// <param name="Cmd">IDbCmomand对象</param>
        /// <returns>FbDataAdapter对象</returns>
        private static DbDataAdapter GetFbDataAdapter(IDbCommand Cmd)
        {
            // Firebird counterpart used by the last branch of each adapter selection.
            DbDataAdapter sqlAdapter = null;

            sqlAdapter = new FbDataAdapter(Cmd as FbCommand);

            // Returned as DbDataAdapter so the shared Fill calls apply unchanged.
            return sqlAdapter;
        }
        #endregion

        #endregion
    }
}
