// Stand-in for the DaMeng (DM) database client (namespace Dm), which no served package provides: only
// the members the DaMeng engine and CommonDataAccess call. It hands every call on to System.Data.SQLite,
// so its connection string is a SQLite one ("Data Source=FILE") and the SQL it runs must suit SQLite.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace Dm
{
	/// <summary>A DaMeng connection, carried by a SQLite connection.</summary>
	public sealed class DmConnection : DbConnection, ICloneable
	{
		internal readonly SQLiteConnection Inner;

		public DmConnection(string connectionString)
		{
			Inner = new SQLiteConnection(connectionString);
		}

		public override string ConnectionString { get { return Inner.ConnectionString; } set { Inner.ConnectionString = value; } }
		public override string Database { get { return Inner.Database; } }
		public override string DataSource { get { return Inner.DataSource; } }
		public override string ServerVersion { get { return Inner.ServerVersion; } }
		public override ConnectionState State { get { return Inner.State; } }
		public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
		public override void Open() { Inner.Open(); }
		public override void Close() { Inner.Close(); }
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return new DmTransaction(this, Inner.BeginTransaction(isolationLevel)); }
		protected override DbCommand CreateDbCommand() { return new DmCommand { Connection = this }; }
		public object Clone() { return new DmConnection(Inner.ConnectionString); }
	}

	/// <summary>A DaMeng transaction, carried by a SQLite transaction.</summary>
	public sealed class DmTransaction : DbTransaction
	{
		private readonly DmConnection connection;
		internal readonly SQLiteTransaction Inner;

		internal DmTransaction(DmConnection connection, SQLiteTransaction inner)
		{
			this.connection = connection;
			Inner = inner;
		}

		protected override DbConnection DbConnection { get { return connection; } }
		public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
		public override void Commit() { Inner.Commit(); }
		public override void Rollback() { Inner.Rollback(); }
	}

	/// <summary>A DaMeng command, carried by a SQLite command; its parameters are SQLite ones.</summary>
	public sealed class DmCommand : DbCommand
	{
		private readonly SQLiteCommand inner = new SQLiteCommand();
		private DmConnection connection;
		private DmTransaction transaction;

		public override string CommandText { get { return inner.CommandText; } set { inner.CommandText = value; } }
		public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
		public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
		public override bool DesignTimeVisible { get { return inner.DesignTimeVisible; } set { inner.DesignTimeVisible = value; } }
		public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
		protected override DbConnection DbConnection { get { return connection; } set { connection = (DmConnection)value; inner.Connection = connection == null ? null : connection.Inner; } }
		protected override DbTransaction DbTransaction { get { return transaction; } set { transaction = (DmTransaction)value; inner.Transaction = transaction == null ? null : transaction.Inner; } }
		protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
		public override void Cancel() { inner.Cancel(); }
		public override void Prepare() { inner.Prepare(); }
		protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return inner.ExecuteReader(behavior); }
		public override int ExecuteNonQuery() { return inner.ExecuteNonQuery(); }
		public override object ExecuteScalar() { return inner.ExecuteScalar(); }
	}

	/// <summary>Fills data sets from a DaMeng command.</summary>
	public sealed class DmDataAdapter : DbDataAdapter
	{
		public DmDataAdapter(DmCommand selectCommand)
		{
			SelectCommand = selectCommand;
		}
	}
}
