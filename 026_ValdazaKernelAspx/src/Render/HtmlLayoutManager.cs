using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tags.LayoutV2.Helpers;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// The layout manager of the "html" device: the layouts of the tags (006), each rendered by the
    /// device layout of its type.
    /// </summary>
    public class HtmlLayoutManager : LayoutManager
    {
        public HtmlLayoutManager(RenderingContext ctx) : base(ctx)
        {
        }
    }
}
