// Stand-in for System.Data.SqlServerCe (SQL Server Compact 3.5, a Windows-native engine that can't be had here).
// The .sdf file is a SQLite database reached through Mono.Data.Sqlite (shipped with mono-complete); the SQL text
// is handed over unchanged (but for the name of a created index, see SqlCeCommand), SQLite accepting the CE type
// names, and CE's INFORMATION_SCHEMA views are provided.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Connection to a .sdf file. "Data Source" names the file, "Max Database Size" (MB) and "Max Buffer Size" (KB)
    /// become SQLite's page-count limit and cache size; the other CE keys (password, autoshrink threshold, flush
    /// interval) have no SQLite counterpart and are ignored.
    /// </summary>
    public sealed class SqlCeConnection : IDbConnection
    {
        private const int PageSize = 4096;

        /// <summary>CE's INFORMATION_SCHEMA.TABLES and .COLUMNS views, over SQLite's catalog, in a schema of their own.</summary>
        private const string InformationSchema = @"
ATTACH DATABASE ':memory:' AS INFORMATION_SCHEMA;
CREATE VIEW INFORMATION_SCHEMA.TABLES AS
SELECT NULL AS TABLE_SCHEMA, name AS TABLE_NAME, 'TABLE' AS TABLE_TYPE
FROM pragma_table_list WHERE schema = 'main' AND type = 'table' AND name NOT LIKE 'sqlite%';
CREATE VIEW INFORMATION_SCHEMA.COLUMNS AS
SELECT NULL AS TABLE_SCHEMA, t.name AS TABLE_NAME, c.name AS COLUMN_NAME, c.cid + 1 AS ORDINAL_POSITION,
    CASE c.""notnull"" WHEN 0 THEN 'YES' ELSE 'NO' END AS IS_NULLABLE,
    lower(trim(substr(c.type, 1, instr(c.type || '(', '(') - 1))) AS DATA_TYPE,
    CASE WHEN instr(c.type, '(') > 0 AND instr(c.type, ',') = 0 THEN CAST(substr(c.type, instr(c.type, '(') + 1) AS INTEGER) END AS CHARACTER_MAXIMUM_LENGTH,
    CASE WHEN instr(c.type, ',') > 0 THEN CAST(substr(c.type, instr(c.type, '(') + 1) AS INTEGER) END AS NUMERIC_PRECISION,
    CASE WHEN instr(c.type, ',') > 0 THEN CAST(substr(c.type, instr(c.type, ',') + 1) AS INTEGER) END AS NUMERIC_SCALE,
    c.dflt_value AS COLUMN_DEFAULT
FROM pragma_table_list t JOIN pragma_table_info(t.name, 'main') c
WHERE t.schema = 'main' AND t.type = 'table' AND t.name NOT LIKE 'sqlite%';";

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public int ConnectionTimeout
        {
            get { return 0; }
        }

        public string Database
        {
            get { return string.Empty; }
        }

        public ConnectionState State
        {
            get { return Inner == null ? ConnectionState.Closed : Inner.State; }
        }

        /// <summary>The SQLite connection behind this one, null until opened.</summary>
        internal SqliteConnection Inner { get; private set; }

        internal static string DataSourceOf(string connectionString)
        {
            return (string)new DbConnectionStringBuilder { ConnectionString = connectionString }["Data Source"];
        }

        /// <summary>A missing file fails with native error 25046, as in SQL CE.</summary>
        public void Open()
        {
            DbConnectionStringBuilder settings = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            string file = (string)settings["Data Source"];
            if (!File.Exists(file))
            {
                throw new SqlCeException(25046, "The database file cannot be found. Check the path to the database. [ Data Source = " + file + " ]");
            }

            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder { DataSource = file, FailIfMissing = true, PageSize = PageSize };
            object value;
            if (settings.TryGetValue("Max Database Size", out value))
            {
                sqlite.MaxPageCount = int.Parse((string)value, CultureInfo.InvariantCulture) * (1024 * 1024 / PageSize);
            }
            if (settings.TryGetValue("Max Buffer Size", out value))
            {
                // A negative cache size is read by SQLite as KB.
                sqlite.CacheSize = -int.Parse((string)value, CultureInfo.InvariantCulture);
            }
            Inner = new SqliteConnection(sqlite.ConnectionString);
            Inner.Open();
            using (SqliteCommand command = new SqliteCommand(InformationSchema, Inner))
            {
                command.ExecuteNonQuery();
            }
        }

        public void Close()
        {
            if (Inner != null)
            {
                Inner.Close();
            }
        }

        public void Dispose()
        {
            if (Inner != null)
            {
                Inner.Dispose();
                Inner = null;
            }
        }

        public IDbTransaction BeginTransaction()
        {
            return Inner.BeginTransaction();
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            return Inner.BeginTransaction(il);
        }

        /// <summary>A CE file holds a single database.</summary>
        public void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException("SQL Server Compact has a single database per file.");
        }

        public IDbCommand CreateCommand()
        {
            return new SqlCeCommand { Connection = this };
        }
    }

    /// <summary>Command on a <see cref="SqlCeConnection"/>; it runs on the SQLite connection behind it.</summary>
    public sealed class SqlCeCommand : IDbCommand
    {
        /// <summary>CE names an index within its table, SQLite within the database: the index takes its table's name first.</summary>
        private static readonly Regex IndexName = new Regex(@"^(CREATE (?:UNIQUE )?INDEX )\[([^\]]+)\] ON \[([^\]]+)\]");

        private readonly SqliteCommand _command = new SqliteCommand();
        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();

        public IDbConnection Connection { get; set; }

        public IDbTransaction Transaction { get; set; }

        public string CommandText { get; set; }

        public int CommandTimeout { get; set; }

        public CommandType CommandType { get; set; }

        public IDataParameterCollection Parameters
        {
            get { return _parameters; }
        }

        public UpdateRowSource UpdatedRowSource { get; set; }

        public IDbDataParameter CreateParameter()
        {
            return new SqlCeParameter();
        }

        /// <summary>Hands text, transaction, timeout and parameter values to the SQLite command.</summary>
        private SqliteCommand Bind()
        {
            _command.Connection = ((SqlCeConnection)Connection).Inner;
            _command.Transaction = (SqliteTransaction)Transaction;
            _command.CommandText = CommandText == null ? null : IndexName.Replace(CommandText, "$1[$3.$2] ON [$3]");
            _command.CommandTimeout = CommandTimeout;
            _command.Parameters.Clear();
            foreach (SqlCeParameter parameter in _parameters)
            {
                _command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value));
            }
            return _command;
        }

        public int ExecuteNonQuery()
        {
            return Bind().ExecuteNonQuery();
        }

        public IDataReader ExecuteReader()
        {
            return Bind().ExecuteReader();
        }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return Bind().ExecuteReader(behavior);
        }

        public object ExecuteScalar()
        {
            return Bind().ExecuteScalar();
        }

        public void Prepare()
        {
            Bind().Prepare();
        }

        public void Cancel()
        {
            _command.Cancel();
        }

        public void Dispose()
        {
            _command.Dispose();
        }
    }

    /// <summary>Parameters of a <see cref="SqlCeCommand"/>, looked up by name or position.</summary>
    public sealed class SqlCeParameterCollection : ArrayList, IDataParameterCollection
    {
        public object this[string parameterName]
        {
            get { return this[IndexOf(parameterName)]; }
            set { this[IndexOf(parameterName)] = value; }
        }

        public bool Contains(string parameterName)
        {
            return IndexOf(parameterName) >= 0;
        }

        public int IndexOf(string parameterName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (((IDataParameter)this[i]).ParameterName == parameterName)
                {
                    return i;
                }
            }
            return -1;
        }

        public void RemoveAt(string parameterName)
        {
            RemoveAt(IndexOf(parameterName));
        }
    }

    /// <summary>A command parameter; SqlDbType is the CE storage type (NText for long texts).</summary>
    public sealed class SqlCeParameter : IDbDataParameter
    {
        public SqlDbType SqlDbType { get; set; }

        public DbType DbType { get; set; }

        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public bool IsNullable
        {
            get { return true; }
        }

        public string ParameterName { get; set; }

        public string SourceColumn { get; set; }

        public DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public object Value { get; set; }

        public byte Precision { get; set; }

        public byte Scale { get; set; }

        public int Size { get; set; }
    }

    /// <summary>Error raised by the engine; NativeError is the SQL CE error number.</summary>
    [Serializable]
    public sealed class SqlCeException : DbException
    {
        internal SqlCeException(int nativeError, string message)
            : base(message)
        {
            NativeError = nativeError;
        }

        public int NativeError { get; private set; }
    }

    /// <summary>Creates and repairs database files.</summary>
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string _connectionString;

        public SqlCeEngine(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>Creates an empty database file; an existing file fails with native error 25114, as in SQL CE.</summary>
        public void CreateDatabase()
        {
            string file = SqlCeConnection.DataSourceOf(_connectionString);
            if (File.Exists(file))
            {
                throw new SqlCeException(25114, "File already exists. Try using a different database name. [ File name = " + file + " ]");
            }
            using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ConnectionString))
            {
                connection.Open();
            }
        }

        /// <summary>
        /// Rebuilds the file, in place when destination is null, otherwise into the destination's Data Source. SQLite
        /// has a single rebuild, whatever the option.
        /// </summary>
        public void Repair(string destination, RepairOption options)
        {
            using (SqlCeConnection connection = new SqlCeConnection(_connectionString))
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "VACUUM";
                    if (destination != null)
                    {
                        command.CommandText = "VACUUM INTO @destination";
                        command.Parameters.Add(new SqlCeParameter { ParameterName = "@destination", Value = SqlCeConnection.DataSourceOf(destination) });
                    }
                    command.ExecuteNonQuery();
                }
            }
        }

        public void Dispose()
        {
        }
    }

    public enum RepairOption
    {
        RecoverAllPossibleRows
    }
}
