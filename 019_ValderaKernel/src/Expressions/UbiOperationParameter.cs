namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// The parameter an operation carries through the targets, where they leave their results;
    /// each operation derives its own.
    /// </summary>
    public class UbiOperationParameter
    {
    }
}
