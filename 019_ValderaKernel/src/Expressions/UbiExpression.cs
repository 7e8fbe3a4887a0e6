namespace Valdera.Kernel.Expressions
{
    public abstract class UbiExpression
    {
    }
}
