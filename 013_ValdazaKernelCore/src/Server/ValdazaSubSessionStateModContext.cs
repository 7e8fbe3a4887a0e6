/*
 * Context that does no processing or rendering of its own: every hook is empty,
 * SupportOutputGeneration returns false, and it refuses chaining. It only carries a source name
 * and the base derived from it.
 */
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Core.Server
{
    public class ValdazaSubSessionStateModContext : ValdazaSubSessionContext
    {
        private string _source;

        public override bool MayChained()
        {
            return false;
        }

        public string Source
        {
            get
            {
                return _source;
            }
            // SourceBase is the source cut at its last underscore: "order_list_3" gives
            // "order_list", a name with no underscore is kept whole, and null stays null.
            set
            {
                _source = value;
                SourceBase = value;
                if (SourceBase != null)
                {
                    int p = SourceBase.LastIndexOf("_");
                    if (p >= 0)
                    {
                        SourceBase = SourceBase.Substring(0, p);
                    }
                }
            }
        }

        /// <summary>
        /// Changes only through the Source setter, so it always matches the latest Source.
        /// </summary>
        public string SourceBase { get; private set; }

        public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
        {
        }

        public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
        {
        }

        public override bool IgnoreActionTick
        {
            get { return false; }
        }

        public override string ForceSection
        {
            get { return null; }
        }

        public override void BeginRender(RenderingContext ctx)
        {
        }

        public override void EndRender(RenderingContext ctx)
        {
        }

        public override void GenerateOutput(RenderingContext ctx)
        {
        }

        public override bool MayNeedResetState()
        {
            return false;
        }

        public override bool SupportOutputGeneration()
        {
            return false;
        }

        public override void InitContextAsMainContextTarget()
        {
        }
    }
}
