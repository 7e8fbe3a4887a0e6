using System.Configuration;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// Settings of the kernel core, read from the application settings ("Core.Name" keys); a
    /// missing or unreadable value is false.
    /// </summary>
    public static class SbfCoreConfigContainer
    {
        private const string Prefix = "Core.";

        private static bool GetBool(string name)
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings[Prefix + name], out value) && value;
        }

        /// <summary>
        /// Logs every lock taken and released.
        /// </summary>
        public static bool LogLocks { get { return GetBool("LogLocks"); } }

        /// <summary>
        /// With LogLocks, also logs the stack of each locker's creation.
        /// </summary>
        public static bool LogLocksStacktrace { get { return GetBool("LogLocksStacktrace"); } }

        /// <summary>
        /// Keeps, per thread, the stack of the locks that have a level.
        /// </summary>
        public static bool CheckLockLevels { get { return GetBool("CheckLockLevels"); } }

        /// <summary>
        /// The environment the program runs in; Development until set.
        /// </summary>
        public static SbfExecutionEnvironement.Mode Environement { get; set; }
    }
}
