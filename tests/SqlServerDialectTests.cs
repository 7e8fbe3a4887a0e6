/*
 * Checks the SQL text that SbfSqlServerDialect and SbfSqlAzureDialect write for column types,
 * literals, DROP INDEX, paged and count queries, and connection URLs, all without a server.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The SQL text the SQL Server and Azure dialects write; no server is needed.
    /// </summary>
    public class SqlServerDialectTests
    {
        /// <summary>
        /// The dialect is a shared singleton; none of these tests changes its state.
        /// </summary>
        private static readonly SbfSqlServerDialect Dialect = SbfSqlServerDialect.Instance;

        [Fact]
        public void ColumnTypes_FollowTheDomainKind()
        {
            // A plain bounded string maps to VARCHAR; the variant built with the extra arguments
            // below maps to NVARCHAR.
            Assert.Equal("VARCHAR(50)", UbiString.Domain.Make(50).GetSqlTypeString(Dialect));
            Assert.Equal("NVARCHAR(40)", UbiString.Domain.Make(40, UbiString.Domain.CmpEnum.eq, UbiString.Domain.CharConstraintEnum.None, true, true).GetSqlTypeString(Dialect));
            // Unbounded strings and memos both map to NVARCHAR(max).
            Assert.Equal("NVARCHAR(max)", UbiDomain.String.GetSqlTypeString(Dialect));
            Assert.Equal("NVARCHAR(max)", UbiDomain.Memo.GetSqlTypeString(Dialect));
            Assert.Equal("VARBINARY(max)", UbiDomain.Blob.GetSqlTypeString(Dialect));
            Assert.Equal("XML", UbiDomain.XmlDocument.GetSqlTypeString(Dialect));
            Assert.Equal("FLOAT(53)", UbiDomain.Double.GetSqlTypeString(Dialect));
            // Times are stored as INT and durations as BIGINT, both as milliseconds.
            Assert.Equal("INT", UbiTime.DefaultDomain.GetSqlTypeString(Dialect));
            Assert.Equal("BIGINT", UbiDuration.DefaultDomain.GetSqlTypeString(Dialect));
        }

        [Fact]
        public void Literals_DurationAsMillisAndGuidQuoted()
        {
            // Two hours is 2 × 3600 × 1000 = 7200000 ms, written as a bare number.
            Assert.Equal("7200000", UbiDuration.DefaultDomain.FormatSqlValue(Dialect, new UbiDuration(2, UbiDuration.UnitEnum.Hour)));
            Guid id = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
            // The Guid is written in its lowercase hyphenated form inside single quotes.
            Assert.Equal("'0f8fad5b-d9cb-469f-a165-70867728950e'", Dialect.FormatGuid(id));
        }

        [Fact]
        public void DropIndex_TSqlNamesTheTableAndAzureUsesOn()
        {
            var commands = new List<string>();
            var index = new SbfSqlDialect.IndexSchema("IX_Client_Name", false);
            Dialect.AddSqlCommandDropIndex("Client", index, commands);
            SbfSqlAzureDialect.Instance.AddSqlCommandDropIndex("Client", index, commands);
            // Both calls append to the same list in call order: T-SQL writes table.index, and
            // Azure writes index ON table.
            Assert.Equal(new[] { "DROP INDEX Client.IX_Client_Name", "DROP INDEX IX_Client_Name ON Client" }, commands);
        }

        [Fact]
        public void QueryString_TopFirstPageThenRowNumberPaging()
        {
            // Offset 0 needs no ROW_NUMBER and uses TOP count.
            Assert.Equal("SELECT TOP 10 a, b FROM T WHERE a > 1 ORDER BY a",
                Dialect.GetSqlQueryString("a, b", "T", "a > 1", "a", 0, 10));
            // Offset 20 and count 10 select sortRow 21 through 30: the lower bound is offset + 1
            // and the upper bound is offset + 1 + count, exclusive.
            Assert.Equal("SELECT a, b FROM (SELECT a, b, ROW_NUMBER() OVER (ORDER BY a) as sortRow FROM T WHERE a > 1) as query WHERE (query.sortRow >= 21 and query.sortRow < 31) ORDER BY a",
                Dialect.GetSqlQueryString("a, b", "T", "a > 1", "a", 20, 10));
            // A count of -1 drops the upper bound, and a null where clause drops the inner WHERE.
            Assert.Equal("SELECT a FROM (SELECT a, ROW_NUMBER() OVER (ORDER BY a) as sortRow FROM T) as query WHERE (query.sortRow >= 21) ORDER BY a",
                Dialect.GetSqlQueryString("a", "T", null, "a", 20, -1));

            // Paging past the first row without an order column throws.
            Assert.Throws<UbiException>(() => Dialect.GetSqlQueryString("a", "T", null, null, 20, 10));
        }

        [Fact]
        public void CountQuery_ReadsWithNolockUnlessTheCacheIsDistributed()
        {
            // When the cache is not distributed, the FROM clause reads with(nolock); BracketName
            // wraps the table name in brackets.
            Assert.Equal("SELECT COUNT(*) FROM [Client] with(nolock)",
                Dialect.GetSqlQueryString(Dialect.CountString, Dialect.GetSqlFromClause(false, Dialect.BracketName("Client")), null, null));
            // When the cache is distributed, the name is returned unchanged.
            Assert.Equal("[Client]", Dialect.GetSqlFromClause(true, "[Client]"));
        }

        [Fact]
        public void Url_ServerAndDatabaseAreReadBackIntoTheConnectionString()
        {
            string url = Dialect.GetUrl("srv1", "Compta");
            Assert.Equal("SqlClient:server=srv1; database=Compta", url);

            // Building the settings also fills DbServer and DbName on info from its URL.
            var info = new SbfSqlConnectionInfo(Dialect, url, "app", "secret", null);
            var settings = Dialect.BuildConnectionStringSettings("main", info);
            Assert.Equal("srv1", info.DbServer);
            Assert.Equal("Compta", info.DbName);
            Assert.Equal("Data Source=srv1;Persist Security Info=True;Password=secret;User ID=app;Initial Catalog=Compta", settings.ConnectionString);
        }

        [Fact]
        public void Url_OptionsWithoutExactlyOneValueAreIgnored()
        {
            // server= has no value and database=Db=1 has two, so neither option is taken and both
            // fields stay null.
            var info = new SbfSqlConnectionInfo(Dialect, "SqlClient:server=; database=Db=1", "app", "secret", null);
            Dialect.ParseDatabaseUrl(info.Url, info);
            Assert.Null(info.DbServer);
            Assert.Null(info.DbName);
        }
    }
}
