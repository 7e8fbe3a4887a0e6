/*
 * Publishes one fixed string identifier through a static class.
 */
using System;

namespace Bratania.Shell.Model
{
    public static class IBrataniaShellAdaptorAgentRegistration
    {
        /// <summary>
        /// Static readonly rather than const, so its value is read at run time.
        /// </summary>
        public static readonly string Uri = "BrataniaShellUtilityAdaptorAgent";
    }
}
