namespace Valdera.Kernel.Sql
{
    public static class SbfSqlConfigContainer
    {
    }
}
