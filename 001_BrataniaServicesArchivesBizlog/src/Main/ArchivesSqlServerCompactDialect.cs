/*
 * Supplies one shared SQL Server Compact dialect for archives, created on first read of Instance
 * and held in a static field afterwards.
 */
using Valdera.Kernel.Sql;

namespace Bratania.Services.Archives.Bizlog.Main
{
    public sealed class ArchivesSqlServerCompactDialect : SbfSqlServerCompactDialect
    {
        private ArchivesSqlServerCompactDialect() : base("ArchivesSqlServerCompactDialect", false)
        {
        }

        static ArchivesSqlServerCompactDialect _instance;

        public static ArchivesSqlServerCompactDialect Instance => _instance ?? (_instance = new ArchivesSqlServerCompactDialect());
    }
}
