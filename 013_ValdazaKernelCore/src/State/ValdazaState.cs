using Valdaza.Kernel.Core.Server;

namespace Valdaza.Kernel.Core.State
{
    /// <summary>
    /// State of a widget kept by the StateManager for a page.
    /// </summary>
    public interface ValdazaState
    {
        /// <summary>
        /// Updates the state from the request before the page is rendered; returns a StateManager
        /// code (STATE_NONE, STATE_UPDATE, STATE_UPDATE_NORENDER).
        /// </summary>
        int Init(ValdazaSession session, string key);

        /// <summary>Key of the state, or null when it adds nothing to the page state key.</summary>
        string Key { get; }
    }
}
