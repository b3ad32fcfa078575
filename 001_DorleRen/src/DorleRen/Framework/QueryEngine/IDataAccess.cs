using System;
using System.Data;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorleRen.Structure.Model;
using System.Data.SqlClient;

namespace DorleRen.Framework.QueryEngine
{
    public interface IDataAccess
    {
        /// <summary>
        /// 数据库类型
        /// </summary>
        DatabaseType DatabaseType { get; }
        /// <summary>
        /// 获取连接字符串
        /// </summary>
        string ConnectionString { get; }

        /// <summary>
        /// 创建一个数据库驱动参数，表示入参
        /// </summary>
        /// <param name="type">参数类型</param>
        /// <param name="size">参数存储大小</param>
        /// <param name="val">参数值</param>
        /// <returns>返回数据库驱动参数实例</returns>
        IDataParameter CreateParameterInput(string name, DbType type, int size, object val);
        /// <summary>
        /// 创建一个数据库驱动参数，表示入参
        /// </summary>
        /// <param name="type">参数类型</param>
        /// <param name="val">参数值</param>
        /// <returns>返回数据库驱动参数实例</returns>
        IDataParameter CreateParameterInput(string name, DbType type, object val);
        /// <summary>
        /// 创建一个数据库驱动参数，表示出参
        /// </summary>
        /// <param name="type">参数类型</param>
        /// <param name="size">参数存储大小</param>
        /// <returns>返回数据库驱动参数实例</returns>
        IDataParameter CreateParameterOutput(string name, DbType type, int size);
        /// <summary>
        /// 创建一个数据库驱动参数，表示出参
        /// </summary>
        /// <param name="type">参数类型</param>
        /// <returns>返回数据库驱动参数实例</returns>
        IDataParameter CreateParameterOutput(string name, DbType type);
        /// <summary>
        /// 创建一个数据库驱动参数，表示返参
        /// </summary>
        /// <returns>返回数据库驱动参数实例</returns>
        IDataParameter CreateParameterReturn();

        /// <summary>
        /// 事务处理，开始事务
        /// </summary>
        void TransactionBegin();
        /// <summary>
        /// 事务处理，提交事务
        /// </summary>
        void TransactionCommit();
        /// <summary>
        /// 事务处理，回滚事务
        /// </summary>
        void TransactionRollBack();
        /// <summary>
        /// 执行不查询的SQL操作，返回受影响的行数
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回受影响的行数</returns>
        int SqlExecuteNonQuery(string cmdText);
        /// <summary>
        /// 执行不查询的SQL操作（带参数），返回受影响的行数
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        int SqlExecuteNonQuery(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行不查询的存储过程名称，返回受影响的行数
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回受影响的行数</returns>
        int SpExecuteNonQuery(string cmdText);
        /// <summary>
        /// 执行不查询的存储过程名称（带参数），返回受影响的行数
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        int SpExecuteNonQuery(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行不查询的SQL操作，返回受影响的行数（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回受影响的行数</returns>
        Task<int> SqlExecuteNonQueryAsync(string cmdText);
        /// <summary>
        /// 执行不查询的SQL操作（带参数），返回受影响的行数（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        Task<int> SqlExecuteNonQueryAsync(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行不查询的存储过程名称，返回受影响的行数（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回受影响的行数</returns>
        Task<int> SpExecuteNonQueryAsync(string cmdText);
        /// <summary>
        /// 执行不查询的存储过程名称（带参数），返回受影响的行数（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        Task<int> SpExecuteNonQueryAsync(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的SQL操作，返回连接的游标
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回连接的游标</returns>
        IDataReader SqlExecuteReader(string cmdText);
        /// <summary>
        /// 执行查询的SQL操作（带参数），返回连接的游标
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回连接的游标</returns>
        IDataReader SqlExecuteReader(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的存储过程名称，返回连接的游标
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回连接的游标</returns>
        IDataReader SpExecuteReader(string cmdText);
        /// <summary>
        /// 执行查询的存储过程名称（带参数），返回连接的游标
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回连接的游标</returns>
        IDataReader SpExecuteReader(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的SQL操作，返回连接的游标（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回连接的游标</returns>
        Task<IDataReader> SqlExecuteReaderAsync(string cmdText);
        /// <summary>
        /// 执行查询的SQL操作（带参数），返回连接的游标（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回连接的游标</returns>
        Task<IDataReader> SqlExecuteReaderAsync(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的存储过程名称，返回连接的游标（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回连接的游标</returns>
        Task<IDataReader> SpExecuteReaderAsync(string cmdText);
        /// <summary>
        /// 执行查询的存储过程名称（带参数），返回连接的游标（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回连接的游标</returns>
        Task<IDataReader> SpExecuteReaderAsync(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的SQL操作，返回首行首列
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回首行首列</returns>
        object SqlExecuteScalar(string cmdText);
        /// <summary>
        /// 执行查询的SQL操作（带参数），返回首行首列
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回首行首列</returns>
        object SqlExecuteScalar(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的存储过程名称，返回首行首列
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回首行首列</returns>
        object SpExecuteScalar(string cmdText);
        /// <summary>
        /// 执行查询的存储过程名称（带参数），返回首行首列
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回首行首列</returns>
        object SpExecuteScalar(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的SQL操作，返回首行首列（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回首行首列</returns>
        Task<object> SqlExecuteScalarAsync(string cmdText);
        /// <summary>
        /// 执行查询的SQL操作（带参数），返回首行首列（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回首行首列</returns>
        Task<object> SqlExecuteScalarAsync(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的存储过程名称，返回首行首列（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <returns>返回首行首列</returns>
        Task<object> SpExecuteScalarAsync(string cmdText);
        /// <summary>
        /// 执行查询的存储过程名称（带参数），返回首行首列（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        /// <returns>返回首行首列</returns>
        Task<object> SpExecuteScalarAsync(string cmdText, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的SQL操作，返回DataSet
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        void SqlExecuteDataset(string cmdText, DataSet ds);
        /// <summary>
        /// 执行查询的SQL操作，返回DataSet
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="tableName">表名</param>
        void SqlExecuteDataset(string cmdText, DataSet ds, string tableName);
        /// <summary>
        /// 执行查询的SQL操作（带参数），返回DataSet
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        void SqlExecuteDataset(string cmdText, DataSet ds, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的SQL操作（带参数），返回DataSet
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="tableName">表名</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        void SqlExecuteDataset(string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的存储过程名称，返回DataSet
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        void SpExecuteDataset(string cmdText, DataSet ds);
        /// <summary>
        /// 执行查询的存储过程名称，返回DataSet
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="tableName">表名</param>
        void SpExecuteDataset(string cmdText, DataSet ds, string tableName);
        /// <summary>
        /// 执行查询的存储过程名称（带参数），返回DataSet
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        void SpExecuteDataset(string cmdText, DataSet ds, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的存储过程名称（带参数），返回DataSet
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="tableName">表名</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        void SpExecuteDataset(string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的SQL操作，返回DataSet（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        Task SqlExecuteDatasetAsync(string cmdText, DataSet ds);
        /// <summary>
        /// 执行查询的SQL操作，返回DataSet（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="tableName">表名</param>
        Task SqlExecuteDatasetAsync(string cmdText, DataSet ds, string tableName);
        /// <summary>
        /// 执行查询的SQL操作（带参数），返回DataSet（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        Task SqlExecuteDatasetAsync(string cmdText, DataSet ds, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的SQL操作（带参数），返回DataSet（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="tableName">表名</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        Task SqlExecuteDatasetAsync(string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的存储过程名称，返回DataSet（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        Task SpExecuteDatasetAsync(string cmdText, DataSet ds);
        /// <summary>
        /// 执行查询的存储过程名称，返回DataSet（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="tableName">表名</param>
        Task SpExecuteDatasetAsync(string cmdText, DataSet ds, string tableName);
        /// <summary>
        /// 执行查询的存储过程名称（带参数），返回DataSet（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        Task SpExecuteDatasetAsync(string cmdText, DataSet ds, params IDataParameter[] cmdParameters);
        /// <summary>
        /// 执行查询的存储过程名称（带参数），返回DataSet（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="ds">数据集</param>
        /// <param name="tableName">表名</param>
        /// <param name="cmdParameters">语句执行所需参数</param>
        Task SpExecuteDatasetAsync(string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters);

        /// <summary>
        /// 执行查询的SQL操作，返回类实例
        /// </summary>
        /// <typeparam name="T">返回类型</typeparam>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回类实例</returns>
        IEnumerable<T> SqlExecute<T>(string cmdText, params IDataParameter[] Params) where T : class, new();
        /// <summary>
        /// 执行查询的SQL操作，返回类实例
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="InputParams">传入参数</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回类实例</returns>
        IEnumerable<T> SqlExecute<T>(string cmdText, Object InputParams, params IDataParameter[] Params) where T : class, new();
        /// <summary>
        /// 执行不查询的SQL操作，返回受影响的行数
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        int SqlExecute(string cmdText, params IDataParameter[] Params);
        /// <summary>
        /// 执行不查询的SQL操作，返回受影响的行数
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="InputParams">传入参数</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        int SqlExecute(string cmdText, Object InputParams, params IDataParameter[] Params);
        /// <summary>
        /// 执行查询的存储过程名称，返回类实例
        /// </summary>
        /// <typeparam name="T">返回类型</typeparam>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回类实例</returns>
        IEnumerable<T> SpExecute<T>(string cmdText, params IDataParameter[] Params) where T : class, new();
        /// <summary>
        /// 执行查询的存储过程名称，返回类实例
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="InputParams">传入参数</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回类实例</returns>
        IEnumerable<T> SpExecute<T>(string cmdText, Object InputParams, params IDataParameter[] Params) where T : class, new();
        /// <summary>
        /// 执行不查询的存储过程名称，返回受影响的行数
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        int SpExecute(string cmdText, params IDataParameter[] Params);
        /// <summary>
        /// 执行不查询的存储过程名称，返回受影响的行数
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="InputParams">传入参数</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        int SpExecute(string cmdText, Object InputParams, params IDataParameter[] Params);
        /// <summary>
        /// 执行查询的SQL操作，返回类实例（异步）
        /// </summary>
        /// <typeparam name="T">返回类型</typeparam>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回类实例</returns>
        Task<IEnumerable<T>> SqlExecuteAsync<T>(string cmdText, params IDataParameter[] Params) where T : class, new();
        /// <summary>
        /// 执行查询的SQL操作，返回类实例（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="InputParams">传入参数</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回类实例</returns>
        Task<IEnumerable<T>> SqlExecuteAsync<T>(string cmdText, Object InputParams, params IDataParameter[] Params) where T : class, new();
        /// <summary>
        /// 执行不查询的SQL操作，返回受影响的行数（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        Task<int> SqlExecuteAsync(string cmdText, params IDataParameter[] Params);
        /// <summary>
        /// 执行不查询的SQL操作，返回受影响的行数（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="InputParams">传入参数</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        Task<int> SqlExecuteAsync(string cmdText, Object InputParams, params IDataParameter[] Params);
        /// <summary>
        /// 执行查询的存储过程名称，返回类实例（异步）
        /// </summary>
        /// <typeparam name="T">返回类型</typeparam>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回类实例</returns>
        Task<IEnumerable<T>> SpExecuteAsync<T>(string cmdText, params IDataParameter[] Params) where T : class, new();
        /// <summary>
        /// 执行查询的存储过程名称，返回类实例（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="InputParams">传入参数</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回类实例</returns>
        Task<IEnumerable<T>> SpExecuteAsync<T>(string cmdText, Object InputParams, params IDataParameter[] Params) where T : class, new();
        /// <summary>
        /// 执行不查询的存储过程名称，返回受影响的行数（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        Task<int> SpExecuteAsync(string cmdText, params IDataParameter[] Params);
        /// <summary>
        /// 执行不查询的存储过程名称，返回受影响的行数（异步）
        /// </summary>
        /// <param name="cmdText">SQL执行语句</param>
        /// <param name="InputParams">传入参数</param>
        /// <param name="Params">语句执行所需参数</param>
        /// <returns>返回受影响的行数</returns>
        Task<int> SpExecuteAsync(string cmdText, Object InputParams, params IDataParameter[] Params);
    }
}
