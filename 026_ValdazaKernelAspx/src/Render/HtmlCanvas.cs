using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// The canvas of the "html" device: the page's html document, written to the connector at
    /// the end of the rendering.
    /// </summary>
    public class HtmlCanvas : XmlCanvas
    {
        public HtmlCanvas(RenderingContext ctx) : base(ctx)
        {
        }
    }
}
