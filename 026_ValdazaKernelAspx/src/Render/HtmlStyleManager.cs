using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags.Style.Helpers;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// The style manager of a session on the "html" device; the styles keep no state between
    /// requests.
    /// </summary>
    public class HtmlStyleManager : IStyleExtender
    {
        public HtmlStyleManager(ValdazaSession session)
        {
            Session = session;
        }

        public ValdazaSession Session { get; }

        public override void BeginRequest()
        {
        }

        public override void EndRequest()
        {
        }

        public override void Reset()
        {
        }
    }
}
