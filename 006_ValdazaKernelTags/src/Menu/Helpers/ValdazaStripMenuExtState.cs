/*
 * Records which tab of one tab-strip widget is selected. Init reads the session's tab-strip
 * modification context and, only when its Source equals the widget name, stores its SelectNode as
 * SelectTab, turning null into an empty string, and asks for an update; otherwise it returns
 * STATE_NONE.
 */
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.State;

namespace Valdaza.Kernel.Tags.Menu.Helpers
{
    public sealed class ValdazaStripMenuExtState : ValdazaState
    {
        private bool _hasChange;
        private string _widget_name;
        public ValdazaStripMenuExtState(string widget_name)
        {
            _widget_name = widget_name;
        }
        public int Init(ValdazaSession session, string widget_name)
        {
            ValdazaSubSessionStateTabStripModContext sssTabStrip = (ValdazaSubSessionStateTabStripModContext)session.GetOpenContext(typeof(ValdazaSubSessionStateTabStripModContext), false);
            if (sssTabStrip == null) return StateManager.STATE_NONE;
            // Source is checked for null here, like the left-menu state.
            if (!string.Equals(sssTabStrip.Source, widget_name)) return StateManager.STATE_NONE;
            SelectTab = sssTabStrip.SelectNode;
            if (SelectTab == null) SelectTab = "";
            // _hasChange is set on each accepted update and never cleared in this class.
            _hasChange = true;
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
        public string SelectTab { get; set; }
    }
}
