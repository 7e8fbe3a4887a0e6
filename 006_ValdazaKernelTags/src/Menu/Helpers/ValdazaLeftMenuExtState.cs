/*
 * Holds the open or closed state of each node of one left menu widget, as boxed booleans in a
 * hashtable keyed by node name. Init acts on the session's left-menu modification context only
 * when its Source equals the widget name, toggles the selected node and returns a code telling the
 * state manager to update, with or without rendering.
 */
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.State;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tags.Menu.Helpers
{
    public sealed class ValdazaLeftMenuExtState : ValdazaState
    {
        /// <summary>
        /// A missing key means the node's state was never set, which GetIsDefine distinguishes from
        /// a closed node.
        /// </summary>
        private readonly UbiHashtable _openNode;
        public bool IsMultiOpen { get; }
        private bool _hasChange;
        private string _widget_name;
        public ValdazaLeftMenuExtState(string widget_name, bool isMultiOpen)
        {
            _widget_name = widget_name;
            _openNode = new UbiHashtable();
            IsMultiOpen = isMultiOpen;
        }

        public int Init(ValdazaSession session, string widget_name)
        {
            ValdazaSubSessionStateLeftMenuModContext sssLeftMenu = (ValdazaSubSessionStateLeftMenuModContext)session.GetOpenContext(typeof(ValdazaSubSessionStateLeftMenuModContext), false);
            if (sssLeftMenu == null) return StateManager.STATE_NONE;
            if (sssLeftMenu.Source == null) return StateManager.STATE_NONE;
            if (!sssLeftMenu.Source.Equals(widget_name)) return StateManager.STATE_NONE;

            // In single-open mode the previously selected node is closed first. Example: A is
            // selected and open and B is clicked, so A becomes false, then B, absent, becomes
            // true. Clicking A again instead sets A false and the toggle below reopens it, so a
            // repeated click keeps it open.
            if ((SelectNode != null) && (sssLeftMenu.SelectNode != null) && !IsMultiOpen)
            {
                if (UbiBoolean.Unbox(_openNode[SelectNode]) == true) _openNode[SelectNode] = UbiBoolean.False;
            }

            SelectNode = sssLeftMenu.SelectNode;
            if (SelectNode != null)
            {
                object newValue = _openNode[SelectNode];
                if (newValue == null)
                {
                    newValue = UbiBoolean.True;
                }
                else
                {
                    if (UbiBoolean.Unbox(newValue) == true)
                    {
                        newValue = UbiBoolean.False;
                    }
                    else
                    {
                        newValue = UbiBoolean.True;
                    }
                }
                _openNode[SelectNode] = newValue;
            }

            _hasChange = true;
            if (sssLeftMenu.NoRender) return StateManager.STATE_UPDATE_NORENDER;
            return StateManager.STATE_UPDATE;
        }
        public string Key
        {
            get
            {
                return "";
            }
        }
        public bool HasChange()
        {
            return _hasChange;
        }
        public string SelectNode { get; set; }

        public bool GetIsDefine(string nodeName)
        {
            bool result = false;
            if (_openNode[nodeName] != null) result = true;
            return result;
        }
        public bool GetIsOpen(string nodeName)
        {
            bool result = false;
            object ob = _openNode[nodeName];
            if ((ob != null) && (UbiBoolean.Unbox(ob)))
                result = true;

            return result;

        }
        public void SetIsOpen(string nodeName, bool state)
        {
            object ob = UbiBoolean.False;
            if (state) ob = UbiBoolean.True;
            _openNode[nodeName] = ob;
            return;
        }
        public void CloseOpenNode()
        {
            // Enumerates a clone so that writing into _openNode does not change the collection
            // being walked; keys remain, so GetIsDefine still reports them.
            UbiHashtable clone = (UbiHashtable)_openNode.Clone();
            foreach (string key in clone.Keys)
            {
                _openNode[key] = UbiBoolean.False;
            }
        }
    }
}
