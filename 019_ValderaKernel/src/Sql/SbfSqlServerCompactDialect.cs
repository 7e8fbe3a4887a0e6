namespace Valdera.Kernel.Sql
{
    public class SbfSqlServerCompactDialect : SbfMicrosoftSqlDialect
    {
    }
}
