namespace Valdaza.Kernel.Core.State
{
    using Valdaza.Kernel.Core.Globalization;
    using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Tools.Error;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using System.Text;

    /// <summary>
    /// Simple State management.
    /// </summary>
    public sealed class StateManager
    {
        /// <summary>Code for no change state.</summary>
        public static int STATE_NONE = 0;

        /// <summary>Code for change state but no changes of pages.</summary>
        public static int STATE_UPDATE = 1;

        /// <summary>Code for change state but no re-renderings of pages.</summary>
        public static int STATE_UPDATE_NORENDER = 2;

        /// <summary>
        /// Two levels: page name maps to a table of widget key to ValdazaState. A widget key is the
        /// widget name, or name + "_" + secondary key; for example "grid" and "page2" give
        /// "grid_page2".
        /// </summary>
        private readonly UbiHashtable _state;

        /// <summary>
        /// Creates a Manager.
        /// </summary>
        public StateManager()
        {
            _state = new UbiHashtable();
        }

        /// <summary>
        /// Initializes the manager before current page rendering. It Should't be directly called.
        /// </summary>
        /// <param name="session">session</param>
        /// <param name="pageName">pageName the name of the current page</param>
        /// <returns>state code</returns>
        public int Init(ValdazaSession session, string pageName)
        {
            // Looking up a page creates its empty table when needed, so an unknown page returns
            // STATE_NONE and leaves an empty entry in _state.
            var pageValues = _getPageHashtable(pageName);
            var enumerator = pageValues.Keys.GetEnumerator();
            var state = STATE_NONE;

            while (enumerator.MoveNext())
            {
                var key = (string)enumerator.Current;
                // Every state is initialized, even after a higher code is seen; the result is the
                // highest code returned, e.g. codes 0, 2, 1 give 2 (STATE_UPDATE_NORENDER).
                var state2 = ((ValdazaState)pageValues[key]).Init(session, key);

                if (state2 > state)
                {
                    state = state2;
                }
            }
            return state;
        }

        /// <summary>
        /// Read the state of the current page, Should be directly call
        /// </summary>
        /// <param name="pageName">the name of the current page</param>
        /// <returns>the state or <code>null</code> if not define</returns>
        public string GetKey(string pageName)
        {
            var pageValues = _getPageHashtable(pageName);
            var keys = new StringBuilder();
            var enumerator = pageValues.Keys.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var key = (string)enumerator.Current;
                var key2 = ((ValdazaState)pageValues[key]).Key;

                // States with a null key are skipped; the rest are joined with "#" in the table's
                // enumeration order.
                if (key2 != null)
                {
                    keys.Append("#");
                    keys.Append(key2);
                }
            }

            var keystring = keys.ToString();

            // When no state has a key the result is null, not empty text.
            if (keystring.Length == 0) return null;

            // Index 1 skips the "#" written before the first key: keys "a" and "b" build "#a#b"
            // and give "a#b".
            return UbiString.SubString(keystring, 1);
        }
        
        /// <summary>
        /// Put a widget state
        /// </summary>
        /// <param name="ctx">the rendering context</param>
        /// <param name="widgetName">the widget name</param>
        /// <param name="secondaryKey">the secondary key or <code>null</code> for default</param>
        /// <param name="state">the state</param>
        public void PutWigetState(RenderingContext ctx, string widgetName, string secondaryKey, ValdazaState state)
        {
            var pageName = ctx.Session.CurrentPageName;

            // A null state is rejected; RemoveWigetState is the way to drop an entry.
            if (state == null) throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_W_STATE_CALL);
            if (pageName == null) throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_W_STATE_BAD_CALL);

            var pageValues = _getPageHashtable(pageName);
            var key = widgetName;

            // A null and an empty secondary key both map to the bare widget name.
            if (!string.IsNullOrEmpty(secondaryKey))
            {
                key = key + "_" + secondaryKey;
            }

            // Replaces any earlier state under the same key.
            pageValues[key] = state;
        }

        /// <summary>
        /// Give the information associated with the current page.
        /// </summary>
        /// <param name="ctx">the rendering context</param>
        /// <param name="widgetName">the widget name</param>
        /// <param name="secondaryKey">the secondary key or <code>null</code> for default</param>
        /// <returns>the state or <code>null</code> if undefined</returns>
        public ValdazaState GetWidgetState(RenderingContext ctx, string widgetName, string secondaryKey)
        {
            var pageName = ctx.Session.CurrentPageName;

            if (pageName == null) throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_W_STATE_BAD_CALL);

            var pageValues = _getPageHashtable(pageName);

            // An empty but non-null secondary key looks up the bare widget name exactly; only null
            // falls through to the search below.
            if (secondaryKey != null)
            {
                var key = widgetName;

                if (!string.IsNullOrEmpty(secondaryKey))
                {
                    key = key + "_" + secondaryKey;
                }
                return (ValdazaState)pageValues[key];
            }

            var enumerator = pageValues.Keys.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var key = (string)enumerator.Current;

                // A null secondary key returns the first key containing the widget name anywhere,
                // so "grid" also matches "grid_page2" or "mygrid". Which entry wins depends on the
                // table's enumeration order.
                if (key.IndexOf(widgetName) >= 0)
                {
                    return (ValdazaState)pageValues[key];
                }
            }

            return null;
        }

        /// <summary>
        /// Remove a widget state
        /// </summary>
        /// <param name="ctx">the rendering context</param>
        /// <param name="widgetName">the widget name</param>
        /// <param name="secondaryKey">the secondary key or <code>null</code> for default</param>
        public void RemoveWigetState(RenderingContext ctx, string widgetName, string secondaryKey)
        {
            var pageName = ctx.Session.CurrentPageName;

            if (pageName == null) throw ErrorHelper.GetValdazaError(null, EngineLocalizedStringsBase.ERR_W_STATE_BAD_CALL);

            var pageValues = _getPageHashtable(pageName);
            var key = widgetName;

            if (!string.IsNullOrEmpty(secondaryKey))
            {
                key = key + "_" + secondaryKey;
            }
            // The key is built as in PutWigetState, so only that exact entry goes; other entries
            // for the same widget stay.
            pageValues.Remove(key);
        }

        /// <summary>
        /// return page values hashtable
        /// </summary>
        /// <param name="pageName">the name</param>
        /// <returns>the values</returns>
        private UbiHashtable _getPageHashtable(string pageName)
        {
            // The cast holds because this method is the only place that stores values in _state,
            // and it stores page tables only.
            var pageValues = (UbiHashtable)_state[pageName];
            if (pageValues == null)
            {
                pageValues = new UbiHashtable();
                _state[pageName] = pageValues;
            }

            return pageValues;
        }

        /// <summary>
        /// Invalidates all information.
        /// </summary>
        public void Invalidate()
        {
            // Drops every page at once; later calls recreate page tables on demand.
            _state.Clear();
        }
    }
}
