namespace Valdera.Kernel.Sql
{
    public abstract class SbfMicrosoftSqlDialect : SbfSqlDialect
    {
    }
}
