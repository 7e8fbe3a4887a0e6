namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// Statements of scripts: a statement that gives no value gives VoidValue, which tells it
    /// from a statement that ends its block with a value.
    /// </summary>
    public static class UbiStatement
    {
        public static readonly object VoidValue = new object();
    }
}
