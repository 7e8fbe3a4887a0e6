/*
 * Builds a Tree of Nodes for menu rendering, either from the element children of a menu or tab
 * page collection or from a datasource of MenuNodeInfo items. Each public InitTree wraps the given
 * node in a new Tree and fills that tree's RootNode by recursion. On the element path, a
 * conditional element whose condition fails is skipped with its whole subtree, menus and options
 * descend into their children, and tab pages end the branch. On the datasource path every item
 * must be a MenuNodeInfo, and its Children datasource drives the recursion.
 */
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tools.Collection;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Tools.Error;

using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Tags.Tab;

namespace Valdaza.Kernel.Tags.Menu.Helpers
{
    public class MenuTreeBuilder
    {
        /// <summary>
        /// Private constructor: the class offers only static methods.
        /// </summary>
        private MenuTreeBuilder() { }

        private static void _initTree(RenderingContext ctx, Tree tree, UbiArrayList childs, Node node)
        {
            ProgEvalContext evalCtx = ctx.EvalContext;
            // A null child list ends the recursion, which is how tab pages, whose subChilds stay
            // null, become leaves.
            if (childs != null)
            {
                for (int i = 0; i < childs.Count; i++)
                {
                    object elm = childs[i];
                    UbiArrayList subChilds = null;
                    Node cNode = null;

                    bool visible = true;
                    // Only ValdazaConditionalElement children are tested here; other elements
                    // count as visible.
                    if ((elm is ValdazaConditionalElement) && !((ValdazaConditionalElement)elm).GetConditionResult(ctx)) visible = false;

                    if (visible)
                    {
                        if (elm is ValdazaMenu)
                        {
                            // Menus use their name or id as both node id and label, and their
                            // MenuNodeInfo is built from that label alone.
                            ValdazaElement xelm = (ValdazaElement)(ValdazaMenu)elm;

                            subChilds = xelm.Children;
                            string label = xelm.GetNameOrId(evalCtx);
                            cNode = node.CreateChildNode(tree, label, label);
                            cNode.ExtInfo = new MenuNodeInfo(label);
                        }
                        if (elm is ValdazaOption)
                        {
                            ValdazaOption xelm = (ValdazaOption)elm;

                            // An option must also pass its own condition; otherwise no node is
                            // created and, with subChilds still null, its children are not walked.
                            if (xelm.GetConditionResult(ctx))
                            {
                                subChilds = xelm.Children;
                                string prompt = xelm.GetPrompt(evalCtx);
                                cNode = node.CreateChildNode(tree, xelm.GetNameOrId(evalCtx), prompt);
                                cNode.ExtInfo = new MenuNodeInfo(evalCtx, xelm);
                            }
                        }
                        if (elm is ValdazaTabPage)
                        {
                            ValdazaTabPage xelm = (ValdazaTabPage)elm;
                            if (xelm.GetConditionResult(ctx))
                            {
                                string prompt = xelm.GetLabel(evalCtx);
                                cNode = node.CreateChildNode(tree, xelm.GetNameOrId(evalCtx), prompt);
                                cNode.ExtInfo = new MenuNodeInfo(evalCtx, xelm);
                            }
                        }

                        node.AddChild(cNode);
                        _initTree(ctx, tree, subChilds, cNode);
                    }
                }
            }
        }
        public static Tree InitTree(RenderingContext ctx, ValdazaMenu menu, Node n)
        {
            Tree tree = new Tree(n);
            Node node = tree.RootNode;
            UbiArrayList childs = menu.Children;
            _initTree(ctx, tree, childs, node);
            return tree;
        }
        public static Tree InitTree(RenderingContext ctx, ValdazaTabPageCol pageCol, Node n)
        {
            Tree tree = new Tree(n);
            Node node = tree.RootNode;
            UbiArrayList childs = pageCol.Children;
            _initTree(ctx, tree, childs, node);
            return tree;
        }
        public static Tree InitTree(RenderingContext ctx, UbiDatasource source, Node n)
        {
            Tree tree = new Tree(n);
            Node node = tree.RootNode;
            _initTree(ctx, tree, source, node);
            return tree;
        }
        private static void _initTree(RenderingContext ctx, Tree tree, UbiDatasource source, Node node)
        {
            System.Collections.IEnumerator iter = source.GetPageIterator(0, UbiInteger.MaxValue, UbiInteger.MaxValue);
            while (iter.MoveNext())
            {
                Node cNode = null;
                object miiI = iter.Current;
                if (miiI is MenuNodeInfo) {
                    MenuNodeInfo mniChild = (MenuNodeInfo)miiI;
                    // The child copies the parent's Id and Label; the item itself is attached as
                    // ExtInfo and supplies the next level through its Children.
                    cNode = node.CreateChildNode(tree, node.Id, node.Label);
                    cNode.ExtInfo = mniChild;
                    node.AddChild(cNode);

                    UbiDatasource children = mniChild.Children;
                    if (children != null) _initTree(ctx, tree, children, cNode);
                }
                else {
                    // Any item that is not a MenuNodeInfo aborts the build with a localized error
                    // raised through ErrorHelper.
                    throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_WRONG_MENU_NODE_TYPE);
                }
            }
        }
    }
}
