/*
 * Exercises the SQL Server Compact driver through the Valdera connection pool. A new .sdf file is
 * created, a table is written and read back, work left uncommitted is dropped on release, and a
 * missing file is reported through a native error number.
 */
using System;
using System.IO;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Sql.Drivers;
using Valdera.Kernel.Sql.Drivers.SqlServerCE;
using Xunit;

namespace Backend.Tests
{
    public class SqlCompactTests
    {
        /// <summary>A SQL CE dialect, made as 001's archives dialect is.</summary>
        private sealed class CompactDialect : SbfSqlServerCompactDialect
        {
            /// <summary>
            /// The name and the false flag are passed unchanged to SbfSqlServerCompactDialect.
            /// </summary>
            public CompactDialect()
                : base("SqlCompactTests", false)
            {
            }
        }

        /// <summary>
        /// xUnit creates a new instance per test, so the driver is registered before each test.
        /// </summary>
        public SqlCompactTests()
        {
            // As the application does when it starts.
            SbfSqlDriversManager.Instance.SqlServerCE = new SbfDriverForSqlServerCE();
        }

        private static string NewSdfFile()
        {
            // A fresh file name per test, so no test ever sees another test's database.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sdf");
        }

        [Fact]
        public void CompactDatabase_StoresRowsAndReadsThemBack()
        {
            string file = NewSdfFile();
            // The file must exist before a connection is allocated. This call takes a plain
            // connection string, while SbfSqlConnectionInfo takes the same source behind a
            // SqlCompact: prefix.
            SbfSqlDriversManager.Instance.SqlServerCE.CreateDataBase("Data Source='" + file + "';");
            SbfSqlConnectionInfo info = new SbfSqlConnectionInfo(new CompactDialect(), "SqlCompact:Data Source=" + file, null, null, null);

            UbiSqlConnection cnx = UbiSqlConnectionPool.Instance.AllocDbConnection(info);
            // DbName is parsed out of the URL and is the file path itself.
            Assert.Equal(file, info.DbName);
            cnx.ExecuteNonQuery("CREATE TABLE [Archive] ([Id] NVARCHAR(20) NOT NULL PRIMARY KEY, [Body] NTEXT, [Size] INT)");
            Assert.True(cnx.HasTable("Archive"));
            cnx.ExecuteSingleRow("INSERT INTO [Archive] ([Id], [Body], [Size]) VALUES ('A1', 'first archive', 12)");

            // Work not committed is rolled back when the pool takes the connection back.
            cnx.AutoCommit = false;
            cnx.ExecuteSingleRow("INSERT INTO [Archive] ([Id], [Body], [Size]) VALUES ('A2', 'never committed', 3)");
            // A2 was inserted with AutoCommit off, so releasing the connection rolls it back.
            cnx.Release();

            UbiSqlConnection again = UbiSqlConnectionPool.Instance.AllocDbConnection(info);
            // The pool hands back the very connection object that was just released.
            Assert.Same(cnx, again);
            using (UbiSqlResultSet rs = again.ExecuteQuery("SELECT [Id], [Body], [Size] FROM [Archive]"))
            {
                Assert.True(rs.MoveNext());
                Assert.Equal("A1", rs.GetString(0));
                Assert.Equal("first archive", rs.GetString(1));
                Assert.Equal(12, rs.GetInt(2));
                // Only A1 is left, which confirms the rollback.
                Assert.False(rs.MoveNext());
            }
            again.Release();
            // Closes the pooled connections for this info, so that the check below finds the file
            // free.
            UbiSqlConnectionPool.Instance.CloseAllConnections(info);

            // CheckConnection returns 0 when the file opens.
            Assert.Equal(0, SbfSqlDriversManager.Instance.SqlServerCE.CheckConnection("Data Source='" + file + "';"));
        }

        [Fact]
        public void MissingDatabaseFile_GivesTheEngineNativeError()
        {
            string file = NewSdfFile();
            // For a file that does not exist, CheckConnection returns this native error number
            // instead of throwing.
            Assert.Equal(25046, SbfSqlDriversManager.Instance.SqlServerCE.CheckConnection("Data Source='" + file + "';"));

            SbfSqlConnectionInfo info = new SbfSqlConnectionInfo(new CompactDialect(), "SqlCompact:Data Source=" + file, null, null, null);
            Assert.Throws<UbiException>(() => new UbiSqlConnection(info));
            // The failed connection attempt did not create the file.
            Assert.False(File.Exists(file));
        }
    }
}
