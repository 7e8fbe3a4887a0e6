using System;
using System.Collections.Generic;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Where and as whom a cache connects: the dialect, URL and credentials, the schema and the
    /// table prefix of its tables, and the server and database names parsed from the URL.
    /// </summary>
    [Serializable]
    public class SbfSqlConnectionInfo
    {
        /// <summary>
        /// Lets a copy of a database create the properties of columns its factories lack.
        /// </summary>
        public interface IDynamicFactoryCreationHandler
        {
            /// <summary>
            /// The property for the column, or null to let the default one be created.
            /// </summary>
            UbiProperty CreateProperty(UbiBaseObject.Factory factory, SbfSqlDialect.ColumnSchema sqlColumn);
        }

        [NonSerialized]
        private HashSet<string> _tableNames;

        public SbfSqlConnectionInfo(SbfSqlDialect dialect, string url, string login, string password, string schemaName)
            : this(dialect, url, login, password, schemaName, null)
        {
        }

        public SbfSqlConnectionInfo(SbfSqlDialect dialect, string url, string login, string password, string schemaName, string tablePrefix)
        {
            Dialect = dialect;
            Url = url;
            Login = login;
            Password = password;
            SchemaName = schemaName;
            TablePrefix = tablePrefix;
        }

        public SbfSqlDialect Dialect { get; private set; }

        public string Url { get; private set; }

        public string Login { get; private set; }

        public string Password { get; private set; }

        public string SchemaName { get; private set; }

        public string TablePrefix { get; private set; }

        public string DbName { get; set; }

        public string DbServer { get; set; }

        /// <summary>
        /// Connections with the same key reach the same database as the same user, so one can
        /// stand for the other.
        /// </summary>
        public string PoolKey
        {
            get { return (Dialect == null ? "" : Dialect.Name) + "|" + Url + "|" + Login + "|" + Password; }
        }

        /// <summary>
        /// The dialect's setting, so the cache and its connections agree on it.
        /// </summary>
        public bool UseDistributedCache
        {
            get { return Dialect != null && Dialect.UseDistributedCache; }
        }

        /// <summary>
        /// True when the database has the table; names are compared without their schema and
        /// case. The names are read once, until <see cref="ResetTableNames"/>.
        /// </summary>
        public bool HasTable(UbiSqlConnection cnx, string name)
        {
            HashSet<string> tableNames = _tableNames;
            if (tableNames == null)
            {
                tableNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string tableName in Dialect.GetTableNames(cnx, SchemaName))
                {
                    tableNames.Add(cnx.GetTableName(tableName));
                }
                _tableNames = tableNames;
            }
            return tableNames.Contains(cnx.GetTableName(name));
        }

        public void ResetTableNames()
        {
            _tableNames = null;
        }
    }
}
