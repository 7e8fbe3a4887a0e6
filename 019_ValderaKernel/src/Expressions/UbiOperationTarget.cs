namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// What an operation can be applied to.
    /// </summary>
    public interface UbiOperationTarget
    {
    }
}
