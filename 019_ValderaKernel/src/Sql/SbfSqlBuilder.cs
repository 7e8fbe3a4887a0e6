namespace Valdera.Kernel.Sql
{
    public static class SbfSqlBuilder
    {
    }
}
