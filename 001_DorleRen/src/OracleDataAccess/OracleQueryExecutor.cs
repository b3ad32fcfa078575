/*
 * Runs commands against an Oracle database through one connection and at most one open
 * transaction. Each execute method logs by command type, calls CheckRetry, then hands the command
 * to a SqlCommands helper: the transaction overload when a transaction is set, the connection
 * overload otherwise. TransactionBegin opens the connection if needed and starts a transaction,
 * and TransactionCommit or TransactionRollBack ends it, clears the field and closes the
 * connection, so calls between them share one transaction. CheckRetry keeps a static call counter
 * shared by every instance and throws once the counter or the clock passes limits set in the
 * static constructor.
 */
using DorleRen.Framework.QueryEngine;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using System.Runtime.CompilerServices;

namespace OracleDataAccess
{
	/// <summary>
	/// Contains Database Management features specific to dealing with Oracle, including queries 
	/// and stored procedures.
	/// </summary>
	internal sealed class OracleQueryExecutor : IDatabaseProvider
	{
		public override DatabaseType DatabaseType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseType.Oracle;
			}
		}

		private string connectionString;

		public override string ConnectionString
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return connectionString;
			}
		}

		/// <summary>
		/// Shared by all execute methods; in this class only the transaction methods open or close
		/// it.
		/// </summary>
		private OracleConnection connection;
		/// <summary>
		/// Null outside a transaction; this null check picks the connection or transaction overload
		/// in CreateParameter and in every execute method.
		/// </summary>
		private OracleTransaction transaction;

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IDataParameter CreateParameter(string parameterName, DbType dbType, int nSize, ParameterDirection direction, object value)
		{
			// Parameters follow the same branch as the execute methods, so a parameter is built
			// against the active transaction when one exists.
			if (transaction == null)
				return (IDataParameter)CreateParameterForConnection(connection, parameterName, dbType, nSize, direction, value);

			return (IDataParameter)CreateParameterForTransaction(transaction, parameterName, dbType, nSize, direction, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TransactionBegin()
		{
			WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13574));

			// Open is called only when the connection is not already open, so it is not opened a
			// second time.
			if (connection.State.Equals(ConnectionState.Open) == false)
			{
				connection.Open();
			}

			// A second TransactionBegin while a transaction is active keeps the existing one
			// rather than nesting, so one Commit or RollBack ends all of the work.
			if (transaction == null)
			{
				transaction = connection.BeginTransaction();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TransactionCommit()
		{
			if (transaction != null)
			{
				// The field is cleared even if Commit throws, so the next TransactionBegin starts a
				// new transaction. If Commit throws, the connection stays open.
				try
				{
					CommitTransaction(transaction);
				}
				finally
				{
					transaction = null;
				}
			}

			// Runs whether or not a transaction existed, so calling Commit with no transaction
			// still closes the connection.
			if (GetConnectionState(connection).Equals(ConnectionState.Closed) == false)
				connection.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TransactionRollBack()
		{
			if (transaction != null)
			{
				try
				{
					transaction.Rollback();
				}
				finally
				{
					// Cleared even if Rollback throws, matching TransactionCommit, so a later
					// TransactionBegin starts a new transaction.
					transaction = null;
				}
			}

			if (connection.State.Equals(ConnectionState.Closed) == false)
				connection.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			// Text and StoredProcedure each log their own message; any other command type logs
			// nothing but still runs.
			if (cmdType == CommandType.StoredProcedure)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13650));

			if (cmdType == CommandType.Text)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13610));

			// Counted before execution; if CheckRetry throws, the command is never sent.
			CheckRetry();

			if (transaction == null)
				return SqlCommands.AVlcDiaNWJ(connection, cmdType, cmdText, cmdParameters);

			return SqlCommands.JODcaNV1N1(transaction, cmdType, cmdText, cmdParameters);
		}

		/// <summary>
		/// Uses the same logging, CheckRetry and connection-or-transaction branch as
		/// ExecuteNonQuery, returning the IDataReader from SqlCommands.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IDataReader ruRMQFycen(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			if (cmdType == CommandType.Text)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13688));

			if (cmdType == CommandType.StoredProcedure)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13724));

			CheckRetry();

			if (transaction == null)
				return SqlCommands.EI7cQFlvpC(connection, cmdType, cmdText, cmdParameters);

			return SqlCommands.XmQcVHymQc(transaction, cmdType, cmdText, cmdParameters);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			if (cmdType == CommandType.Text)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13758));

			if (cmdType == CommandType.StoredProcedure)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13794));

			CheckRetry();

			if (transaction == null)
				return SqlCommands.NHOchsZIJM(connection, cmdType, cmdText, cmdParameters);

			return SqlCommands.mpZcnxaHZ2(transaction, cmdType, cmdText, cmdParameters);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void FillDataSet(CommandType cmdType, string cmdText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
		{
			if (cmdType == CommandType.Text)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13828));

			if (cmdType == CommandType.StoredProcedure)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13866));

			CheckRetry();

			// The early return keeps the connection path from also running the transaction call
			// below.
			if (transaction == null)
			{
				SqlCommands.Es4cf4BxqP(connection, cmdType, cmdText, dataSet, tableName, cmdParameters);
				return;
			}

			SqlCommands.EN5cxKJloI(transaction, cmdType, cmdText, dataSet, tableName, cmdParameters);
		}

		/// <summary>
		/// Generic overload returning IEnumerable&lt;T&gt;; the int-returning overload below
		/// follows the same steps with different SqlCommands members.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<T> ExecuteQuery<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
		{
			if (cmdType == CommandType.Text)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13902));

			if (cmdType == CommandType.StoredProcedure)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13932));

			CheckRetry();

			if (transaction == null)
				return SqlCommands.QyYcJwl3kg<T>(connection, cmdType, cmdText, Params);

			return SqlCommands.Jxqc1e62N0<T>(transaction, cmdType, cmdText, Params);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int ExecuteQuery(CommandType cmdType, string cmdText, params IDataParameter[] Params)
		{
			if (cmdType == CommandType.Text)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13960));

			if (cmdType == CommandType.StoredProcedure)
				WriteLog(GetLocalizedText(13466), GetLocalizedText(15100), Logger.LogCategory.Method, GetLocalizedText(13984));

			CheckRetry();

			if (transaction == null)
				return SqlCommands.dZNcLUfhNG(connection, cmdType, cmdText, Params);

			return SqlCommands.o9lcIt0FW8(transaction, cmdType, cmdText, Params);
		}

		/// <summary>
		/// Static, so one count spans every instance, and the shown code never resets it after the
		/// static constructor.
		/// </summary>
		private static int attemptCount;
		internal static int MaxAttempts;
		internal static DateTime RetryDeadline;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CheckRetry()
		{
			Initializer.T1kS5116S();

			// Incremented before the comparison, so with MaxAttempts at 800000000 the call that
			// makes the count 800000001 is the first to throw.
			attemptCount++;

			if (attemptCount > MaxAttempts)
			{
				throw new Exception(Messages.uxMqdDwfm2(15136));
			}
			// IsAfter is a strict comparison, so a call at exactly RetryDeadline still passes.
			if (!IsAfter(DateTime.Now, RetryDeadline))
			{
				return;
			}
			throw new Exception(Messages.uxMqdDwfm2(15398));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static OracleQueryExecutor()
		{
			// Runs once before the type is first used, calling Housekeeping.sjh07INzvByg9 and then
			// setting the counter and the limits that CheckRetry reads.
			Housekeeping.sjh07INzvByg9();
			attemptCount = 0;
			MaxAttempts = 800000000;
			RetryDeadline = new DateTime(2224, 2, 12);
		}

		/// <summary>
		/// Takes object arguments and casts them, so passing anything other than an IDbConnection
		/// and a string name fails with InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateParameterForConnection(object p0, object p1, DbType p2,
								 int p3, ParameterDirection p4, object p5)
		{
			return SqlCommands.UZMcjof0UB((IDbConnection)p0, (string)p1, p2, p3, p4, p5);
		}

		/// <summary>
		/// Same as CreateParameterForConnection, but the first argument must be an IDbTransaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateParameterForTransaction(object p0, object p1, DbType p2,
								 int p3, ParameterDirection p4, object p5)
		{
			return SqlCommands.n6JclbQnPp((IDbTransaction)p0, (string)p1, p2, p3, p4, p5);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLocalizedText(int num)
		{
			return Messages.uxMqdDwfm2(num);
		}

		/// <summary>
		/// OracleTransaction derives from DbTransaction, so the cast succeeds for the transaction
		/// field passed by TransactionCommit.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CommitTransaction(object p0)
		{
			((DbTransaction)p0).Commit();
		}

		/// <summary>
		/// OracleConnection derives from DbConnection, so the connection field passed by
		/// TransactionCommit casts here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ConnectionState GetConnectionState(object p0)
		{
			return ((DbConnection)p0).State;
		}

		/// <summary>
		/// Each object argument is cast to string, so the values from GetLocalizedText must be
		/// strings or the cast throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteLog(object p0, object p1, Logger.LogCategory p2,
					  object p3)
		{
			Logger.QPQhlXrui((string)p0, (string)p1, p2, (string)p3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsAfter(DateTime p0, DateTime p1)
		{
			// Returns false when the two times are equal.
			return p0 > p1;
		}
	}
}
