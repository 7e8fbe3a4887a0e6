using System.Xml;
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// The rendering context of the "html" device: the page is built as an html document on its
    /// canvas (HtmlCanvas); an error is written in a span left where its field or error tag stands.
    /// </summary>
    public class HtmlRenderingContext : RenderingContext
    {
        /// <summary>
        /// The place of an error in the page: the span that receives its text.
        /// </summary>
        public class HtmlPosition : Position
        {
            public HtmlPosition(XmlElement element)
            {
                Element = element;
                IsResolve = true;
            }

            public XmlElement Element { get; }
        }

        public HtmlRenderingContext(RenderEngine renderEngine) : base(renderEngine)
        {
        }

        /// <summary>
        /// A span at the current place of the page, for the error of the element being rendered.
        /// </summary>
        public override Position PeekPosition
        {
            get { return new HtmlPosition(CreateNewElement("span")); }
        }

        /// <summary>
        /// Writes the error text in the span of its position ("&lt;target&gt;Error"); a position
        /// with no error to show leaves no span.
        /// </summary>
        public override void RenderError(Position position, string target, string text, string action, ValdazaErrorModeEnum errorMode, bool showError, bool showLink)
        {
            XmlElement span = ((HtmlPosition)position).Element;
            if (showError && !string.IsNullOrEmpty(text))
            {
                span.SetAttribute("id", target + "Error");
                span.SetAttribute("class", "error");
                span.InnerText = text;
            }
            else if (span.ParentNode != null)
            {
                span.ParentNode.RemoveChild(span);
            }
        }

        /// <summary>
        /// Hides an element: it keeps its place unless noSpaceReserve.
        /// </summary>
        public override void HideElement(XmlElement element, bool noSpaceReserve, bool isForm)
        {
            element.SetAttribute("style", noSpaceReserve ? "display:none" : "visibility:hidden");
        }
    }
}
