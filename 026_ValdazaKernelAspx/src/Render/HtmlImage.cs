/*
 * Renders four tags as HTML through the rendering context's element stack: a plain image, a
 * server-generated image, a table of thumbnails of a site folder, and a progress bar. The image
 * and dynimage renderers wrap their img in a link when an action URL exists. The a is pushed
 * before the img is added and popped after it, so the img is nested inside it. Dynimage chooses
 * one of three builders and points src at the builder's local file through GetMappedUrl, which the
 * image browser reuses for its thumbnails.
 */
using System.IO;
using System.Xml;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tags.Render;
using Valdaza.Kernel.Tags.Render.Helpers;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// image: an img of its file (by image, or by imageKey with its "_off"/"_over" states swapped
    /// on the mouse), its alt, rel and border; a link when it has an action.
    /// </summary>
    public class HtmlImage : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var image = (valdaza_image)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            // A non-null URL means the image is clickable. The a is pushed here so that Add places
            // the img inside it.
            string url = HtmlForm.GetActionUrl(ctx, image);
            if (url != null)
            {
                XmlElement a = ctx.CreateNewElement("a");
                a.SetAttribute("href", url);
                ctx.PushElement(a);
            }
            XmlElement img = Add(ctx, elm, "img");
            FileEntry file = image.GetImage(ctx);
            // The URL of the file entry when the image resolves to one; otherwise the string from
            // the evaluation-context overload of GetImage.
            SetAttribute(img, "src", file != null ? file.GetUrlPath(ctx) : image.GetImage(evalCtx));
            SetAttribute(img, "alt", image.GetAlt(evalCtx));
            SetAttribute(img, "rel", image.GetRel(evalCtx));
            SetAttribute(img, "border", image.GetBorder());
            SetAttribute(img, "onmouseover", image.GetOnMouseOver());
            SetAttribute(img, "onmouseout", image.GetOnMouseOut());
            // The automatic swap is added only for an imageKey image with no explicit onmouseover.
            // Both the "_over" file and the normal file must resolve, and onmouseout restores the
            // normal file's URL.
            if (image.GetImageKey(evalCtx) != null && image.GetOnMouseOver() == null)
            {
                FileEntry over = image.GetImage(ctx, "_over");
                if (over != null && file != null)
                {
                    img.SetAttribute("onmouseover", "this.src='" + over.GetUrlPath(ctx) + "'");
                    img.SetAttribute("onmouseout", "this.src='" + file.GetUrlPath(ctx) + "'");
                }
            }
            if (url != null)
            {
                // Pops the a pushed above, so that following elements are not nested in the link.
                ctx.PopElement();
            }
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// dynimage: an image generated on the server (GDI+) and cached on disk by the builders: a
    /// star rating when it has a mark, its prompt drawn over the background of its imageKey
    /// (TextImageBuilder), else its imageKey as a button (ButtonBuilder); its over state on the
    /// mouse. The files are served by the file handler.
    /// </summary>
    public class HtmlDynimage : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var dyn = (valdaza_dynimage)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            DynImageBuilder builder;
            // Builder precedence: a mark of zero or more gives stars, whatever the prompt is; then
            // a non-null prompt gives text; else a button. For example, mark 3 with prompt "Buy"
            // gives a star image, and "Buy" still serves as the alt fallback.
            if (dyn.GetMark(evalCtx) >= 0)
            {
                builder = new StarImageBuilder { Mark = dyn.GetMark(evalCtx) };
            }
            else if (dyn.GetPrompt(evalCtx) != null)
            {
                builder = new TextImageBuilder
                {
                    Prompt = dyn.GetPrompt(evalCtx),
                    FontFamilly = dyn.GetFontFamily(evalCtx),
                    FontSize = dyn.GetFontSize(evalCtx),
                    FontStyle = dyn.GetFontStyle(evalCtx),
                    FontWeight = dyn.GetFontWeight(evalCtx),
                    FontColor = dyn.GetFontColor(evalCtx),
                    FontColorButtonOver = dyn.GetFontColorButtonOver(evalCtx),
                    ResizeMode = _resizeMode(dyn.GetResizeMode())
                };
            }
            else
            {
                builder = new ButtonBuilder();
            }
            // These settings are shared by all three builders, so they are set once after the
            // choice.
            builder.ImageKey = dyn.GetImageKey(evalCtx);
            builder.Name = dyn.GetNameOrId(evalCtx);
            builder.MissMode = dyn.GetMissMode();
            builder.DefImageKey = dyn.GetDefaultImage(evalCtx);
            builder.NoSubState = dyn.GetNoSubState();

            string url = HtmlForm.GetActionUrl(ctx, dyn);
            if (url != null)
            {
                XmlElement a = ctx.CreateNewElement("a");
                a.SetAttribute("href", url);
                ctx.PushElement(a);
            }
            XmlElement img = Add(ctx, elm, "img");
            // The builder gives a local path. A null path yields a null src, which skips the size
            // and mouse-over attributes below.
            string src = GetMappedUrl(builder.GetDefaultPath(ctx));
            SetAttribute(img, "src", src);
            SetAttribute(img, "alt", dyn.GetAlt(evalCtx) ?? dyn.GetPrompt(evalCtx));
            SetAttribute(img, "border", dyn.GetBorder());
            if (src != null)
            {
                // The size is written only when both dimensions are positive; a width of 120 with
                // a height of 0 writes neither.
                if (builder.Width > 0 && builder.Height > 0)
                {
                    img.SetAttribute("width", builder.Width.ToString());
                    img.SetAttribute("height", builder.Height.ToString());
                }
                // Unless NoSubState is set, hovering shows the builder's over image and leaving
                // restores the default src.
                if (!builder.NoSubState)
                {
                    img.SetAttribute("onmouseover", "this.src='" + GetMappedUrl(builder.GetOnMouseOverPath(ctx)) + "'");
                    img.SetAttribute("onmouseout", "this.src='" + src + "'");
                }
            }
            if (url != null)
            {
                ctx.PopElement();
            }
            return ValdazaRenderResult.Ok;
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower. Null or unknown text gives RESIZE_NONE;
        /// for example, "Auto" gives RESIZE_AUTO and "stretch" gives RESIZE_NONE.
        /// </summary>
        private static int _resizeMode(string mode)
        {
            switch (mode == null ? "" : mode.ToLower())
            {
                case "fix": return TextImageBuilder.RESIZE_FIX;
                case "auto": return TextImageBuilder.RESIZE_AUTO;
                case "keybased": return TextImageBuilder.RESIZE_KEY_BASED;
                default: return TextImageBuilder.RESIZE_NONE;
            }
        }

        /// <summary>
        /// The address of a file of this machine: through the file handler, which reads it where it is.
        /// </summary>
        internal static string GetMappedUrl(string localPath)
        {
            if (localPath == null)
            {
                return null;
            }
            // GetFullPath makes the path absolute, and EscapeDataString encodes it for the query
            // string. For example, C:\img\a b.png becomes path=C%3A%5Cimg%5Ca%20b.png.
            return Entry.FileHandlerUrl + "?path=" + System.Uri.EscapeDataString(Path.GetFullPath(localPath)) + "&mode=mapped";
        }
    }

    /// <summary>
    /// imagebrowser: the images of a folder of the site as a table of thumbnails (colNumber a
    /// row), with their names as labels; its emptyError when there are none.
    /// </summary>
    public class HtmlImagebrowser : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var browser = (valdaza_imagebrowser)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            // A null root or folder counts as "", so the combined directory falls back to the
            // site's own local path.
            string dir = Path.Combine(ctx.Site.LocalPath, browser.GetRootDir(evalCtx) ?? "", browser.GetFolderName(evalCtx) ?? "");
            // A missing folder behaves like an empty one and shows the emptyError span.
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
            System.Array.Sort(files);
            if (files.Length == 0)
            {
                Add(ctx, elm, "span").InnerText = browser.GetEmptyError(evalCtx) ?? "";
                return ValdazaRenderResult.Ok;
            }
            Open(ctx, elm, "table");
            if (browser.GetTableHeader(evalCtx) != null)
            {
                AddText(ctx, "caption", browser.GetTableHeader(evalCtx));
            }
            // A colNumber that is non-numeric, zero or negative gives 4 columns.
            int columns = int.TryParse(browser.ColNumber, out columns) && columns > 0 ? columns : 4;
            for (int i = 0; i < files.Length; i++)
            {
                // Every multiple of columns closes the previous row and opens a new one. With 4
                // columns and 10 files, the rows hold 4, 4 and 2 cells.
                if (i % columns == 0)
                {
                    if (i > 0) ctx.PopElement();
                    ctx.PushElement(ctx.CreateNewElement("tr"));
                }
                ctx.PushElement(ctx.CreateNewElement("td"));
                XmlElement img = ctx.CreateNewElement("img");
                img.SetAttribute("src", HtmlDynimage.GetMappedUrl(files[i]));
                SetAttribute(img, "width", browser.GetThumbnailWidth(evalCtx));
                SetAttribute(img, "height", browser.GetThumbnailHeight(evalCtx));
                if (browser.GetHasImageLabel(evalCtx))
                {
                    AddText(ctx, "div", Path.GetFileNameWithoutExtension(files[i]));
                }
                // Pops the td pushed for this file.
                ctx.PopElement();
            }
            // Pops the last row, which always exists because the file list is non-empty here;
            // Close then ends the table.
            ctx.PopElement();
            Close(ctx);
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// progressbar: a progress element of its value (a percentage).
    /// </summary>
    public class HtmlProgressbar : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var bar = (valdaza_progressbar)elm;
            XmlElement progress = Add(ctx, elm, "progress");
            // max is fixed at 100, so value is read as a percentage.
            progress.SetAttribute("max", "100");
            SetAttribute(progress, "value", bar.GetValue(ctx.EvalContext));
            // A class already set by Add is kept; only when none is set is the widget type used as
            // the class.
            SetAttribute(progress, "class", progress.GetAttribute("class") == "" ? bar.GetWidgetType() : progress.GetAttribute("class"));
            return ValdazaRenderResult.Ok;
        }
    }
}
