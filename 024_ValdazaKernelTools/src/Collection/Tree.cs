namespace Valdaza.Kernel.Tools.Collection
{
    /// <summary>
    /// A tree of nodes built from a menu, a tab collection or a datasource, under its root node
    /// (the given node, or a new one with neither id nor label).
    /// </summary>
    public class Tree
    {
        public Tree(Node root)
        {
            RootNode = root ?? new Node(null, null);
        }

        public Node RootNode { get; }
    }
}
