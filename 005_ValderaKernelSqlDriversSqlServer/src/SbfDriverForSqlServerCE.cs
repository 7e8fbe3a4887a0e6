namespace Valdera.Kernel.Sql.Drivers.SqlServerCE
{
    using Valdera.Kernel.Sql.Drivers.SqlServerCE.Astract;

    /// <summary>
    /// The SQL Server Compact driver the application registers in SbfSqlDriversManager; the
    /// abstract base does all the work.
    /// </summary>
    public sealed class SbfDriverForSqlServerCE : SbfDriverForSqlServerCEAbstract
    {
    }
}
