/*
 * Runs MySQL commands for DataAccessBase. Each call goes either straight through the connection
 * or, once TransactionBegin has run, through the current transaction. Every execute method does
 * the same steps in order: it passes a resource message, picked by command type, to
 * ApplicationContext.PlatformCulture, then calls ApplicationContext.HashObjectMap(8), then hands
 * the command to the DataHelper method picked by whether sqlTransaction is null. The async
 * variants do that same work inside Task.Run. The field sqlTransaction is the shared state:
 * TransactionBegin sets it, and TransactionCommit or TransactionRollBack clear it, so every call
 * made between them joins the transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

using MySqlConnector;
using System.Base;
using DorleRen.Framework.QueryEngine;
using DataAccess;
using DataAccess2;

namespace Data.MySql
{
	/// <summary>
	/// Sealed and internal, so callers reach it only through DataAccessBase; each execute override
	/// here is a thin dispatcher over DataHelper.
	/// </summary>
	sealed internal class MySqlQueryEngine : DataAccessBase
	{
		private string sqlConString;
		/// <summary>
		/// Shared by every call and dereferenced without a null check (first in TransactionBegin),
		/// so it must be set before any method here runs.
		/// </summary>
		private MySqlConnection sqlConnection = null;
		/// <summary>
		/// Non-null only from TransactionBegin until the end of TransactionCommit or
		/// TransactionRollBack; each execute method and CreateParameter test it to choose between
		/// the connection helper and the transaction helper.
		/// </summary>
		private MySqlTransaction sqlTransaction = null;

		public override DatabaseType DatabaseType   { get { return DatabaseType.MySql; } }
		public override string       ConnectionString { get { return sqlConString;      } }

		protected override IDataParameter CreateParameter(string name, DbType dbType, int size, ParameterDirection direction, object value)
		{
			// The choice is made when the parameter is built, so a parameter built before
			// TransactionBegin goes through the connection helper even if its command later runs
			// inside the transaction.
			if (sqlTransaction == null) return DataHelper.BuildConnectionParameter(sqlConnection,  name, dbType, size, direction, value);
			else                        return DataHelper.BuildTransactionParameter(sqlTransaction, name, dbType, size, direction, value);
		}

		#region "Transaction"

		/// <summary>
		/// Can be called more than once safely: the connection opens only if it is not already
		/// Open, and a second call keeps the first transaction.
		/// </summary>
		public override void TransactionBegin()
		{
			ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_Transaction_Begin);

			if (!sqlConnection.State.Equals(ConnectionState.Open)) sqlConnection.Open();

			// Transactions do not nest; a repeated Begin reuses the existing one, and a single
			// Commit or RollBack ends it.
			if (sqlTransaction == null) sqlTransaction = sqlConnection.BeginTransaction();
		}

		public override void TransactionCommit()
		{
			if (sqlTransaction != null)
			{
				try
				{
					sqlTransaction.Commit();
				}
				finally
				{
					// Clearing the field, even when Commit throws, is what switches later calls and
					// CreateParameter back to the plain-connection helpers.
					sqlTransaction = null;
				}
			}

			// Runs whether or not a transaction existed, so Commit without Begin just closes the
			// connection. If Commit throws, the exception leaves before this line and the
			// connection stays open, even though the field was cleared.
			if (!sqlConnection.State.Equals(ConnectionState.Closed)) sqlConnection.Close();
		}

		/// <summary>
		/// Undoes the open transaction, if there is one, then closes the connection, the same way
		/// TransactionCommit does.
		/// </summary>
		public override void TransactionRollBack()
		{
			if (sqlTransaction != null)
			{
				try
				{
					sqlTransaction.Rollback();
				}
				finally
				{
					// Because TransactionBegin only creates a transaction when this field is null,
					// clearing it here lets the next Begin start a new transaction instead of
					// reusing the rolled-back one.
					sqlTransaction = null;
				}
			}

			if (!sqlConnection.State.Equals(ConnectionState.Closed)) sqlConnection.Close();
		}

		#endregion

		#region "ExecuteNonQuery()"

		/// <summary>
		/// Other CommandType values, such as TableDirect, match neither test, so they pass no
		/// message but still run.
		/// </summary>
		protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			if (cmdType == CommandType.Text) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteNonQuery_TXT);
			if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteNonQuery_SP);

			// Every execute method in this class calls this with the same argument, after the
			// message and before the DataHelper call.
			ApplicationContext.HashObjectMap(8);

			if(sqlTransaction == null) return DataHelper.ExecuteNonQueryWithParams(sqlConnection, cmdType, cmdText, cmdParameters);
			return DataHelper.ExecuteTransactionNonQueryWithParams(sqlTransaction, cmdType, cmdText, cmdParameters);
		}

		/// <summary>
		/// The lambda reads sqlTransaction when the pool thread runs it, not when this method is
		/// called. If Commit runs in between, the command takes the plain-connection path.
		/// </summary>
		protected override Task<int> ExecuteNonQueryAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			return Task.Run(() =>
			{
				if (cmdType == CommandType.Text) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteNonQueryAsync_TXT);
				if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteNonQueryAsync_SP);

				// Runs on the pool thread, so its order relative to work the caller does after
				// starting the task is not fixed.
				ApplicationContext.HashObjectMap(8);

				if (sqlTransaction == null) return DataHelper.ExecuteNonQueryWithParams(sqlConnection, cmdType, cmdText, cmdParameters);
				return DataHelper.ExecuteTransactionNonQueryWithParams(sqlTransaction, cmdType, cmdText, cmdParameters);
			});
		}

		#endregion

		#region "ExecuteReader()"

		/// <summary>
		/// In ADO.NET a reader needs its connection to stay open. TransactionCommit and
		/// TransactionRollBack close the connection, so read a reader taken inside a transaction to
		/// the end before ending the transaction.
		/// </summary>
		protected override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			if (cmdType == CommandType.Text)            ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteReader_TXT);
			if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteReader_SP);

			ApplicationContext.HashObjectMap(8);

			if (sqlTransaction == null) return DataHelper.ExecuteReaderWithParams(sqlConnection, cmdType, cmdText, cmdParameters);
			return DataHelper.ExecuteTransactionReaderWithParams(sqlTransaction, cmdType, cmdText, cmdParameters);
		}

		/// <summary>
		/// Same dispatch as ExecuteReader, but the reader is made on a pool thread, and the
		/// connection-or-transaction choice is taken when the task runs.
		/// </summary>
		protected override Task<IDataReader> ExecuteReaderAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			return Task.Run(() =>
			{
				if (cmdType == CommandType.Text) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteReaderAsync_TXT);
				if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteReaderAsync_SP);

				ApplicationContext.HashObjectMap(8);

				if (sqlTransaction == null) return DataHelper.ExecuteReaderWithParams(sqlConnection, cmdType, cmdText, cmdParameters);
				return DataHelper.ExecuteTransactionReaderWithParams(sqlTransaction, cmdType, cmdText, cmdParameters);
			});
		}

		#endregion

		#region "ExecuteScalar()"

		/// <summary>
		/// Returns the single value that DataHelper's scalar call yields; the only choice made here
		/// is the connection or transaction path.
		/// </summary>
		protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			if (cmdType == CommandType.Text)            ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteScalar_TXT);
			if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteScalar_SP);

			ApplicationContext.HashObjectMap(8);

			if (sqlTransaction == null) return DataHelper.ExecuteScalarWithParams(sqlConnection, cmdType, cmdText, cmdParameters);
			return DataHelper.ExecuteTransactionScalarWithParams(sqlTransaction, cmdType, cmdText, cmdParameters);
		}

		/// <summary>
		/// Async form of ExecuteScalar with its own Async resource messages; as with the other
		/// async methods, the transaction state is read when the task runs.
		/// </summary>
		protected override Task<object> ExecuteScalarAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			return Task.Run(() =>
			{
				if (cmdType == CommandType.Text) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteScalarAsync_TXT);
				if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteScalarAsync_SP);

				ApplicationContext.HashObjectMap(8);

				if (sqlTransaction == null) return DataHelper.ExecuteScalarWithParams(sqlConnection, cmdType, cmdText, cmdParameters);
				return DataHelper.ExecuteTransactionScalarWithParams(sqlTransaction, cmdType, cmdText, cmdParameters);
			});
		}

		#endregion

		#region "ExecuteDataAdapter()"

		/// <summary>
		/// Returns nothing; results go into the caller's dataSet under tableName, so the caller
		/// keeps ownership of that DataSet.
		/// </summary>
		protected override void ExecuteDataset(CommandType cmdType, string cmdText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
		{
			if (cmdType == CommandType.Text)            ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_Execute_DataAdapter_TXT);
			if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_Execute_DataAdapter_SP);

			ApplicationContext.HashObjectMap(8);

			if (sqlTransaction == null)
				DataHelper.FillDataSetFull(sqlConnection, cmdType, cmdText, dataSet, tableName, cmdParameters);
			else
				DataHelper.FillTransactionDataSetFull(sqlTransaction, cmdType, cmdText, dataSet, tableName, cmdParameters);
		}

		/// <summary>
		/// The caller's dataSet is filled on a pool thread, so it should not be read until the
		/// returned Task completes.
		/// </summary>
		protected override Task ExecuteDatasetAsync(CommandType cmdType, string cmdText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
		{
			return Task.Run(() =>
			{
				if (cmdType == CommandType.Text) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_Execute_DataAdapterAsync_TXT);
				if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_Execute_DataAdapterAsync_SP);

				ApplicationContext.HashObjectMap(8);

				if (sqlTransaction == null) DataHelper.FillDataSetFull(sqlConnection, cmdType, cmdText, dataSet, tableName, cmdParameters);
				else                        DataHelper.FillTransactionDataSetFull(sqlTransaction, cmdType, cmdText, dataSet, tableName, cmdParameters);
			});
		}

		#endregion

		#region "Query<T>()"

		/// <summary>
		/// Maps rows to T through DataHelper's list helpers; the parameters arrive as Params, not
		/// cmdParameters, but are passed on the same way.
		/// </summary>
		protected override IEnumerable<T> Execute<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
		{
			if (cmdType == CommandType.Text)            ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_Query_TXT);
			if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_Query_SP);

			ApplicationContext.HashObjectMap(8);

			if (sqlTransaction == null) return DataHelper.QueryListWithParams<T>(sqlConnection, cmdType, cmdText, Params);
			return DataHelper.QueryTransactionListWithParams<T>(sqlTransaction, cmdType, cmdText, Params);
		}

		/// <summary>
		/// The whole list is built inside Task.Run, and the transaction state is taken when the
		/// task runs, not when the call is made.
		/// </summary>
		protected override Task<IEnumerable<T>> ExecuteAsync<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
		{
			return Task.Run(() =>
			{
				if (cmdType == CommandType.Text) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_QueryAsync_TXT);
				if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_QueryAsync_SP);

				ApplicationContext.HashObjectMap(8);

				if (sqlTransaction == null) return DataHelper.QueryListWithParams<T>(sqlConnection, cmdType, cmdText, Params);
				return DataHelper.QueryTransactionListWithParams<T>(sqlTransaction, cmdType, cmdText, Params);
			});
		}

		#endregion

		#region "Execute()"

		/// <summary>
		/// Same shape as ExecuteNonQuery, but uses the ExecuteCommand pair of DataHelper methods
		/// and its own resource messages, so the two can differ in what DataHelper does.
		/// </summary>
		protected override int Execute(CommandType cmdType, string cmdText, params IDataParameter[] Params)
		{
			if (cmdType == CommandType.Text)            ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_Execute_TXT);
			if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_Execute_SP);

			ApplicationContext.HashObjectMap(8);

			if (sqlTransaction == null) return DataHelper.ExecuteCommandNonQueryWithParams(sqlConnection, cmdType, cmdText, Params);
			return DataHelper.ExecuteTransactionCommandNonQueryWithParams(sqlTransaction, cmdType, cmdText, Params);
		}

		/// <summary>
		/// Async form of Execute. Like every async method here, it reads the shared sqlTransaction
		/// from a pool thread, so starting it and then calling TransactionCommit without awaiting
		/// leaves open which path it takes.
		/// </summary>
		protected override Task<int> ExecuteAsync(CommandType cmdType, string cmdText, params IDataParameter[] Params)
		{
			return Task.Run(() =>
			{
				if (cmdType == CommandType.Text) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteAsync_TXT);
				if (cmdType == CommandType.StoredProcedure) ApplicationContext.PlatformCulture(LP_Culture, LP_Platform, ApplicationContext.TypeId.Method, Properties.Resources.SQL_Messages_ExecuteAsync_SP);

				ApplicationContext.HashObjectMap(8);

				if (sqlTransaction == null) return DataHelper.ExecuteCommandNonQueryWithParams(sqlConnection, cmdType, cmdText, Params);
				return DataHelper.ExecuteTransactionCommandNonQueryWithParams(sqlTransaction, cmdType, cmdText, Params);
			});
		}

		#endregion
	}
}
