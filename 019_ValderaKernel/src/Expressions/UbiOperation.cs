namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// An operation carried through a tree of targets (elements, expressions): each target it is
    /// applied to passes it on to the targets it is made of.
    /// </summary>
    public interface UbiOperation
    {
        /// <summary>
        /// Applies the operation to the target; false stops the propagation.
        /// </summary>
        bool ApplyTo(UbiOperationTarget target, UbiOperationParameter parameter);
    }
}
