namespace Valdera.Kernel.Sql
{
    public sealed class UbiSqlConnectionPool
    {
    }
}
