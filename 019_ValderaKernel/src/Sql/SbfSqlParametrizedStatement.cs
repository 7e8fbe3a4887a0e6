namespace Valdera.Kernel.Sql
{
    public class SbfSqlParametrizedStatement
    {
    }
}
