namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// An element of a singly linked chain.
    /// </summary>
    public interface UbiLinkedNode
    {
        UbiLinkedNode NextNode { get; }

        void SetNextNode(UbiLinkedNode node);
    }
}
