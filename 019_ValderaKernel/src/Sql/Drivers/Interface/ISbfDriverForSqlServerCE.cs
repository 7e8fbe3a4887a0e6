namespace Valdera.Kernel.Sql.Drivers.Interface
{
    public interface ISbfDriverForSqlServerCE
    {
    }
}
