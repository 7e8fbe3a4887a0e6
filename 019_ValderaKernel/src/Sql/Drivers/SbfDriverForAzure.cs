using Valdera.Kernel.Sql.Drivers.Interface;

namespace Valdera.Kernel.Sql.Drivers
{
    /// <summary>The Azure SQL driver: Azure connections are SQL Server connections with an extender attached.</summary>
    public sealed class SbfDriverForAzure
    {
        public ISbfConnectionExtender CreateConnectionExtender(UbiSqlConnection cnx)
        {
            return new AzureConnectionExtender();
        }

        /// <summary>Marks a connection as opened for Azure.</summary>
        private sealed class AzureConnectionExtender : ISbfConnectionExtender
        {
        }
    }
}
