using System.Xml;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags.Menu;
using Valdaza.Kernel.Tags.Menu.Helpers;
using Valdaza.Kernel.Tags.Render;
using Valdaza.Kernel.Tags.Tab;
using Valdaza.Kernel.Tools.Collection;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// Base of the menus: the Tree that MenuTreeBuilder builds, written as nested lists of links.
    /// Its type (MenuStrings) decides what shows: a left menu shows the children of its open
    /// options only (open/close kept in its ValdazaLeftMenuExtState), a tab strip its first level
    /// with its selected tab (ValdazaStripMenuExtState), the others the whole tree. A node's link
    /// runs its action and tells the menu's state which node it is.
    /// </summary>
    public abstract class HtmlMenuBase : HtmlElement
    {
        protected abstract Tree GetTree(RenderingContext ctx, ValdazaRenderElement elm);

        protected virtual string GetMenuType(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return null;
        }

        protected virtual bool GetIsMultiOpen(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return false;
        }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            Tree tree = GetTree(ctx, elm);
            string type = GetMenuType(ctx, elm) ?? MenuStrings.STYLE_TOPMENU;
            string key = elm.GetNameOrId(ctx.EvalContext);
            ValdazaLeftMenuExtState leftState = null;
            ValdazaStripMenuExtState stripState = null;
            if (type == MenuStrings.STYLE_LEFTMENU)
            {
                leftState = (ValdazaLeftMenuExtState)ctx.Session.StateManager.GetWidgetState(ctx, key, "");
                if (leftState == null)
                {
                    leftState = new ValdazaLeftMenuExtState(key, GetIsMultiOpen(ctx, elm));
                    ctx.Session.StateManager.PutWigetState(ctx, key, "", leftState);
                }
            }
            else if (type == MenuStrings.STYLE_TABSTRIP)
            {
                stripState = (ValdazaStripMenuExtState)ctx.Session.StateManager.GetWidgetState(ctx, key, "");
                if (stripState == null)
                {
                    stripState = new ValdazaStripMenuExtState(key);
                    ctx.Session.StateManager.PutWigetState(ctx, key, "", stripState);
                }
            }
            XmlElement ul = Open(ctx, elm, "ul");
            if (!ul.HasAttribute("class"))
            {
                ul.SetAttribute("class", type);
            }
            if (tree != null)
            {
                string selectedTab = stripState == null ? null : _selectedTab(ctx, key, tree, stripState);
                foreach (Node node in tree.RootNode.Children)
                {
                    _renderNode(ctx, key, node, type, leftState, selectedTab);
                }
            }
            Close(ctx);
            return ValdazaRenderResult.Ok;
        }

        /// <summary>
        /// The tree of the tab pages (valdaza-tab:col) the menu holds, null when it holds none.
        /// </summary>
        protected static Tree GetTabPagesTree(RenderingContext ctx, ValdazaRenderElement elm)
        {
            for (int i = 0; i < elm.ChildrenCount; i++)
            {
                var pages = elm.GetChild(i) as ValdazaTabPageCol;
                if (pages != null)
                {
                    return MenuTreeBuilder.InitTree(ctx, pages, null);
                }
            }
            return null;
        }

        /// <summary>
        /// The tab the strip shows selected: the one last clicked, else the first marked open (a
        /// tab page's isDefault), else the first, whose sub page the session then answers, as a click on it sets.
        /// </summary>
        private static string _selectedTab(RenderingContext ctx, string key, Tree tree, ValdazaStripMenuExtState state)
        {
            if (!string.IsNullOrEmpty(state.SelectTab))
            {
                return state.SelectTab;
            }
            if (tree.RootNode.Children.Count == 0)
            {
                return null;
            }
            Node selected = tree.RootNode.Children[0];
            foreach (Node node in tree.RootNode.Children)
            {
                var info = node.ExtInfo as MenuNodeInfo;
                if (info != null && info.IsSelected)
                {
                    selected = node;
                    break;
                }
            }
            var selectedInfo = selected.ExtInfo as MenuNodeInfo;
            if (selectedInfo != null && selectedInfo.SubPage != null)
            {
                ctx.Session.SetSubSection(key, selectedInfo.SubPage);
            }
            return selected.Id;
        }

        private static void _renderNode(RenderingContext ctx, string key, Node node, string type, ValdazaLeftMenuExtState leftState, string selectedTab)
        {
            ProgEvalContext evalCtx = ctx.EvalContext;
            var info = node.ExtInfo as MenuNodeInfo;
            XmlElement li = ctx.CreateNewElement("li");
            if (selectedTab != null && selectedTab == node.Id)
            {
                li.SetAttribute("class", "selected");
            }
            ctx.PushElement(li);
            XmlElement a = AddText(ctx, "a", node.Label);
            a.SetAttribute("href", GetNodeUrl(ctx, key, node, type));
            if (info != null)
            {
                SetAttribute(a, "target", info.GetTarget(evalCtx));
                SetAttribute(a, "onclick", info.GetOnClick(evalCtx));
                SetAttribute(a, "title", info.GetToolTip(evalCtx));
            }
            bool open = type != MenuStrings.STYLE_TABSTRIP;
            if (leftState != null)
            {
                open = leftState.GetIsDefine(node.Id) ? leftState.GetIsOpen(node.Id) : info != null && info.IsSelected;
            }
            if (open && node.Children.Count > 0)
            {
                ctx.PushElement(ctx.CreateNewElement("ul"));
                foreach (Node child in node.Children)
                {
                    _renderNode(ctx, key, child, type, leftState, null);
                }
                ctx.PopElement();
            }
            ctx.PopElement();
        }

        /// <summary>
        /// The address of a node: its destination, else a link that runs its action and tells the
        /// state of a left menu or a tab strip that the node was chosen.
        /// </summary>
        public static string GetNodeUrl(RenderingContext ctx, string key, Node node, string type)
        {
            var info = node.ExtInfo as MenuNodeInfo;
            if (info != null && !string.IsNullOrEmpty(info.GetDestination(ctx.EvalContext)))
            {
                return info.GetDestination(ctx.EvalContext);
            }
            ValdazaSubSessionContext subCtx = null;
            if (type == MenuStrings.STYLE_LEFTMENU)
            {
                subCtx = new ValdazaSubSessionStateLeftMenuModContext { Source = key, SelectNode = node.Id };
            }
            else if (type == MenuStrings.STYLE_TABSTRIP)
            {
                subCtx = new ValdazaSubSessionStateTabStripModContext { Source = key, SelectNode = node.Id };
            }
            string action = info == null ? null : info.GetActionResult(ctx.EvalContext);
            if (!string.IsNullOrEmpty(action))
            {
                var actionCtx = new ValdazaSubSessionActionContext();
                actionCtx.AddAction(action);
                actionCtx.ChainedContext = subCtx;
                subCtx = actionCtx;
            }
            return ctx.GetDefaultPath(null, subCtx, true, false, false, false);
        }
    }

    /// <summary>
    /// menu: the options of its menu resource, the whole tree.
    /// </summary>
    public class HtmlMenu : HtmlMenuBase
    {
        protected override Tree GetTree(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var menu = ((valdaza_menu)elm).GetResource(ctx) as ValdazaMenu;
            return menu == null ? null : MenuTreeBuilder.InitTree(ctx, menu, null);
        }
    }

    /// <summary>
    /// menuext: its tab pages, else its menu (resource or datasource), in the form its type names.
    /// </summary>
    public class HtmlMenuext : HtmlMenuBase
    {
        protected override Tree GetTree(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return GetTabPagesTree(ctx, elm) ?? ((valdaza_menuext)elm).GetMenuTree(ctx, null);
        }

        protected override string GetMenuType(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return ((valdaza_menuext)elm).GetMenuType(ctx.EvalContext);
        }

        protected override bool GetIsMultiOpen(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return ((valdaza_menuext)elm).GetIsMultiOpen(ctx.EvalContext);
        }
    }

    /// <summary>
    /// menuextV2: as menuext.
    /// </summary>
    public class HtmlMenuextV2 : HtmlMenuBase
    {
        protected override Tree GetTree(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return GetTabPagesTree(ctx, elm) ?? ((valdaza_menuextV2)elm).GetMenuTree(ctx, null);
        }

        protected override string GetMenuType(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return ((valdaza_menuextV2)elm).GetMenuType(ctx.EvalContext);
        }

        protected override bool GetIsMultiOpen(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return ((valdaza_menuextV2)elm).GetIsMultiOpen(ctx.EvalContext);
        }
    }

    /// <summary>
    /// treeview: all its nodes, nested.
    /// </summary>
    public class HtmlTreeview : HtmlMenuBase
    {
        protected override Tree GetTree(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return ((valdaza_treeview)elm).GetTree(ctx, null);
        }

        protected override string GetMenuType(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return MenuStrings.STYLE_TREEVIEW;
        }
    }
}
