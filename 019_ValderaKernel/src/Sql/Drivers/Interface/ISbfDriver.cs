using System.Data;

namespace Valdera.Kernel.Sql.Drivers.Interface
{
    /// <summary>A database engine driver: connections, database files and their connection strings.</summary>
    public interface ISbfDriver
    {
        string Name { get; }

        bool HasSqlSupport { get; }

        IDbConnection CreateConnection(string connectionString);

        void CreateDataBase(string connectionString);

        void RepairDataBase(string connectionString);

        /// <summary>Zero when a connection opens, otherwise the engine's native error code.</summary>
        int CheckConnection(string connectionString);

        string GetConnectionString(SbfSqlConnectionInfo connectionInfo);
    }
}
