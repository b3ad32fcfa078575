/*
 * Runs SQL commands over an ODBC connection and decides on each call whether to use the bare
 * connection or a transaction already under way. Every execute method follows the same path. It
 * makes a PlatformCulture call chosen by the command type, then calls HashObjectMap(4), then
 * passes the work to OdbcNativeCalls. It passes mTransaction when that field is set and
 * mConnection otherwise. TransactionBegin sets mTransaction and TransactionCommit or
 * TransactionRollBack clear it, so any call made between them joins that transaction. Each async
 * method runs its synchronous counterpart on the thread pool.
 */
using System;
using System.Base;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using DorleRen.Framework.QueryEngine;

namespace OdbcDataAccess
{
	/// <summary>
	/// The protected overrides are reached through the DatabaseBase hierarchy, and the
	/// ODBC-specific work itself is done in OdbcNativeCalls.
	/// </summary>
	internal sealed class OdbcDatabase : DatabaseBase
	{
		private string mConnectionString;
		/// <summary>
		/// TransactionBegin opens this connection if needed, and TransactionCommit and
		/// TransactionRollBack close it. The execute methods never open it, so outside a
		/// transaction they hand it on in whatever state it is in.
		/// </summary>
		private OdbcConnection mConnection;
		/// <summary>
		/// Non-null only from TransactionBegin until the next TransactionCommit or
		/// TransactionRollBack. The null check on this field in every method decides where a call
		/// is routed.
		/// </summary>
		private OdbcTransaction mTransaction;
		public override DatabaseType DatabaseType { [MethodImpl(MethodImplOptions.NoInlining)] get => DatabaseType.Odbc; }
		public override string ConnectionString { [MethodImpl(MethodImplOptions.NoInlining)] get => this.mConnectionString; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IDataParameter CreateParameter(string parameterName, DbType dataType, int length, ParameterDirection direction, object value)
		{
			// While a transaction is active the parameter is built from the transaction rather
			// than the connection. This matches the object the execute methods will pass along
			// with it.
			if (this.mTransaction == null)
			{
				return OdbcNativeCalls.CreateParameter(mConnection, parameterName, dataType, length, direction, value);
			}
			return (IDataParameter)OdbcNativeCalls.CreateParameter((IDbTransaction)mTransaction, parameterName, dataType, length, direction, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TransactionBegin()
		{
			ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(13864));
			// Open is called only when the connection is not already open, so calling this on an
			// open connection does not reopen it.
			ConnectionState state = mConnection.State;
			if (!state.Equals(ConnectionState.Open))
			{
				mConnection.Open();
			}
			// A transaction already under way is kept, not replaced. If TransactionBegin is called
			// twice before a commit, there is still only one transaction, and a single
			// TransactionCommit ends it.
			if (mTransaction == null)
			{
				mTransaction = mConnection.BeginTransaction();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TransactionCommit()
		{
			if (mTransaction != null)
			{
				try
				{
					mTransaction.Commit();
				}
				finally
				{
					// Clearing the field in finally means that even if Commit throws, later calls
					// are no longer routed through the transaction. The exception does skip the
					// close below, though, so the connection stays open.
					mTransaction = null;
				}
			}
			// The close runs whether or not a transaction existed, so calling TransactionCommit
			// with nothing pending still closes the connection.
			ConnectionState state = mConnection.State;
			if (!state.Equals(ConnectionState.Closed))
			{
				mConnection.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TransactionRollBack()
		{
			if (mTransaction != null)
			{
				try
				{
					mTransaction.Rollback();
				}
				finally
				{
					// Same as in TransactionCommit: the field is cleared even if Rollback throws,
					// and the connection is then closed only if Rollback returned normally.
					mTransaction = null;
				}
			}
			ConnectionState state = mConnection.State;
			if (!state.Equals(ConnectionState.Closed))
			{
				mConnection.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int ExecuteNonQuery(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
		{
			// Command types other than Text and StoredProcedure, such as TableDirect, skip both
			// PlatformCulture calls. The command itself still runs.
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(13900));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(13940));
			}
			ApplicationContext.HashObjectMap(4);
			if (this.mTransaction == null)
			{
				return OdbcNativeCalls.ExecuteNonQuery(mConnection, commandType, commandText, cmdParameters);
			}
			return OdbcNativeCalls.ExecuteNonQuery(mTransaction, commandType, commandText, cmdParameters);
		}

		/// <summary>
		/// The lambda checks mTransaction when the task runs, not when this method is called. So if
		/// TransactionCommit runs before the task starts, the command goes to the bare connection
		/// instead of the transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task<int> ExecuteNonQueryAsync(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
		=> Task.Run(() => this.ExecuteNonQuery(commandType, commandText, cmdParameters));

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IDataReader ExecuteReader(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
		{
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(13978));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(14014));
			}
			ApplicationContext.HashObjectMap(4);
			if (this.mTransaction == null)
			{
				return OdbcNativeCalls.ExecuteReader(mConnection, commandType, commandText, cmdParameters);
			}
			return OdbcNativeCalls.ExecuteReader(mTransaction, commandType, commandText, cmdParameters);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task<IDataReader> ExecuteReaderAsync(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
		=> Task<IDataReader>.Run(() => this.ExecuteReader(commandType, commandText, cmdParameters));

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override object ExecuteScalar(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
		{
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(14048));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(14084));
			}
			ApplicationContext.HashObjectMap(4);
			if (this.mTransaction == null)
			{
				return OdbcNativeCalls.ExecuteScalar(mConnection, commandType, commandText, cmdParameters);
			}
			return OdbcNativeCalls.ExecuteScalar(mTransaction, commandType, commandText, cmdParameters);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task<object> ExecuteScalarAsync(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
		=> Task.Run(() => { return this.ExecuteScalar(commandType, commandText, cmdParameters); });

		/// <summary>
		/// Returns nothing; the caller sees the results only through the dataSet it passed in,
		/// under tableName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void FillDataSet(CommandType commandType, string commandText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
		{
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(14118));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(14156));
			}
			ApplicationContext.HashObjectMap(4);
			if (this.mTransaction == null)
			{
				OdbcNativeCalls.FillDataSet(mConnection, commandType, commandText, dataSet, tableName, cmdParameters);
			}
			else
			{
				OdbcNativeCalls.FillDataSet(mTransaction, commandType, commandText, dataSet, tableName, cmdParameters);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task FillDataSetAsync(CommandType commandType, string commandText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
		=> Task.Run(() => this.FillDataSet(commandType, commandText, dataSet, tableName, cmdParameters));

		/// <summary>
		/// This generic overload returns rows mapped to T through OdbcNativeCalls.Query&lt;T&gt;.
		/// The non-generic ExecuteCount below returns an int from OdbcNativeCalls.ExecuteCount
		/// instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<T> ExecuteCount<T>(CommandType commandType, string commandText, params IDataParameter[] Params)
		{
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(14192));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(14222));
			}
			ApplicationContext.HashObjectMap(4);
			// Uses the same routing as the other methods: the connection when no transaction is
			// open, the transaction otherwise.
			return this.mTransaction == null ? OdbcNativeCalls.Query<T>(this.mConnection, commandType, commandText, Params) : OdbcNativeCalls.Query<T>(this.mTransaction, commandType, commandText, Params);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task<IEnumerable<T>> ExecuteCountAsync<T>(CommandType commandType, string commandText, params IDataParameter[] Params)
		=> Task.Run(() => this.ExecuteCount<T>(commandType, commandText, Params));

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int ExecuteCount(CommandType commandType, string commandText, params IDataParameter[] Params)
		{
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(14250));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(LookupString(13754), LookupString(14296), ApplicationContext.TypeId.Method, LookupString(14274));
			}
			ApplicationContext.HashObjectMap(4);
			return this.mTransaction == null ? OdbcNativeCalls.ExecuteCount(this.mConnection, commandType, commandText, Params) : OdbcNativeCalls.ExecuteCount(this.mTransaction, commandType, commandText, Params);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task<int> ExecuteCountAsync(CommandType commandType, string commandText, params IDataParameter[] Params)
		=> Task.Run(() => this.ExecuteCount(commandType, commandText, Params));

		/// <summary>
		/// Turns a numeric id into text through StringTable.GetString; every PlatformCulture call
		/// in this class gets its text arguments from here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string LookupString(int id)
		{
			return StringTable.GetString(id);
		}
	}
}
