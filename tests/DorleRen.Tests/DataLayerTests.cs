using System;
using System.IO;
using System.Linq;
using DorleRen.Structure.Model;
using DorleRen.Structure.Model.LoadBalance;
using Xunit;

namespace DorleRen.Tests
{
	/// <summary>Run alone: under Mono, domains made and settings first read alongside other classes' race.</summary>
	[CollectionDefinition("DataLayer", DisableParallelization = true)]
	public class DataLayerCollection { }

	[Collection("DataLayer")]
	public class DataLayerTests
	{
		// [DataSource] takes constants: the servers and users .ci/run makes.
		const string Pg = "Host=127.0.0.1;Port=5432;Database=dorleren;Username=dorleren;Password=dorleren";
		const string Fb = "DataSource=127.0.0.1;Database=/var/lib/firebird/3.0/data/dorleren.fdb;User=dorleren;Password=dorleren;Pooling=false";

		[DataSourceCluster("main")]
		public class MainData : DataLayer { }

		[DataSourceCluster("nosuch")]
		public class UnknownData : DataLayer { }

		[DataSourceCluster("empty")]
		public class EmptyData : DataLayer { }

		[DataSource("PostgreSql", Pg)]
		public class PgData : DataLayer { }

		[DataSource("FireBird", Fb)]
		public class FbProc : DataLayer { }

		/// <summary>
		/// Fails with the variable's name instead of passing null on when the variable is missing.
		/// </summary>
		static string Env(string name) => Environment.GetEnvironmentVariable(name) ?? throw new InvalidOperationException(name + " is not set: .ci/run starts the servers and sets it");

		static string Map(string xml)
		{
			string map = TestDomain.NewFile(".xml");
			File.WriteAllText(map, xml);
			return map;
		}

		[Fact]
		public void AClusterClassTakesItsDatabasesByWeightAndWritesMariaDB()
		{
			string maria = Env("DORLEREN_MYSQL");
			string map = Map("<root><Cluster Id='main'>"
				+ "<Database Id='A' Enable='true' Weight='3' DatabaseType='MySql' ConnectionString='" + maria + "'/>"
				+ "<Database Id='B' Enable='true' Weight='1' DatabaseType='mysql' ConnectionString='" + maria + ";Default Command Timeout=31'/>"
				+ "<Database Id='C' Enable='false' Weight='5' DatabaseType='MySql' ConnectionString='" + maria + ";Default Command Timeout=32'/>"
				+ "</Cluster></root>");
			string result = TestDomain.Run(() =>
			{
				// C is disabled: it never takes a turn and its weight counts for nothing.
				string order = string.Concat(Enumerable.Range(0, 8).Select(i => new MainData().DataAccess.ConnectionString).Select(c => c.EndsWith("31") ? "B" : c.EndsWith("32") ? "C" : "A"));
				var data = new MainData();
				// CREATE OR REPLACE TABLE is MariaDB syntax, so DORLEREN_MYSQL must point at a
				// MariaDB server.
				data.DataAccess.SqlExecuteNonQuery("CREATE OR REPLACE TABLE dl_rows (id INT)");
				data.DataAccess.SqlExecuteNonQuery("INSERT INTO dl_rows VALUES (@id)", data.DataAccess.CreateParameterInput("@id", System.Data.DbType.Int32, 5));
				return order + " " + data.DataAccess.SqlExecuteScalar("SELECT id FROM dl_rows");
			}, "RS0", TestDomain.NewFile(".log"), "RS106", map);
			// Weights 3 and 1 make a cycle of four: A three times, then B. Eight reads therefore
			// give AAABAAAB, and the scalar is the row inserted.
			Assert.Equal("AAABAAAB 5", result);
		}

		[Fact]
		public void ADataSourceClassOnPostgreSqlKeepsOnlyCommittedRowsAndPagesOnlySqlServer()
		{
			var data = new PgData();
			data.DataAccess.SqlExecuteNonQuery("DROP TABLE IF EXISTS dl_rows; CREATE TABLE dl_rows (id INT)");
			data.TransBegin();
			data.DataAccess.SqlExecuteNonQuery("INSERT INTO dl_rows VALUES (1)");
			data.TransRollBack();
			// PostgreSQL returns COUNT(*) as a bigint, hence 0L. The id column is int, hence 2
			// below.
			Assert.Equal(0L, data.DataAccess.SqlExecuteScalar("SELECT COUNT(*) FROM dl_rows"));
			data.TransBegin();
			data.DataAccess.SqlExecuteNonQuery("INSERT INTO dl_rows VALUES (2)");
			data.TransCommit();
			// A new PgData instance reads the row, which shows the commit reached the database.
			Assert.Equal(2, new PgData().DataAccess.SqlExecuteScalar("SELECT id FROM dl_rows"));
			// On PostgreSQL, PagePartition gives null rather than a page.
			Assert.Null(data.PagePartition("SELECT id FROM dl_rows", "id", 10, 1));
		}

		[Fact]
		public void AnUnknownClusterIsLoggedAsAConfigErrorAndAnEmptyOneIsRefused()
		{
			string log = TestDomain.NewFile(".log");
			string result = TestDomain.Run(() =>
			{
				// An unknown cluster id surfaces as an exception that wraps a
				// NullReferenceException. An empty cluster throws with its own message.
				Exception unknown = Record.Exception(() => new UnknownData().DataAccess);
				Exception empty = Record.Exception(() => new EmptyData().DataAccess);
				return unknown.InnerException.GetType().Name + "|" + empty.Message;
			}, "RS0", log, "RS106", Map("<root><Cluster Id='empty'/></root>"));
			Assert.Equal("NullReferenceException|Unable Reader ClusterId : [empty] Check Mapping XML File ", result);
			// The unknown cluster is also written to the error log under number 55600.
			Assert.Contains("RS15650: 55600RS16078", File.ReadAllText(log));
		}

		[Fact]
		public void ExecuteCallsTheStoredProcedureItsNodeNames()
		{
			// The node's XPath (FullMetodName) is made of hidden strings: with the stand-in it is one
			// element name, the class's namespace and name and each key between placeholders.
			string node = "RS1796DorleRen.TestsRS1860FbProcRS1866RS17041RS1720IdRS1788RS18781RS1958";
			// Made here: under Mono a Firebird connection opened in a later domain before that domain
			// first reads its settings leaves them empty.
			new FbProc().DataAccess.SqlExecuteNonQuery("CREATE OR ALTER PROCEDURE dl_nine RETURNS (x INT) AS BEGIN x = 9; SUSPEND; END");
			string result = TestDomain.Run(() =>
			{
				var data = new FbProc();
				data.Keys["Id"] = 4;
				data.Execute();
				// The procedure's single row puts 9 in the table, and ReturnValue stays 0.
				return data.Table.Rows[0][0] + " " + data.ReturnValue;
			}, "RS0", TestDomain.NewFile(".log"), "RS106", Map("<" + node + " RS1964='dl_nine'/>"));
			Assert.Equal("9 0", result);
		}
	}
}
