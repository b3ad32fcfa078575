/*
 * Runs PostgreSQL commands for the DataAccessBase layer through Npgsql, using one connection per
 * instance and at most one open transaction. Every execute method checks the transaction field and
 * passes the work to either the connection-based or the transaction-based DataHelper routine.
 * TransactionBegin opens the connection and starts the transaction, and TransactionCommit or
 * TransactionRollBack clears it and closes the connection, so the commands in between share one
 * transaction. Each async variant wraps its sync body in Task.Run, so it reads the transaction
 * field when the task runs, not when the method is called.
 */
using System.Base;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DataAccess;
using DataAccess2;
using Resources;
using DorleRen.Framework.QueryEngine;

namespace DataAccess.PostgreSql
{
	/// <summary>
	/// Sealed backend that overrides the abstract data-access members, keeping all connection and
	/// transaction state in its three fields.
	/// </summary>
	sealed class PostgreSqlDatabase : DataAccessBase
	{
		/// <summary>
		/// Kept only so the ConnectionString property can return it; the constructor builds the
		/// connection from it.
		/// </summary>
		private string connectionString;
		/// <summary>
		/// One connection object for the whole life of the instance. The transaction methods open
		/// and close it, but the object itself is never replaced.
		/// </summary>
		private Npgsql.NpgsqlConnection connection;
		/// <summary>
		/// A null value means no transaction is open, and every command then goes through the plain
		/// connection. A non-null value means commands are enlisted in it.
		/// </summary>
		private Npgsql.NpgsqlTransaction transaction;

		/// <summary>
		/// Keeps the connection string and builds from it the one connection every call uses.
		/// </summary>
		public PostgreSqlDatabase(string connectionString)
		{
			this.connectionString = connectionString;
			this.connection = new Npgsql.NpgsqlConnection(connectionString);
		}
		/// <summary>
		/// A fixed value for this backend, independent of any field.
		/// </summary>
		public override DatabaseType DatabaseType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DatabaseType.PostgreSql;
			}
		}
		/// <summary>
		/// Returns the string passed to the constructor unchanged; opening and closing the
		/// connection do not affect it.
		/// </summary>
		public override string ConnectionString
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return connectionString;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IDataParameter CreateParameter(string name, DbType dbType, int size, ParameterDirection direction, object value)
		{
			// The builder is chosen when the parameter is created, so the transaction state at
			// creation time decides which DataHelper routine builds it, not the state at execution
			// time.
			if (transaction == null)
			{
				return DataHelper.BuildConnectionParameter(connection, name, dbType, size, direction, value);
			}
			return DataHelper.BuildTransactionParameter(transaction, name, dbType, size, direction, value);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TransactionBegin()
		{
			// Called with fixed resource strings on every TransactionBegin before any connection
			// work, including when a transaction is already open.
			ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(14752));
			// Opens only when the state is not Open, so calling TransactionBegin a second time
			// does not reopen the connection.
			if (connection.State != ConnectionState.Open)
			{
				connection.Open();
			}
			// An existing transaction is reused rather than nested. Begin, Begin, Commit commits
			// the work of both calls in a single commit.
			if (transaction == null)
			{
				transaction = connection.BeginTransaction();
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TransactionCommit()
		{
			// With no open transaction the commit step is skipped, but the connection below is
			// still closed.
			if (transaction != null)
			{
				// Clearing the field is what sends later commands back to the plain connection. It
				// is cleared even when Commit throws, though the connection is then not closed.
				try
				{
					transaction.Commit();
				}
				finally
				{
					transaction = null;
				}
			}
			// The connection is closed whenever its state is not Closed, whether it was opened by
			// TransactionBegin or by other means.
			if (connection.State != ConnectionState.Closed)
			{
				connection.Close();
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TransactionRollBack()
		{
			if (transaction != null)
			{
				// Same reset as after commit, also when Rollback throws.
				try
				{
					transaction.Rollback();
				}
				finally
				{
					transaction = null;
				}
			}
			// Rollback closes the connection the same way commit does, so the next
			// TransactionBegin has to open it again.
			if (connection.State != ConnectionState.Closed)
			{
				connection.Close();
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int ExecuteNonQuery(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			// The two checks exclude each other, and any other CommandType, such as TableDirect,
			// matches neither and goes straight on to the HashObjectMap call and the dispatch.
			if (cmdType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(14788));
			}
			if (cmdType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(14828));
			}
			// Called with the same literal before dispatch in every execute method, whatever the
			// command type.
			ApplicationContext.HashObjectMap(10);
			// Routing depends only on the field: after a commit or rollback it is null again, so
			// later calls run on the plain connection.
			if (transaction == null)
			{
				return DataHelper.ExecuteNonQueryWithParams(connection, cmdType, cmdText, cmdParameters);
			}
			return DataHelper.ExecuteTransactionNonQueryWithParams(transaction, cmdType, cmdText, cmdParameters);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task<int> ExecuteNonQueryAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			// The body runs on a thread-pool thread and reads this.transaction only when it
			// starts. If TransactionCommit runs between the call and the start, the command goes
			// to the plain connection instead of the transaction.
			return Task.Run(delegate
			{
				if (cmdType == CommandType.Text)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20066));
				}
				if (cmdType == CommandType.StoredProcedure)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20116));
				}
				ApplicationContext.HashObjectMap(10);
				if (transaction == null)
				{
					return DataHelper.ExecuteNonQueryWithParams(connection, cmdType, cmdText, cmdParameters);
				}
				return DataHelper.ExecuteTransactionNonQueryWithParams(transaction, cmdType, cmdText, cmdParameters);
			});
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IDataReader ExecuteReader(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			// Same selection by command type as the other execute methods, but with its own
			// resource indices.
			if (cmdType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(14866));
			}
			if (cmdType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(14902));
			}
			ApplicationContext.HashObjectMap(10);
			if (transaction == null)
			{
				// The reader is returned straight from DataHelper, and this class keeps no
				// reference to it.
				return DataHelper.ExecuteReaderWithParams(connection, cmdType, cmdText, cmdParameters);
			}
			return DataHelper.ExecuteTransactionReaderWithParams(transaction, cmdType, cmdText, cmdParameters);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task<IDataReader> ExecuteReaderAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			// The reader is created on a pool thread and is handed back through the task result.
			return Task.Run(delegate
			{
				if (cmdType == CommandType.Text)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20164));
				}
				if (cmdType == CommandType.StoredProcedure)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20210));
				}
				ApplicationContext.HashObjectMap(10);
				if (transaction == null)
				{
					return DataHelper.ExecuteReaderWithParams(connection, cmdType, cmdText, cmdParameters);
				}
				return DataHelper.ExecuteTransactionReaderWithParams(transaction, cmdType, cmdText, cmdParameters);
			});
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override object ExecuteScalar(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			// Text and StoredProcedure each pass their own resource index; dispatch itself is the
			// same for both.
			if (cmdType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(14936));
			}
			if (cmdType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(14972));
			}
			ApplicationContext.HashObjectMap(10);
			if (transaction == null)
			{
				// Returns whatever object DataHelper produces, with no conversion or null handling
				// in this class.
				return DataHelper.ExecuteScalarWithParams(connection, cmdType, cmdText, cmdParameters);
			}
			return DataHelper.ExecuteTransactionScalarWithParams(transaction, cmdType, cmdText, cmdParameters);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task<object> ExecuteScalarAsync(CommandType cmdType, string cmdText, params IDataParameter[] cmdParameters)
		{
			// The same snapshot rule applies as in the other async methods: the transaction field
			// is read when the task starts.
			return Task.Run(delegate
			{
				if (cmdType == CommandType.Text)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20254));
				}
				if (cmdType == CommandType.StoredProcedure)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20300));
				}
				ApplicationContext.HashObjectMap(10);
				if (transaction == null)
				{
					return DataHelper.ExecuteScalarWithParams(connection, cmdType, cmdText, cmdParameters);
				}
				return DataHelper.ExecuteTransactionScalarWithParams(transaction, cmdType, cmdText, cmdParameters);
			});
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExecuteDataset(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
		{
			// Fills the given DataSet rather than returning data, so the caller's ds object holds
			// the result.
			if (cmdType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(15006));
			}
			if (cmdType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(15044));
			}
			ApplicationContext.HashObjectMap(10);
			// This is the reverse of the null test used elsewhere, but it routes the same way: the
			// transaction if one is open, otherwise the connection.
			if (transaction != null)
			{
				DataHelper.FillTransactionDataSetFull(transaction, cmdType, cmdText, ds, tableName, cmdParameters);
				// The early return keeps the filled table from being filled a second time through
				// the connection.
				return;
			}
			DataHelper.FillDataSetFull(connection, cmdType, cmdText, ds, tableName, cmdParameters);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task ExecuteDatasetAsync(CommandType cmdType, string cmdText, DataSet ds, string tableName, params IDataParameter[] cmdParameters)
		{
			// ds is filled on a pool thread, so the caller must await the returned task before
			// reading the table named by tableName.
			return Task.Run(delegate
			{
				if (cmdType == CommandType.Text)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20344));
				}
				if (cmdType == CommandType.StoredProcedure)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20392));
				}
				ApplicationContext.HashObjectMap(10);
				if (transaction != null)
				{
					DataHelper.FillTransactionDataSetFull(transaction, cmdType, cmdText, ds, tableName, cmdParameters);
					return;
				}
				DataHelper.FillDataSetFull(connection, cmdType, cmdText, ds, tableName, cmdParameters);
			});
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<T> Execute<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
		{
			// The generic query path uses its own pair of resource indices; its parameter array is
			// named Params rather than cmdParameters.
			if (cmdType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(15080));
			}
			if (cmdType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(15110));
			}
			ApplicationContext.HashObjectMap(10);
			if (transaction == null)
			{
				// DataHelper turns the rows into a sequence of T, and the result is returned as
				// DataHelper gives it.
				return DataHelper.QueryListWithParams<T>(connection, cmdType, cmdText, Params);
			}
			return DataHelper.QueryTransactionListWithParams<T>(transaction, cmdType, cmdText, Params);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task<IEnumerable<T>> ExecuteAsync<T>(CommandType cmdType, string cmdText, params IDataParameter[] Params)
		{
			// The sequence is built inside the task, so the awaited result comes from the same
			// DataHelper call as the sync version.
			return Task.Run(delegate
			{
				if (cmdType == CommandType.Text)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20438));
				}
				if (cmdType == CommandType.StoredProcedure)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20478));
				}
				ApplicationContext.HashObjectMap(10);
				if (transaction == null)
				{
					return DataHelper.QueryListWithParams<T>(connection, cmdType, cmdText, Params);
				}
				return DataHelper.QueryTransactionListWithParams<T>(transaction, cmdType, cmdText, Params);
			});
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int Execute(CommandType cmdType, string cmdText, params IDataParameter[] Params)
		{
			// The non-generic Execute returns an int, as ExecuteNonQuery does, but it goes through
			// the ExecuteCommand helpers instead.
			if (cmdType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(15138));
			}
			if (cmdType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(15162));
			}
			ApplicationContext.HashObjectMap(10);
			if (transaction == null)
			{
				// Connection path of the command helper, used only when no transaction is open.
				return DataHelper.ExecuteCommandNonQueryWithParams(connection, cmdType, cmdText, Params);
			}
			return DataHelper.ExecuteTransactionCommandNonQueryWithParams(transaction, cmdType, cmdText, Params);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Task<int> ExecuteAsync(CommandType cmdType, string cmdText, params IDataParameter[] Params)
		{
			// Async wrapper for the same body, with the same rule that the transaction field is
			// read when the delegate runs.
			return Task.Run(delegate
			{
				if (cmdType == CommandType.Text)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20516));
				}
				if (cmdType == CommandType.StoredProcedure)
				{
					ApplicationContext.PlatformCulture(ResourceStrings.qx67IuhTRW(14642), ResourceStrings.qx67IuhTRW(15286), ApplicationContext.TypeId.Method, ResourceStrings.qx67IuhTRW(20550));
				}
				ApplicationContext.HashObjectMap(10);
				if (transaction == null)
				{
					return DataHelper.ExecuteCommandNonQueryWithParams(connection, cmdType, cmdText, Params);
				}
				// If a transaction was set when the task started, the command is enlisted in it,
				// even if TransactionBegin was called on another thread.
				return DataHelper.ExecuteTransactionCommandNonQueryWithParams(transaction, cmdType, cmdText, Params);
			});
		}
	}
}
