using System;
using System.Configuration;

namespace Valdaza.Kernel.Tools.Config
{
    /// <summary>
    /// Switches of the Valdaza engine, read once from the application settings (key "Valdaza."
    /// followed by the switch name, e.g. &lt;add key="Valdaza.PrecompileEnabled" value="false"/&gt;);
    /// a missing or unreadable setting keeps its default.
    /// </summary>
    public static class ValdazaEnvironment
    {
        /// <summary>CheckStateDebug level from which the minimal check-state traces are written.</summary>
        public const int CheckStateLevelMin = 1;
        /// <summary>CheckStateDebug level from which the usual check-state traces are written.</summary>
        public const int CheckStateLevelMean = 2;
        /// <summary>CheckStateDebug level from which every check-state trace is written.</summary>
        public const int CheckStateLevelFull = 3;

        /// <summary>Level of the check-state traces (0: none).</summary>
        public static readonly int CheckStateDebug = _int("CheckStateDebug", 0);
        /// <summary>Times the rendering with UbiMonitor.</summary>
        public static readonly bool TimingMonitor = _bool("TimingMonitor", false);
        /// <summary>Keeps the engine counters (ValdazaCounter).</summary>
        public static readonly bool CountersEnabled = _bool("CountersEnabled", false);
        /// <summary>Host of the internal web server.</summary>
        public static readonly string WebServerUri = _string("WebServerUri", "127.0.0.1");
        /// <summary>Port of the internal web server.</summary>
        public static readonly int WebServerPort = _int("WebServerPort", 8080);
        /// <summary>Checks that resource ids are unique.</summary>
        public static readonly bool CheckResourceId = _bool("CheckResourceId", false);
        /// <summary>Checks that element ids are unique.</summary>
        public static readonly bool CheckElementId = _bool("CheckElementId", false);
        /// <summary>Compiles the resources when the master is loaded.</summary>
        public static readonly bool PrecompileEnabled = _bool("PrecompileEnabled", true);
        /// <summary>Loads the resources lazily.</summary>
        public static readonly bool DelayedLoadEnabled = _bool("DelayedLoadEnabled", false);
        /// <summary>Starts the tag step debugger.</summary>
        public static readonly bool DebugerEnabled = _bool("DebugerEnabled", false);
        /// <summary>Checks the node stack of the XML canvas.</summary>
        public static readonly bool DebugXmlStack = _bool("DebugXmlStack", false);
        /// <summary>Writes the state of the engine to the console.</summary>
        public static readonly bool DisplayState = _bool("DisplayState", false);
        /// <summary>Indents every node of the output.</summary>
        public static readonly bool FullIndentMode = _bool("FullIndentMode", false);
        /// <summary>Indents the output.</summary>
        public static readonly bool IndentEnabled = _bool("IndentEnabled", false);
        /// <summary>Maintenance mode: the admin console is served.</summary>
        public static readonly bool IsMaintenanceMode = _bool("IsMaintenanceMode", false);
        /// <summary>Traces the HTTP stream of the connector.</summary>
        public static readonly bool DebugHttpStream = _bool("DebugHttpStream", false);
        /// <summary>Builds the friendly action URLs.</summary>
        public static readonly bool NewUrlMode = _bool("NewUrlMode", false);
        /// <summary>Starts the performance monitor.</summary>
        public static readonly bool MonitorPerformance = _bool("MonitorPerformance", false);
        /// <summary>Does not register the HTTP application filter.</summary>
        public static readonly bool DisableApplicationFilter = _bool("DisableApplicationFilter", false);
        /// <summary>A site may overload every resource of the master.</summary>
        public static readonly bool FullMasterOverload = _bool("FullMasterOverload", false);
        /// <summary>The resources of the master are loaded once.</summary>
        public static readonly bool IsMasterReadOnly = _bool("IsMasterReadOnly", false);
        /// <summary>Checks each dictionary entry used by an expression.</summary>
        public static readonly bool VerifyDictionaryEntry = _bool("VerifyDictionaryEntry", false);
        /// <summary>Checks every entry of the dictionaries.</summary>
        public static readonly bool VerifyAllDictEntry = _bool("VerifyAllDictEntry", false);

        private static string _string(string name, string defaultValue)
        {
            string value = null;
            try
            {
                value = ConfigurationManager.AppSettings["Valdaza." + name];
            }
            catch (ConfigurationException)
            {
            }
            return string.IsNullOrEmpty(value) ? defaultValue : value.Trim();
        }

        private static bool _bool(string name, bool defaultValue)
        {
            bool result;
            return bool.TryParse(_string(name, null), out result) ? result : defaultValue;
        }

        private static int _int(string name, int defaultValue)
        {
            int result;
            return int.TryParse(_string(name, null), out result) ? result : defaultValue;
        }
    }
}
