using System;
using System.Data;
using System.Linq;
using DorleRen.Framework;
using DorleRen.Framework.QueryEngine;
using Xunit;

namespace DorleRen.Tests
{
	public class QueryEngineTests
	{
		public class Row
		{
			public int Id { get; set; }
			public string Word { get; set; }
		}

		static IDataAccess Db(DatabaseType type, string connection) => ((IDataPowerArea)new PowerAreas.PowerAreaProvider()).GetIDataAccess(type, connection);

		static string Env(string name) => Environment.GetEnvironmentVariable(name) ?? throw new InvalidOperationException(name + " is not set: .ci/run starts the servers and sets it");

		/// <summary>
		/// create creates (or recreates) table; p gives a parameter's place in the SQL (@name, or ? for ODBC).
		/// </summary>
		static void RoundTrip(IDataAccess db, string create, string table, Func<string, string> p)
		{
			db.SqlExecuteNonQuery(create);
			// For ODBC both places are "?", so the parameters bind by order: Id before Word.
			string insert = "INSERT INTO " + table + " (id, word) VALUES (" + p("Id") + ", " + p("Word") + ")";
			Assert.Equal(1, db.SqlExecuteNonQuery(insert, db.CreateParameterInput(p("Id"), DbType.Int32, 1), db.CreateParameterInput(p("Word"), DbType.String, 20, "one")));
			// The object's Id and Word properties fill the parameters of the same names.
			Assert.Equal(1, db.SqlExecute(insert, new Row { Id = 2, Word = "two" }));
			Assert.Equal("one", db.SqlExecuteScalar("SELECT word FROM " + table + " WHERE id = " + p("Id"), db.CreateParameterInput(p("Id"), DbType.Int32, 1)));
			// More readers than a connection pool holds: each reader's connection must go back when it is closed.
			for (int i = 0; i < 101; i++)
				using (IDataReader reader = db.SqlExecuteReader("SELECT word FROM " + table + " WHERE id = " + p("Id"), db.CreateParameterInput(p("Id"), DbType.Int32, 2)))
				{
					Assert.True(reader.Read());
					Assert.Equal("two", reader.GetString(0));
				}
			var ds = new DataSet();
			db.SqlExecuteDataset("SELECT id, word FROM " + table + " ORDER BY id", ds, "rows");
			Assert.Equal(new[] { "one", "two" }, ds.Tables["rows"].Rows.Cast<DataRow>().Select(r => r["word"].ToString()));
			// The object's Id fills the parameter; Result blocks until the rows arrive.
			Row[] rows = db.SqlExecuteAsync<Row>("SELECT id, word FROM " + table + " WHERE id > " + p("Id"), new { Id = 0 }).Result.ToArray();
			Assert.Equal(new[] { "1 one", "2 two" }, rows.OrderBy(r => r.Id).Select(r => r.Id + " " + r.Word));

			db.TransactionBegin();
			db.SqlExecuteNonQuery(insert, db.CreateParameterInput(p("Id"), DbType.Int32, 3), db.CreateParameterInput(p("Word"), DbType.String, 20, "three"));
			// The count includes the uncommitted row, because the statement runs inside the open
			// transaction.
			Assert.Equal(3, Convert.ToInt32(db.SqlExecuteScalar("SELECT COUNT(*) FROM " + table)));
			// A reader in the transaction sees its uncommitted row.
			using (IDataReader reader = db.SqlExecuteReader("SELECT word FROM " + table + " WHERE id = 3"))
				Assert.True(reader.Read());
			db.TransactionRollBack();
			Assert.Equal(2, Convert.ToInt32(db.SqlExecuteScalar("SELECT COUNT(*) FROM " + table)));
		}

		[Fact]
		public void MySqlRunsOnMariaDB() => RoundTrip(Db(DatabaseType.MySql, Env("DORLEREN_MYSQL")), "CREATE OR REPLACE TABLE qe_rows (id INT, word VARCHAR(20))", "qe_rows", n => "@" + n);

		[Fact]
		public void PostgreSqlRuns() => RoundTrip(Db(DatabaseType.PostgreSql, Env("DORLEREN_PGSQL")), "DROP TABLE IF EXISTS qe_rows; CREATE TABLE qe_rows (id INT, word VARCHAR(20))", "qe_rows", n => "@" + n);

		[Fact]
		public void SQLiteRunsOnAFile() => RoundTrip(Db(DatabaseType.SQLite, "Data Source=" + TestDomain.NewFile(".db")), "CREATE TABLE qe_rows (id INT, word VARCHAR(20))", "qe_rows", n => "@" + n);

		[Fact]
		public void OdbcRunsOnPostgreSqlsDriver() => RoundTrip(Db(DatabaseType.Odbc, Env("DORLEREN_ODBC")), "DROP TABLE IF EXISTS qe_odbc; CREATE TABLE qe_odbc (id INT, word VARCHAR(20))", "qe_odbc", n => "?");

		[Fact]
		public void FireBirdRuns() => RoundTrip(Db(DatabaseType.FireBird, Env("DORLEREN_FIREBIRD")), "RECREATE TABLE qe_rows (id INT, word VARCHAR(20))", "qe_rows", n => "@" + n);

		[Fact]
		public void DaMengRunsThroughItsStandIn() => RoundTrip(Db(DatabaseType.DaMeng, "Data Source=" + TestDomain.NewFile(".db")), "CREATE TABLE qe_rows (id INT, word VARCHAR(20))", "qe_rows", n => "@" + n);

		[Fact]
		public void AFailedCommitLeavesNoTransactionBehind()
		{
			IDataAccess db = Db(DatabaseType.PostgreSql, Env("DORLEREN_PGSQL"));
			// A deferred unique check runs only at commit, so the duplicate INSERT succeeds and
			// the commit fails.
			db.SqlExecuteNonQuery("DROP TABLE IF EXISTS qe_unique; CREATE TABLE qe_unique (id INT UNIQUE DEFERRABLE INITIALLY DEFERRED)");
			db.TransactionBegin();
			db.SqlExecuteNonQuery("INSERT INTO qe_unique VALUES (1), (1)");
			Assert.ThrowsAny<Exception>(() => db.TransactionCommit());
			// A new transaction can begin only if the failed commit left none open.
			db.TransactionBegin();
			db.SqlExecuteNonQuery("INSERT INTO qe_unique VALUES (2)");
			db.TransactionCommit();
			// The scalar is compared as a boxed Int32, so an id returned as a long would fail.
			Assert.Equal(2, db.SqlExecuteScalar("SELECT id FROM qe_unique"));
		}

		[Fact]
		public void TheDefaultConnectionComesFromSettingsAndAnUnknownTypeIsRefused()
		{
			string file = TestDomain.NewFile(".db");
			// The padded, lower-case type name still selects SQLite, which the expected
			// "SQLite|..." result confirms.
			Assert.Equal("SQLite|Data Source=" + file + "|7", TestDomain.Run(() =>
			{
				IDataAccess db = ((IDataPowerArea)new PowerAreas.PowerAreaProvider()).GetIDataAccess();
				return db.DatabaseType + "|" + db.ConnectionString + "|" + db.SqlExecuteScalar("SELECT 7");
			}, "RS42", " sqlite ", "RS70", "Data Source=" + file));
			// A type name that matches no DatabaseType is refused with ArgumentException.
			Assert.Throws<ArgumentException>(() => ((IDataPowerArea)new PowerAreas.PowerAreaProvider()).GetIDataAccess("NoSuchDb", "x"));
		}

		[Fact]
		public void StoredProcedureFillsItsOutputParameter()
		{
			IDataAccess maria = Db(DatabaseType.MySql, Env("DORLEREN_MYSQL"));
			maria.SqlExecuteNonQuery("CREATE OR REPLACE PROCEDURE qe_double(IN x INT, OUT y INT) BEGIN SET y = x * 2; END");
			IDataAccess pg = Db(DatabaseType.PostgreSql, Env("DORLEREN_PGSQL"));
			// PostgreSQL takes an OUT function where MariaDB takes a procedure. Both are called
			// the same way with x and y.
			pg.SqlExecuteNonQuery("CREATE OR REPLACE FUNCTION qe_double(x INT, OUT y INT) AS $$ BEGIN y := x * 2; END $$ LANGUAGE plpgsql");
			foreach (IDataAccess db in new[] { maria, pg })
			{
				IDataParameter y = db.CreateParameterOutput("y", DbType.Int32);
				db.SpExecuteNonQuery("qe_double", db.CreateParameterInput("x", DbType.Int32, 21), y);
				Assert.Equal(42, Convert.ToInt32(y.Value));
			}
		}

		[Fact]
		public void EnginesWithoutAServerHereBuildTheirParameters()
		{
			// OleDb is left out: Mono's OleDbConnection throws as it is made, and again from its
			// finalizer, which brings the test host down.
			foreach (var (type, parameter) in new[] { (DatabaseType.SQLServer, "SqlParameter"), (DatabaseType.Oracle, "OracleParameter") })
			{
				// Only parameter building is checked, so nothing needs to answer at this address.
				IDataAccess db = Db(type, "Data Source=127.0.0.1");
				Assert.Equal(type, db.DatabaseType);
				IDataParameter input = db.CreateParameterInput("id", DbType.Int32, 7), output = db.CreateParameterReturn();
				Assert.Equal(parameter, input.GetType().Name);
				Assert.Equal(7, input.Value);
				Assert.Equal(ParameterDirection.ReturnValue, output.Direction);
			}
		}
	}
}
