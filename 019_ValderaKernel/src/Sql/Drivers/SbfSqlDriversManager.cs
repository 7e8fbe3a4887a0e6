using Valdera.Kernel.Sql.Drivers.Interface;

namespace Valdera.Kernel.Sql.Drivers
{
    /// <summary>Hands out the drivers of the engines that are not reached through a .NET provider of their own.</summary>
    public sealed class SbfSqlDriversManager
    {
        public static readonly SbfSqlDriversManager Instance = new SbfSqlDriversManager();

        private SbfSqlDriversManager()
        {
        }

        /// <summary>
        /// The SQL Server Compact driver: a plug-in of its own assembly (005), registered here by
        /// the application when it starts.
        /// </summary>
        public ISbfDriverForSqlServerCE SqlServerCE { get; set; }

        public SbfDriverForAzure Azure { get; } = new SbfDriverForAzure();
    }
}
