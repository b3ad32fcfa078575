/*
 * Runs SQL text and stored procedures against PostgreSQL through Npgsql, sending each command
 * through CommandDispatcher. The connection and transaction fields are shared by every method:
 * while a transaction is open, each command and parameter goes through the transaction overload,
 * and otherwise through the connection overload. TransactionBegin opens the connection if needed
 * and starts a transaction. TransactionCommit or TransactionRollBack then ends that transaction,
 * clears the field and closes the connection. Each execute method first makes an
 * ApplicationContext.PlatformCulture call chosen by command type, then calls
 * ApplicationContext.HashObjectMap(10), and only then dispatches.
 */
namespace PostgreSqlAccess
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Base;
	using Npgsql;
	using DorleRen.Framework.QueryEngine;
	using Dispatch;
	using Resources;
	using QueryEngineCore;

	internal sealed class PostgreSqlExecutor : DatabaseEngineBase
	{
		private string connectionString;
		private NpgsqlConnection connection;
		/// <summary>
		/// Non-null only between TransactionBegin and the next commit or rollback; its presence
		/// alone moves every execute method onto the transaction path.
		/// </summary>
		private NpgsqlTransaction transaction;

		public override DatabaseType DatabaseType
		{
			get
			{
				return DatabaseType.PostgreSql;
			}
		}

		public override string ConnectionString
		{
			get
			{
				return connectionString;
			}
		}

		/// <summary>
		/// Binds the new parameter to the transaction when one is open, so the parameter matches
		/// the target the next execute call will use.
		/// </summary>
		protected override IDataParameter CreateParameter(string name, DbType dbType, int size, ParameterDirection direction, object value)
		{
			if (transaction == null)
			{
				return (IDataParameter)CommandDispatcher.CreateParameter(connection, name, dbType, size, direction, value);
			}
			return (IDataParameter)CommandDispatcher.CreateParameter(transaction, name, dbType, size, direction, value);
		}

		public override void TransactionBegin()
		{
			// Runs before the state check, so it happens on every call, even when a transaction is
			// already open.
			ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13826));
			ConnectionState connectionState = connection.State;
			// Any state other than Open leads to Open being called; for example, a Closed
			// connection is opened here.
			if (!connectionState.Equals(ConnectionState.Open))
			{
				connection.Open();
			}
			// A second call while a transaction is open keeps the existing one, so there is no
			// nesting and a single commit or rollback ends it.
			if (transaction == null)
			{
				transaction = connection.BeginTransaction();
			}
		}

		public override void TransactionCommit()
		{
			if (transaction != null)
			{
				// The finally block clears the field even if Commit throws. The exception still
				// propagates, so the Close below is skipped in that case.
				try
				{
					transaction.Commit();
				}
				finally
				{
					transaction = null;
				}
			}
			// Runs whether or not a transaction existed, so calling commit without begin still
			// closes an open connection.
			ConnectionState connectionState = connection.State;
			if (!connectionState.Equals(ConnectionState.Closed))
			{
				connection.Close();
			}
		}

		public override void TransactionRollBack()
		{
			// Follows the same steps as TransactionCommit: a throwing Rollback still clears the
			// field but leaves the connection open.
			if (transaction != null)
			{
				try
				{
					transaction.Rollback();
				}
				finally
				{
					transaction = null;
				}
			}
			ConnectionState connectionState = connection.State;
			if (!connectionState.Equals(ConnectionState.Closed))
			{
				connection.Close();
			}
		}

		protected override int ExecuteNonQuery(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
		{
			// Only Text and StoredProcedure pick a PlatformCulture call. Any other command type,
			// such as TableDirect, skips both and goes straight to HashObjectMap.
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13862));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13902));
			}
			ApplicationContext.HashObjectMap(10);
			// Uses the transaction overload when a transaction is open, so the command joins the
			// work that TransactionCommit or TransactionRollBack later ends.
			if (transaction == null)
			{
				return CommandDispatcher.ExecuteNonQuery(connection, commandType, commandText, cmdParameters);
			}
			return CommandDispatcher.ExecuteNonQuery(transaction, commandType, commandText, cmdParameters);
		}

		/// <summary>
		/// The returned reader needs the connection to stay open, so read it before
		/// TransactionCommit or TransactionRollBack closes the connection.
		/// </summary>
		protected override IDataReader ExecuteReader(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
		{
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13940));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(13976));
			}
			ApplicationContext.HashObjectMap(10);
			if (transaction == null)
			{
				return CommandDispatcher.ExecuteReader(connection, commandType, commandText, cmdParameters);
			}
			return CommandDispatcher.ExecuteReader(transaction, commandType, commandText, cmdParameters);
		}

		/// <summary>
		/// Returns whatever CommandDispatcher.ExecuteScalar returns for the chosen connection or
		/// transaction, with no conversion here.
		/// </summary>
		protected override object ExecuteScalar(CommandType commandType, string commandText, params IDataParameter[] cmdParameters)
		{
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14010));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14046));
			}
			ApplicationContext.HashObjectMap(10);
			if (transaction == null)
			{
				return CommandDispatcher.ExecuteScalar(connection, commandType, commandText, cmdParameters);
			}
			return CommandDispatcher.ExecuteScalar(transaction, commandType, commandText, cmdParameters);
		}

		/// <summary>
		/// Fills the caller's DataSet in place under tableName, so nothing is returned.
		/// </summary>
		protected override void FillDataSet(CommandType commandType, string commandText, DataSet dataSet, string tableName, params IDataParameter[] cmdParameters)
		{
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14080));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14118));
			}
			ApplicationContext.HashObjectMap(10);
			if (transaction == null)
			{
				CommandDispatcher.FillDataSet(connection, commandType, commandText, dataSet, tableName, cmdParameters);
				// Without this return, the command would run a second time through the transaction
				// overload below.
				return;
			}
			CommandDispatcher.FillDataSet(transaction, commandType, commandText, dataSet, tableName, cmdParameters);
		}

		/// <summary>
		/// Generic overload: the IEnumerable&lt;T&gt; comes unchanged from CommandDispatcher, which
		/// decides how T is built from the results.
		/// </summary>
		protected override IEnumerable<T> ExecuteCount<T>(CommandType commandType, string commandText, params IDataParameter[] Params)
		{
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14154));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14184));
			}
			ApplicationContext.HashObjectMap(10);
			if (transaction == null)
			{
				return CommandDispatcher.ExecuteCount<T>(connection, commandType, commandText, Params);
			}
			return CommandDispatcher.ExecuteCount<T>(transaction, commandType, commandText, Params);
		}

		/// <summary>
		/// Non-generic overload: it follows the same steps but returns an int taken from
		/// CommandDispatcher.ExecuteCount.
		/// </summary>
		protected override int ExecuteCount(CommandType commandType, string commandText, params IDataParameter[] Params)
		{
			if (commandType == CommandType.Text)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14212));
			}
			if (commandType == CommandType.StoredProcedure)
			{
				ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14360), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14236));
			}
			ApplicationContext.HashObjectMap(10);
			if (transaction == null)
			{
				return CommandDispatcher.ExecuteCount(connection, commandType, commandText, Params);
			}
			return CommandDispatcher.ExecuteCount(transaction, commandType, commandText, Params);
		}
	}
}
