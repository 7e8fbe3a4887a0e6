namespace Valdera.Kernel.Sql
{
    public class UbiSqlStrings : UbiSqlStringsBase
    {
    }
}
