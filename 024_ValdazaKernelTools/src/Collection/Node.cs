using System.Collections.Generic;

namespace Valdaza.Kernel.Tools.Collection
{
    /// <summary>
    /// A node of a Tree (a menu or tab entry): its id, its label, what the builder attaches to it
    /// (ExtInfo) and its children, in the order they were added.
    /// </summary>
    public class Node
    {
        private readonly List<Node> _children = new List<Node>();

        public Node(string id, string label)
        {
            Id = id;
            Label = label;
        }

        public string Id { get; }

        public string Label { get; }

        public object ExtInfo { get; set; }

        public IList<Node> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// A new node for a child of this one, not added yet: AddChild adds it.
        /// </summary>
        public Node CreateChildNode(Tree tree, string id, string label)
        {
            return new Node(id, label);
        }

        /// <summary>
        /// Adds the child; no node (an entry the builder left out) adds nothing.
        /// </summary>
        public void AddChild(Node child)
        {
            if (child == null)
            {
                return;
            }
            _children.Add(child);
        }
    }
}
