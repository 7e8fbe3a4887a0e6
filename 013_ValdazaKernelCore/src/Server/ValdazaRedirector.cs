/*
 * Base redirector that maps a URL program name to a standard action. By default the action ignores
 * the parameters, and the simplify and extend hooks change nothing, so overrides supply any
 * behaviour.
 */
using Valdera.Kernel.Collections;

namespace Valdaza.Kernel.Core.Server
{
    public class ValdazaRedirector
    {
        private readonly string _standardAction;

        public ValdazaRedirector(string standardAction, string simplifyAction)
        {
            this._standardAction = standardAction;
            this.SimplifyAction = simplifyAction;
        }

        public virtual string GetStandardAction(UbiArrayList paramsTab)
        {
            return this._standardAction;
        }

        public virtual string SimplifyAction { get; }

        public virtual void SimplifyParam(ValdazaSite site, UbiArrayList paramsTab, ref string thisKey, bool limitByCode)
        {
        }

        public virtual void ExtendParam(ValdazaSite site, UbiArrayList paramsTab, ref string thisKey)
        {
        }

        protected string QuoteIfNeed(string src)
        {
            // Text already quoted is returned unchanged: "abc" becomes "'abc'", while "'abc'" and
            // a lone "'" stay as they are.
            if (src.StartsWith("'") && src.EndsWith("'"))
            {
                return src; // no need to quote...
            }

            return "'" + src + "'";
        }
    }
}
