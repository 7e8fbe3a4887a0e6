using System.Configuration;

namespace Valdera.Kernel.Http
{
    /// <summary>
    /// HTTP settings of the web application, read from its appSettings.
    /// </summary>
    public static class SbfHttpConfigContainer
    {
        /// <summary>
        /// Whether pages may switch to https (appSetting "Sbf.Http.HttpsEnabled"; off when absent).
        /// </summary>
        public static bool IsHttpsEnabled
        {
            get
            {
                bool enabled;
                return bool.TryParse(ConfigurationManager.AppSettings["Sbf.Http.HttpsEnabled"], out enabled) && enabled;
            }
        }
    }
}
