// Stand-in for SQL Server Management Objects (SMO), whose package does not restore for net48 here.
// It covers what the Azure dialect uses: the databases of a server and running T-SQL in one of
// them, done over the server's System.Data.SqlClient connection.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Common
{
    /// <summary>
    /// A connection to a server, over an ADO.NET connection.
    /// </summary>
    public class ServerConnection
    {
        public ServerConnection(SqlConnection sqlConnection)
        {
            SqlConnection = sqlConnection;
        }

        public SqlConnection SqlConnection { get; private set; }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    using Microsoft.SqlServer.Management.Common;

    /// <summary>
    /// A database server.
    /// </summary>
    public class Server
    {
        public Server(ServerConnection serverConnection)
        {
            Databases = new DatabaseCollection(serverConnection.SqlConnection.ConnectionString);
        }

        public DatabaseCollection Databases { get; private set; }
    }

    /// <summary>
    /// The databases of a server, listed from sys.databases when enumerated.
    /// </summary>
    public class DatabaseCollection : IEnumerable
    {
        private readonly string _connectionString;

        internal DatabaseCollection(string connectionString)
        {
            _connectionString = connectionString;
        }

        public Database this[string name]
        {
            get { return new Database(name, _connectionString); }
        }

        public IEnumerator GetEnumerator()
        {
            List<Database> databases = new List<Database>();
            foreach (DataRow row in this["master"].ExecuteWithResults("SELECT name FROM sys.databases").Tables[0].Rows)
            {
                databases.Add(this[(string)row[0]]);
            }
            return databases.GetEnumerator();
        }
    }

    /// <summary>
    /// A database of the server.
    /// </summary>
    public class Database
    {
        private readonly string _connectionString;

        internal Database(string name, string serverConnectionString)
        {
            Name = name;
            _connectionString = new SqlConnectionStringBuilder(serverConnectionString) { InitialCatalog = name }.ConnectionString;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Runs the batch in this database, on a connection of its own, and returns its results.
        /// </summary>
        public DataSet ExecuteWithResults(string sqlCommand)
        {
            DataSet results = new DataSet();
            using (SqlConnection connection = new SqlConnection(_connectionString))
            using (SqlDataAdapter adapter = new SqlDataAdapter(sqlCommand, connection))
            {
                adapter.Fill(results);
            }
            return results;
        }
    }
}
