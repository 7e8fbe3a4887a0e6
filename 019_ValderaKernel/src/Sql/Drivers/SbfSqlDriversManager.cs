using Valdera.Kernel.Sql.Drivers.Interface;
using Valdera.Kernel.Sql.Drivers.SqlServerCE;

namespace Valdera.Kernel.Sql.Drivers
{
    /// <summary>Hands out the drivers of the engines that are not reached through a .NET provider of their own.</summary>
    public sealed class SbfSqlDriversManager
    {
        public static readonly SbfSqlDriversManager Instance = new SbfSqlDriversManager();

        private SbfSqlDriversManager()
        {
        }

        public ISbfDriverForSqlServerCE SqlServerCE { get; } = new SbfDriverForSqlServerCE();

        public SbfDriverForAzure Azure { get; } = new SbfDriverForAzure();
    }
}
