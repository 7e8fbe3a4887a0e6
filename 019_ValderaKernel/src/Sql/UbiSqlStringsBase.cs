namespace Valdera.Kernel.Sql
{
    public class UbiSqlStringsBase
    {
    }
}
