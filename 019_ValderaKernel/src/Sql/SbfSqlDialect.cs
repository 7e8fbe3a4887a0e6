using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.Text;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// Describes a database system: the SQL text, types and parameters it takes, how to connect
    /// to it and how to read its schema. The base class writes plain generic SQL and connects
    /// through ODBC data sources; each dialect overrides what its system does differently.
    /// </summary>
    public abstract class SbfSqlDialect
    {
        #region Schema

        /// <summary>
        /// The tables of a database, as read by <see cref="ReadDbSchema"/>.
        /// </summary>
        public class DbSchema
        {
            private readonly List<TableSchema> _tables = new List<TableSchema>();

            public IEnumerable<TableSchema> Tables
            {
                get { return _tables; }
            }

            public void AddTable(TableSchema table)
            {
                _tables.Add(table);
            }

            /// <summary>
            /// Reads the tables and columns from the standard INFORMATION_SCHEMA.COLUMNS view.
            /// With a schema name, only its tables are read and they are named "schema.table".
            /// The filter keeps the tables whose name contains it. Indexes are not read here.
            /// </summary>
            internal virtual void InitFromDb(UbiSqlConnection cnx, string schemaName, string filter)
            {
                string schema = String.IsNullOrEmpty(schemaName) ? null : schemaName.Trim('[', ']');
                Dictionary<string, TableSchema> tables = new Dictionary<string, TableSchema>(StringComparer.OrdinalIgnoreCase);

                using (UbiSqlResultSet rs = cnx.ExecuteQuery("SELECT TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, IS_NULLABLE, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE, COLUMN_DEFAULT FROM INFORMATION_SCHEMA.COLUMNS ORDER BY TABLE_NAME, ORDINAL_POSITION"))
                {
                    while (rs.MoveNext())
                    {
                        string tableName = rs.GetString(1);
                        if ((schema != null && !String.Equals(rs.GetString(0), schema, StringComparison.OrdinalIgnoreCase))
                            || (filter != null && !tableName.Contains(filter)))
                        {
                            continue;
                        }

                        if (schema != null)
                        {
                            tableName = schema + "." + tableName;
                        }

                        TableSchema table;
                        if (!tables.TryGetValue(tableName, out table))
                        {
                            table = new TableSchema(tableName);
                            tables[tableName] = table;
                            AddTable(table);
                        }

                        ColumnSchema column = new ColumnSchema(rs.GetString(2));
                        column.IsNullable = rs.GetString(3) == "YES";
                        column.DataType = TypeOfSqlType(rs.GetString(4));
                        column.MaxLength = rs.IsNull(5) ? (int?)null : rs.GetInt(5);
                        column.DecimalPrecision = rs.IsNull(6) ? (int?)null : rs.GetInt(6);
                        column.DecimalScale = rs.IsNull(7) ? (int?)null : rs.GetInt(7);
                        column.HasDefaultValue = !rs.IsNull(8);
                        column.SetDomain(DomainOfType(column.DataType));
                        table.AddColumn(column);
                    }
                }
            }

            /// <summary>
            /// Finds the type of a column the schema query could not map, from the field type of
            /// an empty query on the column itself.
            /// </summary>
            protected static void OldColumnDataTypeRetrieval(UbiSqlConnection cnx, ColumnSchema column)
            {
                using (IDataReader reader = cnx.ExecuteReader("SELECT [" + column.Name + "] FROM " + column.Table.Name + " WHERE 1=0"))
                {
                    column.DataType = reader.GetFieldType(0);
                }
                column.SetDomain(DomainOfType(column.DataType));
            }

            /// <summary>
            /// The .NET type of a column from its SQL type name; unknown names are read as text.
            /// </summary>
            private static Type TypeOfSqlType(string sqlType)
            {
                switch (sqlType.ToLowerInvariant())
                {
                    case "bit":
                    case "boolean":
                        return typeof(Boolean);
                    case "tinyint":
                        return typeof(Byte);
                    case "smallint":
                        return typeof(Int16);
                    case "int":
                    case "integer":
                        return typeof(Int32);
                    case "bigint":
                        return typeof(Int64);
                    case "real":
                    case "float":
                    case "double precision":
                        return typeof(Double);
                    case "decimal":
                    case "numeric":
                        return typeof(Decimal);
                    case "date":
                    case "datetime":
                    case "timestamp":
                        return typeof(System.DateTime);
                    case "uniqueidentifier":
                        return typeof(Guid);
                    case "binary":
                    case "varbinary":
                    case "image":
                    case "blob":
                        return typeof(Byte[]);
                    default:
                        return typeof(String);
                }
            }

            /// <summary>
            /// The kernel domain that reads a column of the given .NET type.
            /// </summary>
            private static UbiDomain DomainOfType(Type type)
            {
                if (type == typeof(Byte[])) return UbiDomain.Blob;
                if (type == typeof(Guid)) return UbiDomain.Guid;
                if (type == typeof(Boolean)) return UbiDomain.Boolean;
                if (type == typeof(System.DateTime)) return UbiDomain.Timestamp;
                if (type == typeof(Double) || type == typeof(Single) || type == typeof(Decimal)) return UbiDomain.Double;
                if (type == typeof(Byte) || type == typeof(Int16) || type == typeof(Int32) || type == typeof(Int64)) return UbiDomain.Int;
                return UbiDomain.String;
            }
        }

        /// <summary>
        /// A table of the database, with its columns, primary key and indexes.
        /// </summary>
        public class TableSchema
        {
            private readonly List<ColumnSchema> _columns = new List<ColumnSchema>();
            private readonly List<IndexSchema> _indexes = new List<IndexSchema>();
            private IndexSchema _primaryKey;

            public TableSchema(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }

            public IEnumerable<ColumnSchema> Columns
            {
                get { return _columns; }
            }

            public IEnumerable<IndexSchema> Indexes
            {
                get { return _indexes; }
            }

            public IndexSchema PrimaryKey
            {
                get { return _primaryKey; }
                set
                {
                    _primaryKey = value;
                    _primaryKey.Table = this;
                }
            }

            public void AddColumn(ColumnSchema column)
            {
                column.Table = this;
                _columns.Add(column);
            }

            public void AddIndex(IndexSchema index)
            {
                index.Table = this;
                _indexes.Add(index);
            }
        }

        /// <summary>
        /// A column as the database declares it, with the kernel domain that reads it.
        /// </summary>
        public class ColumnSchema
        {
            public ColumnSchema(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }

            public TableSchema Table { get; internal set; }

            public Type DataType { get; internal set; }

            /// <summary>
            /// Length of a text or binary column; -1 for a (max) column.
            /// </summary>
            public int? MaxLength { get; internal set; }

            public int? DecimalPrecision { get; internal set; }

            public int? DecimalScale { get; internal set; }

            public bool IsNullable { get; internal set; }

            public bool IsComputed { get; internal set; }

            public virtual bool HasDefaultValue { get; internal set; }

            public UbiDomain Domain { get; private set; }

            public void SetDomain(UbiDomain domain)
            {
                Domain = domain;
            }

            public override string ToString()
            {
                return (Table == null ? "" : Table.Name + ".") + Name;
            }
        }

        /// <summary>
        /// An index of a table, with its columns in key order.
        /// </summary>
        public class IndexSchema
        {
            private readonly List<ColumnSchema> _columns = new List<ColumnSchema>();

            public IndexSchema(string name, bool isUnique)
            {
                Name = name;
                IsUnique = isUnique;
            }

            public string Name { get; private set; }

            public bool IsUnique { get; private set; }

            public TableSchema Table { get; internal set; }

            public IEnumerable<ColumnSchema> Columns
            {
                get { return _columns; }
            }

            /// <summary>
            /// Set when an update of the table has already dropped the index.
            /// </summary>
            public bool DroppedByTableUpdate { get; set; }

            public void AddColumn(ColumnSchema column)
            {
                _columns.Add(column);
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Reads the tables of the connection's schema.
        /// </summary>
        public DbSchema ReadDbSchema(UbiSqlConnection cnx)
        {
            DbSchema schema = CreateEmptyDatabaseSchema();
            schema.InitFromDb(cnx, cnx.ConnectionInfo.SchemaName, null);
            return schema;
        }

        protected internal virtual SbfSqlDialect.DbSchema CreateEmptyDatabaseSchema()
        {
            return new DbSchema();
        }

        /// <summary>
        /// Names of the tables and views; "schema.table" when a schema is given.
        /// </summary>
        public virtual string[] GetTableNames(UbiSqlConnection cnx, string schemaName)
        {
            string schema = String.IsNullOrEmpty(schemaName) ? null : schemaName.Trim('[', ']');
            List<string> names = new List<string>();
            using (UbiSqlResultSet rs = cnx.ExecuteQuery("SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.TABLES"))
            {
                while (rs.MoveNext())
                {
                    if (schema == null)
                    {
                        names.Add(rs.GetString(1));
                    }
                    else if (String.Equals(rs.GetString(0), schema, StringComparison.OrdinalIgnoreCase))
                    {
                        names.Add(schema + "." + rs.GetString(1));
                    }
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// True when the column can hold the domain's values: the same .NET type, or its
        /// underlying type for a nullable domain.
        /// </summary>
        protected internal virtual bool VerifyColumnType(SbfSqlDialect.ColumnSchema dataColumn, UbiDomain propDomain, bool forceFix)
        {
            Type propType = propDomain.Type;
            if (propDomain.IsNullable && propType.IsGenericType)
            {
                propType = propType.GetGenericArguments()[0];
            }
            return dataColumn.DataType == propType;
        }

        /// <summary>
        /// The version of the kernel meta model the database was last written with: the highest
        /// BizlogMetaModelVersion of the world's information table, 0 when it has none.
        /// </summary>
        public int ReadBizlogMetaVersionFromDb(UbiCache cache, UbiSqlConnection cnx)
        {
            string tableName = cache.GetTableName(cache.World.InformationManagerFactory.InformationFactory, HasExtraColumns());
            using (UbiSqlResultSet rs = cnx.ExecuteQuery("SELECT MAX(" + BracketName("BizlogMetaModelVersion") + ") FROM " + BracketName(tableName)))
            {
                return rs.MoveNext() && !rs.IsNull(0) ? rs.GetInt(0) : 0;
            }
        }

        internal virtual void AddSqlCommandUpdateIndex(string tableName, IndexSchema sqlIndex, UbiIndex index, UbiCache cache, IList<string> sqlCommands)
        {
            // The existing index is dropped first unless the table update already did it.
            if (sqlIndex != null && !sqlIndex.DroppedByTableUpdate)
            {
                AddSqlCommandDropIndex(tableName, sqlIndex, sqlCommands);
            }
            sqlCommands.Add(index.GetSqlCreateString(this, cache));
        }

        internal virtual void AddSqlCommandDropIndex(string tableName, SbfSqlDialect.IndexSchema sqlIndex, IList<string> sqlCommands)
        {
            sqlCommands.Add("DROP INDEX " + sqlIndex.Name);
        }

        internal virtual void AddSqlCommandDeleteDefaultValue(String tableName, UbiProperty property, SbfSqlDialect.ColumnSchema existingColumn, IList<String> sqlCommands)
        {
            sqlCommands.Add("ALTER TABLE " + BracketName(tableName) + " ALTER COLUMN " + BracketName(existingColumn.Name) + " DROP DEFAULT");
        }

        #endregion

        #region Identity and capabilities

        protected SbfSqlDialect(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The configured database URL, login and password of the application.
        /// </summary>
        public virtual string Url
        {
            get { return UbiCache.DatabaseUrl; }
        }

        public virtual string Login
        {
            get { return UbiCache.DatabaseLogin; }
        }

        public virtual string Password
        {
            get { return UbiCache.DatabasePassword; }
        }

        /// <summary>
        /// How many times a statement is tried when the dialect asks for a retry.
        /// </summary>
        public virtual int MaxRequestRetry
        {
            get { return 3; }
        }

        public virtual bool SupportsTimeoutSettings
        {
            get { return true; }
        }

        /// <summary>
        /// True when triggers outside the kernel may touch more rows than a statement's own.
        /// </summary>
        public virtual bool AllowsExternalTriggers
        {
            get { return false; }
        }

        protected internal virtual bool UseDistributedCache
        {
            get { return false; }
        }

        protected internal virtual bool SupportEscalatedPrivileged
        {
            get { return false; }
        }

        /// <summary>
        /// True when byte and short values have columns of their own size rather than int.
        /// </summary>
        protected internal virtual bool SupportNewIntMapping
        {
            get { return false; }
        }

        public virtual bool BatchSupport
        {
            get { return false; }
        }

        protected internal virtual bool AllowPaging
        {
            get { return false; }
        }

        public virtual bool CollationInfoSupport
        {
            get { return false; }
        }

        /// <summary>
        /// True when the kernel's tables carry their cache prefix, so table names are prefixed.
        /// </summary>
        public virtual bool HasExtraColumns()
        {
            return true;
        }

        #endregion

        #region Query text

        public virtual string CountString
        {
            get { return "COUNT(*)"; }
        }

        /// <summary>
        /// The name in brackets, "Order" giving "[Order]"; a name already in brackets is kept.
        /// </summary>
        public virtual string BracketName(string name)
        {
            return name.StartsWith("[") ? name : "[" + name + "]";
        }

        public string GetSqlFromClause(bool useDistributedCache, String tableName)
        {
            return GetSqlFromClause(useDistributedCache, tableName, false);
        }

        /// <summary>
        /// The table of a FROM clause; generic SQL has no locking hints.
        /// </summary>
        internal virtual String GetSqlFromClause(bool useDistributedCache, String tableName, bool withlock)
        {
            return tableName;
        }

        public string GetSqlQueryString(String selectClause, String fromClause, String whereClause, String orderByClause)
        {
            return GetSqlQueryString(selectClause, fromClause, whereClause, orderByClause, 0, -1);
        }

        /// <summary>
        /// SELECT ... FROM ... [WHERE ...] [ORDER BY ...], limited to maxRows when it is not
        /// negative. Without paging the first rows are not skipped: the limit covers them so the
        /// caller can skip them.
        /// </summary>
        internal virtual String GetSqlQueryString(String selectClause, String fromClause, String whereClause, String orderByClause, long firstRow, long maxRows)
        {
            StringBuilder sb = new StringBuilder("SELECT ");
            if (maxRows >= 0)
            {
                sb.Append(GetSelectLimitClause(Math.Max(firstRow, 0) + maxRows));
            }
            sb.Append(selectClause).Append(" FROM ").Append(fromClause);
            if (!String.IsNullOrEmpty(whereClause))
            {
                sb.Append(" WHERE ").Append(whereClause);
            }
            if (!String.IsNullOrEmpty(orderByClause))
            {
                sb.Append(" ORDER BY ").Append(orderByClause);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The clause put before the select list to limit the rows; generic SQL has none.
        /// </summary>
        protected internal virtual string GetSelectLimitClause(long limit)
        {
            return "";
        }

        /// <summary>
        /// A dialect's own faster count of a whole table; null when it has none.
        /// </summary>
        internal virtual string GetOptimizedCount(UbiBaseObject.Factory factory, string tableName)
        {
            return null;
        }

        /// <summary>
        /// The text as SQL comment lines, each ending with a line break.
        /// </summary>
        public string ConvertToComment(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string line in text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                sb.Append("-- ").Append(line).Append(Environment.NewLine);
            }
            return sb.ToString();
        }

        public virtual String GetDefaultCollationFilter(bool accentInsensitive)
        {
            return "";
        }

        #endregion

        #region Types, parameters and values

        public virtual String TextTypeString
        {
            get { return "TEXT"; }
        }

        public virtual String MemoTypeString
        {
            get { return "TEXT"; }
        }

        public virtual String ByteArrayTypeString
        {
            get { return "BLOB"; }
        }

        /// <summary>
        /// XML documents are kept as text where the system has no XML type.
        /// </summary>
        public virtual String XmlTypeString
        {
            get { return MemoTypeString; }
        }

        /// <summary>
        /// A time of day is stored as its milliseconds since midnight.
        /// </summary>
        public virtual String TimeTypeString
        {
            get { return "INT"; }
        }

        /// <summary>
        /// Durations are stored as their milliseconds, which need 64 bits.
        /// </summary>
        public virtual String LongTypeString
        {
            get { return "BIGINT"; }
        }

        public virtual String GetRealTypeString(Type javaType)
        {
            return "FLOAT";
        }

        public virtual string GetStringTypeString(int maxLength)
        {
            return "VARCHAR(" + maxLength + ")";
        }

        internal virtual string GetUnicodeStringTypeString(int maxLength)
        {
            return "NVARCHAR(" + maxLength + ")";
        }

        public virtual void FillBytesParameter(IDbDataParameter parameter)
        {
            parameter.DbType = DbType.Binary;
        }

        protected internal virtual void FillStringParameter(IDbDataParameter parameter, UbiString.Domain domain)
        {
            parameter.DbType = DbType.String;
            parameter.Size = domain.StorageSize;
        }

        public virtual void FillTimeParameter(IDbDataParameter parameter)
        {
            parameter.DbType = DbType.Int32;
        }

        public virtual void FillDurationParameter(IDbDataParameter parameter)
        {
            parameter.DbType = DbType.Int64;
        }

        public virtual void PutTime(UbiTime time, IDbDataParameter parameter)
        {
            parameter.Value = time == null ? (object)DBNull.Value : time.Millis;
        }

        public virtual void PutDuration(UbiDuration duration, IDbDataParameter parameter)
        {
            parameter.Value = duration == null ? (object)DBNull.Value : duration.Millis;
        }

        public virtual string FormatDuration(UbiDuration duration)
        {
            return duration == null ? "NULL" : duration.Millis.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A GUID as a quoted SQL literal.
        /// </summary>
        public virtual string FormatGuid(object guid)
        {
            return guid == null ? "NULL" : "'" + guid + "'";
        }

        /// <summary>
        /// The time of day stored in the column as milliseconds since midnight.
        /// </summary>
        public static UbiTime GetTime(UbiSqlResultSet rs, int colIndex)
        {
            return new UbiTime(rs.GetInt(colIndex));
        }

        /// <summary>
        /// The duration stored in the column as milliseconds.
        /// </summary>
        public virtual UbiDuration GetDuration(UbiSqlResultSet rs, int colIndex)
        {
            return new UbiDuration(rs.GetLong(colIndex), UbiDuration.UnitEnum.Millisecond);
        }

        /// <summary>
        /// The column as a long; 0 for NULL, as MAX gives on an empty table.
        /// </summary>
        public long GetLong(UbiSqlResultSet rs, int colIndex)
        {
            return rs.IsNull(colIndex) ? 0 : rs.GetLong(colIndex);
        }

        #endregion

        #region Connections

        /// <summary>
        /// Opens a connection to an ODBC data source.
        /// </summary>
        public static IDbConnection CreateConnection(string dsn, string login, string password)
        {
            OdbcConnection connection = new OdbcConnection("DSN=" + dsn + ";UID=" + login + ";PWD=" + password + ";");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// The driver prefix of the dialect's URLs; null when a URL is an ODBC data source name.
        /// </summary>
        internal virtual string GetPrefixForUrl()
        {
            return null;
        }

        /// <summary>
        /// The URL of a database on a server, "prefix:server=...; database=...". Without a
        /// prefix, the database name is the ODBC data source name.
        /// </summary>
        public string GetUrl(string serverName, string databaseName)
        {
            string prefix = GetPrefixForUrl();
            return prefix == null ? databaseName : prefix + ":server=" + serverName + "; database=" + databaseName;
        }

        /// <summary>
        /// Fills the connection info from the URL: the data source name after the last ':'
        /// names the database.
        /// </summary>
        public virtual void ParseDatabaseUrl(String databaseUrl, SbfSqlConnectionInfo connectionInfo)
        {
            connectionInfo.DbName = databaseUrl.Substring(databaseUrl.LastIndexOf(':') + 1);
        }

        public virtual ConnectionStringSettings BuildConnectionStringSettings(string name, SbfSqlConnectionInfo connectionInfo)
        {
            ParseDatabaseUrl(connectionInfo.Url, connectionInfo);
            ConnectionStringSettings settings = new ConnectionStringSettings(name,
                "DSN=" + connectionInfo.DbName + ";UID=" + connectionInfo.Login + ";PWD=" + connectionInfo.Password + ";");
            settings.ProviderName = "System.Data.Odbc";
            return settings;
        }

        /// <summary>
        /// Session set-up after a connection opens; generic SQL needs none.
        /// </summary>
        public virtual void InitConnection(UbiSqlConnection cnx)
        {
        }

        /// <summary>
        /// Runs a "##SPECIAL" command; the base dialect knows none.
        /// </summary>
        public virtual void ExecuteSpecialCommand(UbiSqlConnection cnx, string command)
        {
            throw new UbiException("Special command not supported by dialect " + Name + ": " + command);
        }

        /// <summary>
        /// Decides what a failed statement becomes: the exception to throw, or null with retry set
        /// to run it again. The base dialect never retries.
        /// </summary>
        internal virtual System.Exception ProcessConnectionException(UbiSqlConnection cnx, System.Exception exceptionToProcess, string sqlQuery, int retryCount, out bool retry)
        {
            retry = false;
            return exceptionToProcess;
        }

        /// <summary>
        /// Closes and opens the connection again; false when it does not open.
        /// </summary>
        protected bool TryToReopenConnection(IDbConnection connection)
        {
            try
            {
                connection.Close();
                connection.Open();
                return true;
            }
            catch (Exception ex)
            {
                UbiLog.Exception(ex);
                return false;
            }
        }

        protected internal virtual Exception TestConnection(UbiSqlConnection connection)
        {
            return TestConnection(connection, "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES");
        }

        /// <summary>
        /// Runs the query; the exception it raised, or null when it worked.
        /// </summary>
        protected internal Exception TestConnection(UbiSqlConnection connection, string sql)
        {
            try
            {
                using (UbiSqlResultSet rs = connection.ExecuteQuery(sql))
                {
                    rs.MoveNext();
                }
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        #endregion

        #region Database administration

        /// <summary>
        /// The error for an administration task the dialect cannot do.
        /// </summary>
        private UbiException NotSupported(string task)
        {
            return new UbiException(task + " is not supported by dialect " + Name);
        }

        public virtual String CreateDataBase(string serverName, string dbName, string adminLogin, string adminPwd, bool errorIfExists)
        {
            throw NotSupported("CreateDataBase");
        }

        public virtual bool IsDataBaseExists(String serverName, String dbName, String adminLogin, String adminPwd)
        {
            throw NotSupported("IsDataBaseExists");
        }

        protected virtual bool DoesDbUserExist(UbiSqlConnection adminCnx, string userName)
        {
            throw NotSupported("DoesDbUserExist");
        }

        public virtual ICollection<string> GetAllDbNames(String serverName, String adminLogin, String adminPwd)
        {
            throw NotSupported("GetAllDbNames");
        }

        public virtual bool Delete(UbiSqlConnection cnx, string dbName, string schemaName)
        {
            throw NotSupported("Delete");
        }

        internal virtual void CreateSnapShot(UbiSqlConnection cnx, string snapName)
        {
            throw NotSupported("CreateSnapShot");
        }

        internal virtual void RestoreSnapShot(UbiSqlConnection cnx, string snapName)
        {
            throw NotSupported("RestoreSnapShot");
        }

        internal virtual void DropSnapShot(UbiSqlConnection cnx, string snapName)
        {
            throw NotSupported("DropSnapShot");
        }

        /// <summary>
        /// The size cap of the database in megabytes; 0 when none is known.
        /// </summary>
        public virtual long GetTotalSpace(UbiSqlConnection connection, string dbName)
        {
            return 0;
        }

        public virtual long GetUsedSpace(UbiSqlConnection cnx, string dbName, string schemaName)
        {
            throw NotSupported("GetUsedSpace");
        }

        public virtual long IncrTotalSpace(UbiSqlConnection cnx, string dbName, long incrSize)
        {
            throw NotSupported("IncrTotalSpace");
        }

        #endregion
    }
}
