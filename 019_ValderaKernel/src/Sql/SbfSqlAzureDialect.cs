/*
 * Adapts the SQL Server dialect to Azure SQL: it retries on throttling errors, emits index DDL
 * that rebuilds in place, and drops, sizes and lists databases through SMO sessions opened on the
 * server's master database. Most management methods first fill the server and database name from
 * the connection URL when either is missing, then open a short-lived SqlConnection from
 * GetConnection wrapped in an SMO Server. Per-database queries reuse the caller's connection when
 * it already targets the requested database, and otherwise build and dispose a temporary one.
 * Space figures are in megabytes, and IncrTotalSpace snaps the requested size to fixed gigabyte
 * tiers before altering the database.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

#pragma warning disable 1591
namespace Valdera.Kernel.Sql
{
    public class SbfSqlAzureDialect : SbfSqlServerDialect
    {
        /// <summary>
        /// Holds the object built on the first read of Instance and returned by every later read.
        /// </summary>
        private static SbfSqlAzureDialect _instance = null;
        #region DB Specific

        /// <summary>
        /// Instance calls this with the name "SqlAzure"; the name is only passed on to the base
        /// dialect.
        /// </summary>
        protected internal SbfSqlAzureDialect(string name) : base (name)
        {

        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal, e.g. a'b
            // becomes a''b; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Wraps a name in brackets, doubling closing brackets, so it is read as one identifier.
        /// </summary>
        private static string QuoteSqlIdentifier(string name)
        {
            // Example: a]b becomes [a]]b], so a closing bracket inside the name cannot end the
            // identifier early.
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <returns>null if retry should occur</returns>
        internal override System.Exception ProcessConnectionException(UbiSqlConnection cnx, System.Exception exceptionToProcess, string sqlQuery, int retryCount, out bool retry)
        {
            // Anything other than a SqlException is returned unchanged and never retried.
            SqlException e = exceptionToProcess as SqlException;
            if (e == null)
            {
                retry = false;
                return exceptionToProcess;
            }
            
            // Three throttling numbers share one body through stacked case labels; any other
            // number goes straight to the base handler.
            switch (e.Number)
            {
                // See http://msdn.microsoft.com/en-us/library/ff394106.aspx for sql azure error codes
                case 10928:
                    // Limit reached
                    // [Explain=The service limits have been reached.]
                case 10929:
                    //The request limits for this database have been reached. Reduce the number of concurrent requests and retry.
                    // We need to wait.
                case 40501:
                    // The request limit for the database is xxx and has been reached. Retry attempts ...
                    // We need to wait.

                    // sleeping is done in the Connection Manager.
                    if (TryToReopenConnection(cnx.Connection))
                    {
                        // Reached only after the connection was reopened, so the caller can run
                        // the same query again on it.
                        UbiLog.Warning("SQL_ERROR", "The SQL error #" + e.Number + " was raised, sleep for a while and retry." +
                                                    "Query = " + sqlQuery + ", retry count = " + retryCount);
                        // A true retry flag with a null result tells the caller to re-run the
                        // query rather than throw.
                        retry = true;
                        return null;                        
                    }
                    else
                    {
                        // If the connection cannot be reopened, the error is handed to the base
                        // handler like any other number.
                        break;
                    }
            }

            return base.ProcessConnectionException(cnx, exceptionToProcess, sqlQuery, retryCount, out retry);
        }
        // SqlServer syntax => create [UNIQUE] index [CLUSTERED|NONCLUSTERED] NomDeIndex on table (Nomdechamp, ...) [with drop_existing = true]
        internal override void AddSqlCommandUpdateIndex(string tableName, SbfSqlDialect.IndexSchema sqlIndex, UbiIndex index, UbiCache cache,
                                                                                IList<string> sqlCommands)
        {
            // The create statement comes from the index itself; this method only decides whether
            // to add the rebuild clause.
            string sqlCreateString = index.GetSqlCreateString(this, cache);
            // Dans le cas d'un drop table, l'index est déjà détruit : il ne faut pas tenter de dropper pour updater.
            if (sqlIndex != null && !sqlIndex.DroppedByTableUpdate)
            {
                // DROP_EXISTING replaces the existing index in one statement, so no separate DROP
                // INDEX is emitted for an update.
                sqlCreateString += " WITH (DROP_EXISTING=ON)";
            }
            sqlCommands.Add(sqlCreateString);
        }

        // SqlServer syntax => drop index [name]-[table]
        internal override void AddSqlCommandDropIndex(string tableName, SbfSqlDialect.IndexSchema sqlIndex, IList<string> sqlCommands)
        {
            // Uses the DROP INDEX name ON table form; both names are inserted as given, and
            // sqlIndex must not be null.
            sqlCommands.Add("DROP INDEX " + sqlIndex.Name + " ON " + tableName);
        }
        
        
        public override string DbOptions
        {
            // Fixed options text: a 1 GB size cap and the web edition.
            get { return "(MAXSIZE=1GB,  EDITION='web')"; }
        }

        /// <summary>
        /// Do nothing in Azure. Connection created by settings new connection string.
        /// see: http://msdn.microsoft.com/en-us/library/windowsazure/ee621788.aspx
        /// </summary>
        public override bool DialectSupportCreateDbConnection
        {
            get
            {
                return false;
            }
        }

       
        /// <summary>
        /// With a schema name, drops every user table in that schema but keeps the database;
        /// without one, drops the whole database. Any exception turns into false, otherwise true.
        /// </summary>
        public override bool Delete(UbiSqlConnection cnx, string dbName, string schemaName)
        {
            try
            {
                // Server and database name are parsed from the URL only when one of them is
                // missing, so values already set are kept.
                if (string.IsNullOrEmpty(cnx.ConnectionInfo.DbServer) || string.IsNullOrEmpty(cnx.ConnectionInfo.DbName))
                {
                    this.ParseDatabaseUrl(cnx.ConnectionInfo.Url, cnx.ConnectionInfo);
                }

                // Passing null as the database makes GetConnection connect to master.
                using (SqlConnection connectionToSqlAzure = GetConnection(cnx.ConnectionInfo.DbServer, null, cnx.ConnectionInfo.Login,
                                                            cnx.ConnectionInfo.Password))
                {
                    Microsoft.SqlServer.Management.Smo.Server server = new Microsoft.SqlServer.Management.Smo.Server(
                        new ServerConnection(connectionToSqlAzure));

                    if (!string.IsNullOrEmpty(schemaName))
                    {
                        Microsoft.SqlServer.Management.Smo.Database database = server.Databases[dbName];
                        // Lists user tables (type 'U') whose owner uid matches the schema id of
                        // the given schema name.
                        string commandText =
                            "select name " +
                            "from sysobjects " +
                            "where uid=(select schema_id from sys.schemas where name='" + EscapeSqlLiteral(schemaName) + "')" +
                            " and type='U'";
                        DataSet tables = database.ExecuteWithResults(commandText);

                        foreach (DataRow row in tables.Tables[0].Rows)
                        {
                            string tablerName = (string) row[0];
                            // Tables are dropped one by one in result order, so a failure partway
                            // returns false with earlier tables already gone.
                            database.ExecuteWithResults("drop table " + QuoteSqlIdentifier(schemaName) + "." + QuoteSqlIdentifier(tablerName));
                        }
                    }
                    else
                    {
                        // Runs through the master database object, not through the database being
                        // dropped.
                        server.Databases["master"].ExecuteWithResults("DROP DATABASE " + dbName);
                    }
                }
            }
            catch
            {
                // Every exception is swallowed here; callers only see the false result.
                return false;
            }
            return true;
        }

        /// <see cref="http://msdn.microsoft.com/en-us/library/windowsazure/ff394115.aspx"/>
        public override long IncrTotalSpace(UbiSqlConnection cnx, string dbName, long incrSize)
        {
            // Allowed sizes (GB): 1, 5, 10, 20, 30, 40, 50, 100, 150
            int[] dbSizes = {1, 5, 10, 20, 30, 40, 50, 100, 150};

            // Integer division truncates, e.g. 1500 MB gives 1 GB; incrSize is also truncated, so
            // less than 1024 MB adds nothing.
            long oldDbSizeInGb = this.GetTotalSpace(cnx, dbName)/1024;
            long newDbSizeInGb = oldDbSizeInGb + incrSize/1024;
            
            // Snaps the target to a tier. Old 1 GB plus 3072 MB gives 4, first tier above is 5 and
            // the tier below (1) is not above old, so 5. Old 5 plus 7 GB gives 12; the tier below
            // 20 is 10, which is above 5, so the size rounds down to 10.
            for (int i = 0; i < dbSizes.Length; i++)
            {
                if (dbSizes[i] == newDbSizeInGb)
                {
                    if (dbSizes[i] == oldDbSizeInGb)
                    {
                        // An exact tier equal to the current size means no change, and no ALTER
                        // statement is sent.
                        return oldDbSizeInGb; // Nothing to append.
                    }
                    break;
                }
                else if (dbSizes[i] > newDbSizeInGb)
                {
                    if (i > 0 && dbSizes[i - 1] > oldDbSizeInGb)
                    {
                        newDbSizeInGb = dbSizes[i - 1];
                        break;
                    }
                    newDbSizeInGb = dbSizes[i];
                    break;
                }
                else
                {
                    // Above 150 GB the target is capped at the last tier, or the current size is
                    // returned when it is already 150.
                    if (i == dbSizes.Length - 1)
                    {
                        if (dbSizes[i] == oldDbSizeInGb)
                        {
                            return oldDbSizeInGb;
                        }
                        newDbSizeInGb = dbSizes[i];
                    }
                }
            }
            if (string.IsNullOrEmpty(cnx.ConnectionInfo.DbServer) || string.IsNullOrEmpty(cnx.ConnectionInfo.DbName))
            {
                this.ParseDatabaseUrl(cnx.ConnectionInfo.Url, cnx.ConnectionInfo);
            }
            using (SqlConnection connectionToSqlAzure = GetConnection(cnx.ConnectionInfo.DbServer, null, cnx.ConnectionInfo.Login,
                                                                      cnx.ConnectionInfo.Password))
            {
                Microsoft.SqlServer.Management.Smo.Server server = new Microsoft.SqlServer.Management.Smo.Server(
                    new ServerConnection(connectionToSqlAzure));
               
                Microsoft.SqlServer.Management.Smo.Database database = server.Databases["master"];
                // The size change is run from master.
                string commandText = "ALTER DATABASE " + dbName + " MODIFY (MAXSIZE=" + newDbSizeInGb + "GB)";

                database.ExecuteWithResults(commandText);
            }

            // Converts the chosen tier back to megabytes, the unit GetTotalSpace returns.
            return newDbSizeInGb*1024L;
        }

        public override long GetTotalSpace(UbiSqlConnection cnx, string dbName)
        {
            if (string.IsNullOrEmpty(cnx.ConnectionInfo.DbServer) || string.IsNullOrEmpty(cnx.ConnectionInfo.DbName))
            {
                this.ParseDatabaseUrl(cnx.ConnectionInfo.Url, cnx.ConnectionInfo);
            }

            // Without a database name, returns the sum of the maximum sizes of every database
            // except master, in megabytes.
            if (string.IsNullOrEmpty(dbName))
            {
                using (
                    SqlConnection connectionToSqlAzure = GetConnection(cnx.ConnectionInfo.DbServer, null, cnx.ConnectionInfo.Login,
                                                               cnx.ConnectionInfo.Password)
                    )
                {
                    decimal maxSizeInBytes = 0;
                    Microsoft.SqlServer.Management.Smo.Server server = new Microsoft.SqlServer.Management.Smo.Server(
                        new ServerConnection(connectionToSqlAzure));
                    foreach (Microsoft.SqlServer.Management.Smo.Database db in server.Databases)
                    {
                        if (db.Name != "master")
                        {
                            using (
                                DataSet ds = db.ExecuteWithResults("SELECT DATABASEPROPERTYEX ('" + EscapeSqlLiteral(db.Name) + "','MaxSizeInBytes')"))
                            {
                                // Each database reports its own MaxSizeInBytes, and the bytes are
                                // summed as decimal before conversion.
                                maxSizeInBytes += Convert.ToDecimal(ds.Tables[0].Rows[0][0]);
                            }
                        }
                    }
                    // Example: 1073741824 bytes divided by 1024 twice gives 1024 MB.
                    return Convert.ToInt64(maxSizeInBytes/1024/1024);
                }
            }
            
            {
                UbiSqlConnection usedCnx = cnx;
                // Reuses cnx only when its database name equals dbName, ignoring case under the
                // current culture; otherwise a temporary connection to dbName on the same server
                // is built.
                if (string.IsNullOrEmpty(dbName) || !string.Equals(cnx.ConnectionInfo.DbName, dbName, StringComparison.CurrentCultureIgnoreCase))
                {
                    string newUrl = GetUrl(cnx.ConnectionInfo.DbServer, dbName == null ? "" : dbName);
                    usedCnx = new UbiSqlConnection(new SbfSqlConnectionInfo(this, newUrl, cnx.ConnectionInfo.Login, cnx.ConnectionInfo.Password, null, null));
                }

                try
                {
                    string sqlQuery = "SELECT DATABASEPROPERTYEX ('" + EscapeSqlLiteral(dbName) + "','MaxSizeInBytes')";

                    using (UbiSqlResultSet rs = usedCnx.ExecuteQuery(sqlQuery))
                    {
                        rs.MoveNext();
                        // The property value is read as a double; the cast to long truncates any
                        // fraction of a megabyte.
                        double maxSizeInBytes = rs.GetDouble(0);
                        return (long) (maxSizeInBytes/1024/1024);
                    }
                }
                finally
                {
                    // Only the temporary connection is disposed; the caller's connection stays
                    // open.
                    if (usedCnx != cnx)
                    {
                        ((IDisposable)usedCnx).Dispose();
                    }
                }
            }
        }

        private SqlConnection GetConnection(string serverName, string dbName, string login, string password)
        {
            // An empty or null dbName selects master; all parts are joined into the string as
            // given.
            string cnxstring = "server=" + serverName + ";database=" +
                               (string.IsNullOrEmpty(dbName) ? "master" : dbName) + ";user id=" + login + ";password=" + password;
            // The connection is returned without being opened.
            SqlConnection connectionToSqlAzure = new SqlConnection(cnxstring);
            return connectionToSqlAzure;
        }

        public override long GetUsedSpace(UbiSqlConnection cnx, string dbName, string schemaName)
        {
            long result = 0L;
            if (string.IsNullOrEmpty(cnx.ConnectionInfo.DbServer) || string.IsNullOrEmpty(cnx.ConnectionInfo.DbName))
            {
                this.ParseDatabaseUrl(cnx.ConnectionInfo.Url, cnx.ConnectionInfo);
            }

            // Without a database name, sums for each non-master database the size of its own
            // files, rounded to whole megabytes.
            if (string.IsNullOrEmpty(dbName))
            {
                using (SqlConnection connectionToSqlAzure = GetConnection(cnx.ConnectionInfo.DbServer, null, cnx.ConnectionInfo.Login,
                                                            cnx.ConnectionInfo.Password))
                {
                    Microsoft.SqlServer.Management.Smo.Server server = new Microsoft.SqlServer.Management.Smo.Server(
                        new ServerConnection(connectionToSqlAzure));
                    // The size column counts 8 KB pages, so size times 8 divided by 1024 gives
                    // megabytes; DB_ID() picks whichever database runs the query.
                    string commandText = "SELECT CAST(SUM(size) * 8. / 1024 AS DECIMAL(8,2)) FROM sys.master_files WHERE database_id = DB_ID()";
                    decimal sizeOfAllDatabases = 0;
                    foreach (Microsoft.SqlServer.Management.Smo.Database db in server.Databases)
                    {
                        if (db.Name != "master")
                        {
                            using (DataSet ds = db.ExecuteWithResults(commandText))
                            {
                                sizeOfAllDatabases += Convert.ToDecimal(ds.Tables[0].Rows[0][0]);
                            }
                        }
                    }
                    // Math.Round with no mode rounds halves to even, so 2.5 gives 2 and 3.5 gives
                    // 4.
                    result = Convert.ToInt64(Math.Round(sizeOfAllDatabases, 0));
                }
            }
            else
            {
                UbiSqlConnection usedCnx = cnx;
                if (string.IsNullOrEmpty(dbName) || !string.Equals(cnx.ConnectionInfo.DbName, dbName, StringComparison.CurrentCultureIgnoreCase))
                {
                    string newUrl = GetUrl(cnx.ConnectionInfo.DbServer, dbName == null ? "" : dbName);
                    usedCnx = new UbiSqlConnection(new SbfSqlConnectionInfo(this, newUrl, cnx.ConnectionInfo.Login, cnx.ConnectionInfo.Password, null, null));
                }

                try
                {
                    string commandText;
                    // With no schema, the whole database's file size is measured; with one, only
                    // pages reserved by objects in that schema.
                    if (string.IsNullOrEmpty(schemaName))
                    {
                        commandText = "SELECT CAST(SUM(size) * 8. / 1024 AS DECIMAL(8,2)) FROM sys.master_files WHERE database_id = DB_ID()";
                    }
                    else
                    {
                        // Reserved pages of every partition of the schema's objects, times 8 KB,
                        // divided by 1024 gives megabytes.
                        commandText = @"select sum(reserved_page_count) * 8.0 / 1024
								from    
								(sys.dm_db_partition_stats inner join sys.objects
									on (sys.dm_db_partition_stats.object_id = sys.objects.object_id))
									inner join sys.schemas on (sys.objects.schema_id = sys.schemas.schema_id)
									where sys.schemas.name='" + EscapeSqlLiteral(schemaName) + "'";
                    }
                    using (UbiSqlResultSet rs = usedCnx.ExecuteQuery(commandText))
                    {
                        // When no row comes back, result stays 0.
                        if (rs.MoveNext())
                        {
                            result = Convert.ToInt64(Math.Round(rs.GetDecimal(0), 0));
                        }
                    }
                }
                finally
                {
                    if (usedCnx != cnx)
                    {
                        ((IDisposable)usedCnx).Dispose();

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns every database name SMO lists for the admin login, except master.
        /// </summary>
        public override ICollection<string> GetAllDbNames(string serverName, string adminLogin, string adminPwd)
        {
            List<string> nonSystemDbNames = new List<string>();

            using (SqlConnection connectionToSqlAzure = GetConnection(serverName, null, adminLogin, adminPwd))
            {
                Microsoft.SqlServer.Management.Smo.Server server = new Microsoft.SqlServer.Management.Smo.Server(
                    new ServerConnection(connectionToSqlAzure));
                foreach (Microsoft.SqlServer.Management.Smo.Database db in server.Databases)
                {
                    if (db.Name != "master")
                    {
                        nonSystemDbNames.Add(db.Name);
                    }
                }
            }
            return nonSystemDbNames;
        }

        #endregion

        public static SbfSqlAzureDialect Instance
        {
            get
            {
                // The instance is built on the first read and the same object is returned
                // afterwards.
                if (_instance == null)
                {
                    _instance = new SbfSqlAzureDialect("SqlAzure");
                }
                return _instance;
            }
        }
    }
}
