using System.Xml;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// Base of the device elements of the "html" device: each writes the html of its tag on the
    /// canvas of the rendering context; the children are rendered between BeginRender and EndRender.
    /// </summary>
    public abstract class HtmlElement : DeviceNotHostElement
    {
        public override ValdazaRenderResult RenderChild(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return ValdazaRenderResult.Ok;
        }

        public override ValdazaRenderResult EndRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return ValdazaRenderResult.Ok;
        }

        /// <summary>
        /// Adds the html element of a tag at the current place, with the tag's id, class, style
        /// and tooltip.
        /// </summary>
        public static XmlElement Add(RenderingContext ctx, ValdazaRenderElement elm, string tagName)
        {
            ProgEvalContext evalCtx = ctx.EvalContext;
            XmlElement element = ctx.CreateNewElement(tagName);
            SetAttribute(element, "id", elm.GetId(evalCtx));
            SetAttribute(element, "class", elm.GetCssClass(evalCtx) ?? elm.GetClass(evalCtx));
            SetAttribute(element, "style", elm.GetCssStyle(evalCtx) ?? elm.GetStyle(evalCtx));
            SetAttribute(element, "title", elm.GetToolTip(evalCtx));
            return element;
        }

        /// <summary>
        /// Adds the html element of a tag and makes it the parent of what follows, until Close.
        /// </summary>
        public static XmlElement Open(RenderingContext ctx, ValdazaRenderElement elm, string tagName)
        {
            XmlElement element = Add(ctx, elm, tagName);
            ctx.PushElement(element);
            return element;
        }

        public static void Close(RenderingContext ctx)
        {
            ctx.PopElement();
        }

        /// <summary>
        /// Adds an element holding a text.
        /// </summary>
        public static XmlElement AddText(RenderingContext ctx, string tagName, string text)
        {
            XmlElement element = ctx.CreateNewElement(tagName);
            if (!string.IsNullOrEmpty(text))
            {
                element.InnerText = text;
            }
            return element;
        }

        /// <summary>
        /// Sets an attribute that has a value.
        /// </summary>
        public static void SetAttribute(XmlElement element, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                element.SetAttribute(name, value);
            }
        }
    }

    /// <summary>
    /// A tag rendered as one html element holding the html of its children.
    /// </summary>
    public abstract class HtmlContainer : HtmlElement
    {
        private readonly string _tagName;

        protected HtmlContainer(string tagName)
        {
            _tagName = tagName;
        }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            Open(ctx, elm, _tagName);
            return ValdazaRenderResult.Ok;
        }

        public override ValdazaRenderResult EndRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            Close(ctx);
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// A tag that writes nothing of its own: its children are rendered in its place.
    /// </summary>
    public abstract class HtmlTransparent : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            return ValdazaRenderResult.Ok;
        }
    }
}
