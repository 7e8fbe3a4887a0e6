using System.ComponentModel.Design;
using Valdera.Kernel.Collections;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// Callbacks of the host application on the life of sites and sessions, and its url rewriting.
    /// </summary>
    public interface ValdazaEventHandler
    {
        /// <summary>
        /// Standard url for an application relative path, or null to keep it.
        /// </summary>
        string GetStandardUrlFor(string path);

        /// <summary>
        /// Standard url for a friendly url cut into site, program, parameters and this key, or
        /// null to let the server build it.
        /// </summary>
        string GetStandardUrlFor(string site, string prg, UbiArrayList allParams, string thisKey, string queryString);

        /// <summary>
        /// Friendly url for an action, or null to let the server build it.
        /// </summary>
        string GetSimplifyUrlFor(string action, UbiArrayList paramsTab, string thisKey);

        void DoVerb(DesignerVerb verb);

        void Warning(string title, string message);

        void UpdateValdazaSessionParameters(ValdazaSession session);

        void StartValdazaSite(ValdazaSite site);

        void EndInitValdazaSite(ValdazaSite site);

        void PreStartNewSession(ValdazaSite site, string sessionKey);

        void StartNewSession(ValdazaSite site, ValdazaSession session, string sessionKey);

        void EndSession(ValdazaSite site, ValdazaSession session, string sessionKey);

        void EndSiteUpdate(ValdazaSite site);
    }
}
