using System.Configuration;

namespace Valdera.Kernel.Http
{
    /// <summary>
    /// Settings of the HTTP layer, read from the application settings ("Http.Name" keys); a
    /// missing or unreadable value is false.
    /// </summary>
    public static class SbfHttpConfigContainer
    {
        /// <summary>
        /// Pages may switch to https.
        /// </summary>
        public static bool IsHttpsEnabled
        {
            get
            {
                bool enabled;
                return bool.TryParse(ConfigurationManager.AppSettings["Http.IsHttpsEnabled"], out enabled) && enabled;
            }
        }
    }
}
