using System.Xml;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tags.Publications.Helpers;
using Valdaza.Kernel.Tags.Render;
using Valdaza.Kernel.Tags.Style.Helpers;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// page: the page of the request is the html document (head with its title, description,
    /// keywords and icons; body with its margins, background and onload script, the page's global
    /// error, then its content and scripts); a page included in another is a div.
    /// </summary>
    public class HtmlPage : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            // The document is the page of the request, or the page a context renders alone (a popup).
            if (elm != ctx.MainResource && !(ctx.OutputContext != null && _isEmpty(ctx)))
            {
                Open(ctx, elm, "div");
                return ValdazaRenderResult.Ok;
            }
            var page = (valdaza_page)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            ctx.CreateDocumentType("html");
            ctx.PushElement(ctx.CreateNewElement("html"));
            ctx.PushElement(ctx.CreateNewElement("head"));
            ctx.CreateNewElement("meta").SetAttribute("charset", "utf-8");
            AddText(ctx, "title", page.GetTitle(evalCtx));
            _addMeta(ctx, "description", page.GetDescription());
            _addMeta(ctx, "keywords", page.GetKeywords());
            _addLink(ctx, "icon", page.GetFavicon(evalCtx));
            _addLink(ctx, "apple-touch-icon", page.GetAppleTouchIcon(evalCtx));
            Close(ctx);
            XmlElement body = Open(ctx, elm, "body");
            string style = "";
            if (page.GetLeftMargin() != null) style += "margin-left:" + page.GetLeftMargin() + ";";
            if (page.GetTopMargin() != null) style += "margin-top:" + page.GetTopMargin() + ";";
            if (page.GetRightMargin() != null) style += "margin-right:" + page.GetRightMargin() + ";";
            if (page.GetBottomMargin() != null) style += "margin-bottom:" + page.GetBottomMargin() + ";";
            if (page.GetBgImage() != null) style += "background-image:url(" + _url(ctx, page.GetBgImage()) + ");";
            if (page.GetBgRepeat() != null) style += "background-repeat:" + page.GetBgRepeat() + ";";
            SetAttribute(body, "style", style);
            if (page.GetOnLoadCondition(evalCtx))
            {
                SetAttribute(body, "onload", page.GetOnLoad(evalCtx));
            }
            ctx.SetErrorPosition("valdaza_Global", null);
            ctx.AddErrorElement("valdaza_Global");
            return ValdazaRenderResult.Ok;
        }

        public override ValdazaRenderResult EndRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            if (ctx.PeekElement().LocalName == "body")
            {
                ctx.ScriptManager.RenderScripts(ctx);
                // the style rules of the page, in its head
                var styles = ctx.GetExtender("StyleContext") as ValdazaStyleContext;
                var styleManager = ctx.GetSessionExtender("DeviceStyleManager") as HtmlStyleManager;
                if (styles != null && styleManager != null)
                {
                    styleManager.RenderStyles(styles, (XmlElement)ctx.PeekElement().ParentNode.SelectSingleNode("head"));
                }
                Close(ctx);
            }
            Close(ctx);
            return ValdazaRenderResult.Ok;
        }

        private static bool _isEmpty(RenderingContext ctx)
        {
            try
            {
                return ctx.PeekElement() == null;
            }
            catch (System.InvalidOperationException)
            {
                return true;
            }
        }

        private static void _addMeta(RenderingContext ctx, string name, string content)
        {
            if (!string.IsNullOrEmpty(content))
            {
                XmlElement meta = ctx.CreateNewElement("meta");
                meta.SetAttribute("name", name);
                meta.SetAttribute("content", content);
            }
        }

        private static void _addLink(RenderingContext ctx, string rel, string file)
        {
            if (!string.IsNullOrEmpty(file))
            {
                XmlElement link = ctx.CreateNewElement("link");
                link.SetAttribute("rel", rel);
                link.SetAttribute("href", _url(ctx, file));
            }
        }

        /// <summary>
        /// The url of a file of the site (its entry in the file manager), else the text given.
        /// </summary>
        internal static string _url(RenderingContext ctx, string file)
        {
            var entry = ctx.TryGetFileEntry(file);
            return entry != null && !string.IsNullOrEmpty(entry.GetUrlPath(ctx)) ? entry.GetUrlPath(ctx) : file;
        }
    }

    /// <summary>
    /// include: the included page is rendered in its place by the tag itself.
    /// </summary>
    public class HtmlInclude : HtmlTransparent
    {
    }

    /// <summary>
    /// region: a region of the layout engine, a div.
    /// </summary>
    public class HtmlRegion : HtmlContainer
    {
        public HtmlRegion() : base("div") { }
    }

    /// <summary>
    /// section: a fieldset with its title as legend, without border when drawBorder is false.
    /// </summary>
    public class HtmlSection : HtmlContainer
    {
        public HtmlSection() : base("fieldset") { }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var section = (valdaza_section)elm;
            base.BeginRender(ctx, elm);
            XmlElement fieldset = ctx.PeekElement();
            SetAttribute(fieldset, "role", section.GetRole());
            if (!section.GetDrawBorder())
            {
                fieldset.SetAttribute("style", "border:none");
            }
            if (!string.IsNullOrEmpty(section.GetTitle()))
            {
                AddText(ctx, "legend", section.GetTitle());
            }
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// panel: a div headed by its title.
    /// </summary>
    public class HtmlPanel : HtmlContainer
    {
        public HtmlPanel() : base("div") { }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            base.BeginRender(ctx, elm);
            string title = ((valdaza_panel)elm).GetTitle(ctx.EvalContext);
            if (!string.IsNullOrEmpty(title))
            {
                AddText(ctx, "div", title);
            }
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// layout: a table (border, cellspacing, cellpadding) whose cell holds the children.
    /// </summary>
    public class HtmlLayout : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var layout = (valdaza_layout)elm;
            XmlElement table = Open(ctx, elm, "table");
            SetAttribute(table, "border", layout.GetBorder());
            SetAttribute(table, "cellspacing", layout.GetCellSpacing());
            SetAttribute(table, "cellpadding", layout.GetCellPadding());
            ctx.PushElement(ctx.CreateNewElement("tr"));
            ctx.PushElement(ctx.CreateNewElement("td"));
            return ValdazaRenderResult.Ok;
        }

        public override ValdazaRenderResult EndRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            Close(ctx);
            Close(ctx);
            Close(ctx);
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// custom: a container (panels, groups, headings), a div.
    /// </summary>
    public class HtmlCustom : HtmlContainer
    {
        public HtmlCustom() : base("div") { }
    }

    /// <summary>
    /// merge: its children, on the data of its chained resource.
    /// </summary>
    public class HtmlMerge : HtmlTransparent
    {
    }

    /// <summary>
    /// caption: a caption holding its children.
    /// </summary>
    public class HtmlCaption : HtmlContainer
    {
        public HtmlCaption() : base("caption") { }
    }

    /// <summary>
    /// hr: a horizontal rule.
    /// </summary>
    public class HtmlHr : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            Add(ctx, elm, "hr");
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// separator: renders as an &lt;hr /&gt; separator.
    /// </summary>
    public class HtmlSeparator : HtmlHr
    {
    }

    /// <summary>
    /// br: a line break.
    /// </summary>
    public class HtmlBr : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            Add(ctx, elm, "br");
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// anchor: a named anchor holding its children.
    /// </summary>
    public class HtmlAnchor : HtmlContainer
    {
        public HtmlAnchor() : base("a") { }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            base.BeginRender(ctx, elm);
            SetAttribute(ctx.PeekElement(), "name", ((valdaza_anchor)elm).GetAnchorName(ctx.EvalContext));
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// xml: its children, with no element of its own.
    /// </summary>
    public class HtmlXml : HtmlTransparent
    {
    }

    /// <summary>
    /// tracker: a span identified by its tracker id, holding its children.
    /// </summary>
    public class HtmlTracker : HtmlContainer
    {
        public HtmlTracker() : base("span") { }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            base.BeginRender(ctx, elm);
            SetAttribute(ctx.PeekElement(), "id", ((valdaza_tracker)elm).GetTrackerId(ctx.EvalContext));
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// print: the print icon (its image), printing the page when clicked.
    /// </summary>
    public class HtmlPrint : HtmlContainer
    {
        public HtmlPrint() : base("a") { }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            base.BeginRender(ctx, elm);
            ctx.PeekElement().SetAttribute("href", "javascript:window.print()");
            XmlElement img = ctx.CreateNewElement("img");
            img.SetAttribute("src", HtmlPage._url(ctx, ((valdaza_print)elm).GetImage(ctx.EvalContext)));
            img.SetAttribute("alt", RenderLocalizedStringsBase.PRINT);
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// Base of the publication tags (group, paper, heading, frame): a div of the kind of the tag
    /// holding its children, named after its publication object.
    /// </summary>
    public abstract class HtmlPublicationObject : HtmlContainer
    {
        private readonly string _kind;

        protected HtmlPublicationObject(string kind) : base("div")
        {
            _kind = kind;
        }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            base.BeginRender(ctx, elm);
            XmlElement div = ctx.PeekElement();
            SetAttribute(div, "class", div.GetAttribute("class") == "" ? _kind : div.GetAttribute("class"));
            var pubObject = ((ValdazaRenderPublicationObject)elm).GetPubObject(ctx);
            SetAttribute(div, "title", pubObject == null ? null : pubObject.GetName(ctx.EvalContext));
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// group: a group of papers.
    /// </summary>
    public class HtmlGroup : HtmlPublicationObject
    {
        public HtmlGroup() : base("group") { }
    }

    /// <summary>
    /// paper: a paper of headings.
    /// </summary>
    public class HtmlPaper : HtmlPublicationObject
    {
        public HtmlPaper() : base("paper") { }
    }

    /// <summary>
    /// heading: a heading of frames.
    /// </summary>
    public class HtmlHeading : HtmlPublicationObject
    {
        public HtmlHeading() : base("heading") { }
    }

    /// <summary>
    /// frame: a frame of a heading.
    /// </summary>
    public class HtmlFrame : HtmlPublicationObject
    {
        public HtmlFrame() : base("frame") { }
    }

    /// <summary>
    /// includepopup: a link opening its page in a popup window (Utils/popup.js) with its title and
    /// window options; the popup's context (ValdazaSubSessionPopupContext) carries its parameters
    /// (popup.&lt;param&gt;). The popup ends with popupReturn(result), which shows the opener's page
    /// again with the result (popup.popupResult).
    /// </summary>
    public class HtmlIncludepopup : HtmlContainer
    {
        public HtmlIncludepopup() : base("a") { }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var popup = (valdaza_includepopup)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            string name = popup.GetNameOrId(evalCtx);
            string url = ctx.ValdazaConnector.DefaultPath + "?__valdaza_contextKey=" + popup.HandlePopupCall(ctx, null) + "&__valdaza_popup=1";
            string options = "resizable=" + (popup.GetIsResizable(evalCtx) ? "yes" : "no")
                + ",toolbar=" + (popup.GetHasToolBar(evalCtx) ? "yes" : "no")
                + ",scrollbars=" + (popup.GetHasScrollBar(evalCtx) ? "yes" : "no")
                + ",status=" + (popup.GetHasStatusBar(evalCtx) ? "yes" : "no")
                + ",directories=" + (popup.GetHasDirectoryBar(evalCtx) ? "yes" : "no")
                + (popup.GetIsFullScreen(evalCtx) ? ",fullscreen=yes" : "");
            HtmlScriptManager.IncludeScript(ctx, HtmlScriptManager.GetEmbeddedScriptUrl("Utils/popup.js"));
            base.BeginRender(ctx, elm);
            XmlElement a = ctx.PeekElement();
            a.SetAttribute("href", url);
            a.SetAttribute("target", name);
            a.SetAttribute("onclick", "openPopup(this.href, '" + name + "', '" + options + "'); return false;");
            string title = popup.GetTitle(evalCtx);
            if (!string.IsNullOrEmpty(title))
            {
                a.InnerText = title;
            }
            return ValdazaRenderResult.Ok;
        }
    }
}
