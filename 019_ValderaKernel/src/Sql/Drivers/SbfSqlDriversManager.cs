namespace Valdera.Kernel.Sql.Drivers
{
    public sealed class SbfSqlDriversManager
    {
    }
}
