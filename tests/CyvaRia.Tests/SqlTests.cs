/*
 * Tests the SQL helpers. QueryGenerator builds select, insert, update and delete text under each
 * quoting mode. SqlBuilder loads named queries from a text file, fills {placeholders}, appends
 * filters and saves and reloads a binary form. DbTests drive ServerDbOperations through SqliteOps,
 * an in-memory SQLite subclass. xUnit creates a new instance for each test, so every DbTests test
 * starts from the same freshly created three-row table, and Dispose disconnects it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;
using Q = CyvaRia.QueryGenerator.QuotaUsageType;

namespace CyvaRia.Tests
{
    /// <summary>
    /// Overrides the provider-specific members of ServerDbOperations with SQLite ones. With
    /// ":memory:" each connection gets its own empty database, which lasts only while that
    /// connection stays open.
    /// </summary>
    class SqliteOps : ServerDbOperations
    {
        public SqliteOps() : base("Data Source=:memory:") { }
        public override void Connect() { connection = new SQLiteConnection(connectionString); connection.Open(); }
        /// <summary>
        /// LastInsertRowId is the rowid of the latest insert on this connection; after the three
        /// seed rows, the next insert gives 4.
        /// </summary>
        protected override long? GetLastId() => ((SQLiteConnection)connection).LastInsertRowId;

        protected override IDbCommand CreateCommandSpecific(string query, Dictionary<string, object> parameters = null)
        {
            var cmd = new SQLiteCommand(query, (SQLiteConnection)connection);
            // A null dictionary means a command without parameters.
            foreach (var kv in parameters ?? new Dictionary<string, object>()) cmd.Parameters.AddWithValue(kv.Key, kv.Value);
            return cmd;
        }
    }

    public class SqlTests : TestBase
    {
        /// <summary>
        /// Builds the dictionary from alternating keys and values, so H("id", "1", "userid", "2")
        /// maps id to 1 and userid to 2.
        /// </summary>
        static Dictionary<string, string> H(params string[] kv) => SqlBuilder.BuildHashtable(kv);

        [Fact]
        public void QueryGeneratorSelect()
        {
            Assert.Equal("select a, b from t", new QueryGenerator("t", "a, b").Select());
            // The third argument names the where fields. x is given and is quoted as 'v', y is
            // absent and becomes "is null", and the two conditions are joined with " and ".
            Assert.Equal("select a from t where x='v'  and  y is null", new QueryGenerator("t", "a", "x;y").Select(new Hashtable { ["x"] = "v" }));
        }

        /// <summary>
        /// NONE inserts values raw; AUTO quotes and escapes strings only; ALL_BUT_NULL quotes
        /// everything except the text "null"; ALL quotes even that.
        /// </summary>
        [Theory]
        [InlineData(Q.NONE, "(it's, 5, null)")]
        [InlineData(Q.AUTO, "('it''s', 5, null)")]
        [InlineData(Q.ALL_BUT_NULL, "('it''s', '5', null)")]
        [InlineData(Q.ALL, "('it''s', '5', 'null')")]
        public void QueryGeneratorInsertQuoteModes(Q mode, string values)
        {
            var q = new QueryGenerator("t", "a,b,c,d") { QuotaUsage = mode };
            // Only keys present in the row appear: d is a declared field but is absent, so it is
            // left out of the column list.
            Assert.Equal("insert into t (a, b, c) values " + values, q.Insert(new Hashtable { ["a"] = "it's", ["b"] = 5, ["c"] = "null" }));
        }

        [Fact]
        public void QueryGeneratorUpdateAndDelete()
        {
            var q = new QueryGenerator("t", "a,b", "id") { QuotaUsage = Q.AUTO };
            // id is the key field, so it goes into the where clause instead of set. A key missing
            // from the row gives "is null" in Delete.
            Assert.Equal("update t set a='x' where id=3", q.Update(new Hashtable { ["a"] = "x", ["id"] = 3 }));
            Assert.Equal("delete from t where id is null", q.Delete(new Hashtable()));
        }

        [Fact]
        public void QueryGeneratorMissingFields()
        {
            var q = new QueryGenerator("t", "a,b", "id");
            // A row that holds only the key and none of the data fields a and b is refused by both
            // Insert and Update.
            Assert.Throws<ArgumentException>(() => q.Insert(new Hashtable { ["id"] = 1 }));
            Assert.Throws<ArgumentException>(() => q.Update(new Hashtable { ["id"] = 1 }));
        }

        SqlBuilder LoadSql()
        {
            var b = new SqlBuilder();
            // Lines starting with #, -- or // and blank lines are skipped. Every other line is
            // name = query, and ';' splits one name into several queries.
            Assert.True(b.LoadText(Write("q.sql", "# comment\n-- comment\n// comment\n\n"
                + "users = select * from users where name='{name}';select count(*) from users\n"
                + "add = insert into users (name) values ('{name}')\nplain = select 1\n")));
            return b;
        }

        [Fact]
        public void SqlBuilderLoadsTextAndSubstitutes()
        {
            var b = LoadSql();
            Assert.Equal("select 1", b["plain"]);
            // Values are put into the quoted placeholders with single quotes doubled, so O'Brien
            // becomes O''Brien.
            Assert.Equal(new[] { "select * from users where name='O''Brien'", "select count(*) from users" }, b.GetQueries("users", H("name", "O'Brien")));
            // The indexer with a name, a key and a value fills a single placeholder.
            Assert.Equal("select * from users where name='x'", b["users", "name", "x"]);
            Assert.Equal("", b.GetQuery("plain", 5));
            // Query.ToString fills {key} from the dictionary. {0} and {1} are plain keys, and the
            // output follows their order in the text, not their numbers.
            Assert.Equal("select * from t where id=1 and owner=2", new Query("select * from t where id={id} and owner={userid}").ToString(H("id", "1", "userid", "2")));
            Assert.Equal("select b, a", new Query("select {1}, {0}").ToString(H("0", "a", "1", "b")));
        }

        [Fact]
        public void SqlBuilderFilters()
        {
            var b = LoadSql();
            var f = H("age", "3");
            // A filter dictionary adds a where clause, or an " and " clause when the query already
            // has one. The value is quoted, and a trailing space is left behind, which TrimEnd
            // removes.
            Assert.Equal("select 1 where age='3'", b.GetQuery("plain", null, f).TrimEnd());
            Assert.Equal("select * from users where name='x' and age='3'", b.GetQuery("users", H("name", "x"), f).TrimEnd());
            // Insert statements get no filter.
            Assert.Equal("insert into users (name) values ('x')", b.GetQuery("add", H("name", "x"), f));
            // A filter given as a string is appended verbatim.
            Assert.Equal("select * from t where a=1 and b=2", new Query("select * from t where a={a}").ToString(H("a", "1"), "b=2"));
            Assert.Equal("select 1 where b=2", new Query("select 1").ToString(null, "b=2"));
            // In a QuerySet only the select gets the filter; the INSERT, even in upper case, is
            // left alone, and each part keeps the spaces around the ';' split.
            Assert.Equal(new[] { "select 1 where age='3' ", " INSERT into t (a) values (1)" }, new QuerySet("select 1; INSERT into t (a) values (1)").GetQueries(null, f));
        }

        [Fact]
        public void SqlBuilderErrors()
        {
            var b = LoadSql();
            // A query whose placeholder has no value throws ArgumentException. Reading it through
            // the indexer with no values at all throws CyvaRiaException.
            Assert.Throws<ArgumentException>(() => b.GetQuery("add", H("other", "x")));
            Assert.Throws<CyvaRiaException>(() => b["add"]);
            // A line with no '=' makes LoadText throw FormatException instead of returning false.
            Assert.Throws<FormatException>(() => new SqlBuilder().LoadText(Write("bad.sql", "no equals sign\n")));
        }

        [Fact]
        public void SqlBuilderBinaryRoundTrip()
        {
            var b = LoadSql();
            var f = Path.Combine(Dir, "q.bsql");
            Assert.True(b.SaveBinary(f));
            // The reloaded builder must give the same substituted queries as the original.
            Assert.Equal(b.GetQueries("users", H("name", "n")), SqlBuilder.LoadBinary(f).GetQueries("users", H("name", "n")));
        }
    }

    public class DbTests : TestBase
    {
        readonly SqliteOps db = new SqliteOps();
        readonly List<string> log = new List<string>();

        public DbTests()
        {
            db.Connect();
            db.Execute("create table t (id integer primary key, name text, score integer)");
            // Row b has a NULL score, which the null-handling reads below depend on.
            db.Execute("insert into t (name, score) values ('a', 10), ('b', null), ('c', 30)");
            // Log is attached after setup, so log[0] is the first statement a test runs.
            db.Log = log.Add;
        }

        public override void Dispose() { db.Disconnect(); base.Dispose(); }

        static Dictionary<string, object> P(string k, object v) => new Dictionary<string, object> { [k] = v };

        [Fact]
        public void DbElementReads()
        {
            Assert.Equal("a", db.GetElement("select name from t where id=@id", P("@id", 1)));
            // With no matching row, the untyped read gives an empty string.
            Assert.Equal("", db.GetElement("select name from t where id=99"));
            Assert.Equal("b", db.GetElement<string>("select name from t where id=2"));
            // SQLite returns count(*) as a long; with TryTypeConversion on, it is converted to the
            // type of the default (int). Turning it off makes the same read throw
            // InvalidCastException.
            Assert.Equal(3, db.GetElement("select count(*) from t", 0)); // long converted to int
            // The default is returned both when no row matches and, on the next line, when the
            // value is NULL.
            Assert.Equal(-1, db.GetElement("select id from t where id=99", -1));
            Assert.Equal(-1, db.GetElement("select score from t where id=2", -1));
            // Each log entry is the query text, a newline and the dump of its parameters.
            Assert.Equal("select name from t where id=@id" + Environment.NewLine + ObjectDumper.Dump(P("@id", 1)), log[0]);
            db.TryTypeConversion = false;
            Assert.Throws<InvalidCastException>(() => db.GetElement("select count(*) from t", 0));
        }

        [Fact]
        public void DbColumnRowAndKeyValueReads()
        {
            Assert.Equal(new[] { "a", "b", "c" }, db.GetColumn("select name from t order by id"));
            Assert.Equal(new[] { "a", "b", "c" }, db.GetColumn<string>("select name from t order by id"));
            Assert.Equal(new[] { 1, 2, 3 }, db.GetColumn("select id from t order by id", 0));
            // String rows render NULL as "", while GetObjectRow keeps null.
            Assert.Equal(new Dictionary<string, string> { ["id"] = "2", ["name"] = "b", ["score"] = "" }, db.GetRow("select * from t where id=2"));
            Assert.Equal(new Dictionary<string, object> { ["name"] = "b", ["score"] = null }, db.GetObjectRow("select name, score from t where id=2"));
            // The typed overload converts every column to the type of the default.
            Assert.Equal(new Dictionary<string, int> { ["id"] = 3, ["s"] = 30 }, db.GetRow("select id, score as s from t where id=3", 0));
            Assert.Empty(db.GetRow("select * from t where id=99"));
            Assert.Equal(new Dictionary<string, string> { ["a"] = "1", ["b"] = "2", ["c"] = "3" }, db.GetKeyVal("select name, id from t"));
            // The first column gives the key and the second the value.
            Assert.Equal(new Dictionary<string, long> { ["a"] = 10, ["c"] = 30 }, db.GetKeyVal("select name, score from t where score is not null", 0L));
            // More than two columns throws ArgumentException.
            Assert.Throws<ArgumentException>(() => db.GetKeyVal("select * from t"));
            // Rows whose key is NULL are dropped by both overloads: here that is b's row and the
            // added 'd' row.
            const string nullKeys = "select score, name from t union all select null, 'd'";
            Assert.Equal(new Dictionary<string, string> { ["10"] = "a", ["30"] = "c" }, db.GetKeyVal(nullKeys));
            Assert.Equal(new Dictionary<string, string> { ["10"] = "a", ["30"] = "c" }, db.GetKeyVal(nullKeys, ""));
        }

        [Fact]
        public void DbMatrixReads()
        {
            var m = db.GetMatrix("select id, score from t order by id");
            // GetMatrix renders b's NULL score as an empty string.
            Assert.Equal(new[] { "1/10", "2/", "3/30" }, m.Select(r => r["id"] + "/" + r["score"]));
            Assert.Null(db.GetObjectMatrix("select score from t order by id")[1]["score"]);
            // NULL > 0 is not true in SQL, so b's row is excluded and two rows remain.
            Assert.Equal(new[] { 10L, 30L }, db.GetMatrix("select score from t where score > 0", 0L).Select(r => r["score"]));
            Assert.Equal(new[] { "a", "b", "c" }, db.Query("select name from t order by id").Select(r => r["name"]));
        }

        [Fact]
        public void DbExecuteAndInsertGetId()
        {
            // Execute returns the affected row count: ids 2 and 3.
            Assert.Equal(2, db.Execute("update t set name='x' where id > @id", P("@id", 1)));
            Assert.Equal(4L, db.InsertGetId("insert into t (name) values ('d')"));
            // InsertGetId refuses a statement that is not an insert, and Execute refuses empty
            // text.
            Assert.Throws<ArgumentException>(() => db.InsertGetId("update t set name='y'"));
            Assert.Throws<ArgumentException>(() => db.Execute(""));
        }

        [Fact]
        public void DbTransactions()
        {
            db.Begin();
            db.Execute("insert into t (name) values ('r')");
            // Rollback discards the insert, so the count stays 3; after Commit it is 4.
            db.Rollback();
            Assert.Equal(3, db.GetElement("select count(*) from t", 0));
            db.Begin();
            db.Execute("insert into t (name) values ('k')");
            db.Commit();
            Assert.Equal(4, db.GetElement("select count(*) from t", 0));
            // Commit or Rollback with no open transaction throws.
            Assert.Throws<InvalidOperationException>(() => db.Commit());
            Assert.Throws<InvalidOperationException>(() => db.Rollback());
            db.Disconnect();
            Assert.Equal(ConnectionState.Closed, db.ConnectionState);
        }
    }
}
