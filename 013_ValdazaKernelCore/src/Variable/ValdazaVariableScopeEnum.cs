namespace Valdaza.Kernel.Core.Variable
{
    /// <summary>
    /// Where the value of a script variable is kept.
    /// </summary>
    public enum ValdazaVariableScopeEnum
    {
        /// <summary>Local to the script.</summary>
        Local,
        /// <summary>Kept in the session.</summary>
        Session,
        /// <summary>Kept for the current page.</summary>
        Page,
        /// <summary>Shared by every session (static).</summary>
        Stat,
        /// <summary>Published to the current thread's global context.</summary>
        Thread,
        /// <summary>Kept in a browser cookie.</summary>
        Cookie
    }
}
