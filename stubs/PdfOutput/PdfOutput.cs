// Stands in for the page engine's "pdf" output package, a PDF renderer that can't be had here: the page is built
// as the html device (026) builds it, then the text of its body is written, one line per text, into a PDF made
// with PDFsharp. The start registers it as the "pdf" device (RenderEngine.RegisterOutputPackage) for the internal
// web server (ValdazaServer.StartInternalWebServer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Valdaza.Kernel.Aspx.Render;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;

namespace PdfOutput
{
    public class PdfRenderingContext : HtmlRenderingContext
    {
        public PdfRenderingContext(RenderEngine renderEngine) : base(renderEngine)
        {
        }
    }

    /// <summary>
    /// The page's html document, written to the connector as a PDF holding its text.
    /// </summary>
    public class PdfCanvas : HtmlCanvas
    {
        static PdfCanvas()
        {
            GlobalFontSettings.FontResolver = new FileFontResolver();
        }

        public PdfCanvas(RenderingContext ctx) : base(ctx)
        {
        }

        public override void Flush(ValdazaConnector connector)
        {
            var html = new XmlDocument();
            html.LoadXml(ToString());
            var lines = new List<string>();
            XmlNode body = html.GetElementsByTagName("body")[0];
            if (body != null)
                _collectText(body, lines);

            var document = new PdfDocument();
            var font = new XFont(FileFontResolver.Family, 12, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
            XGraphics gfx = null;
            double y = 0;
            foreach (string line in lines)
            {
                if (gfx == null || y > 800)
                {
                    gfx?.Dispose();
                    gfx = XGraphics.FromPdfPage(document.AddPage());
                    y = 50;
                }
                gfx.DrawString(line, font, XBrushes.Black, new XPoint(40, y));
                y += 16;
            }
            gfx?.Dispose();
            if (document.PageCount == 0)
                document.AddPage();
            using (var stream = new MemoryStream())
            {
                document.Save(stream, false);
                connector.Write(stream.ToArray());
            }
        }

        private static void _collectText(XmlNode node, List<string> lines)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlText && child.Value.Trim().Length > 0)
                    lines.Add(child.Value.Trim());
                else if (child is XmlElement && child.Name != "script" && child.Name != "style")
                    _collectText(child, lines);
            }
        }
    }

    /// <summary>
    /// The one font of the PDFs: a TrueType file of this machine (DejaVu Sans or Liberation Sans).
    /// </summary>
    public class FileFontResolver : IFontResolver
    {
        public const string Family = "Sans";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo(Family);
        }

        public byte[] GetFont(string faceName)
        {
            foreach (string path in new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", "/usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf" })
                if (File.Exists(path))
                    return File.ReadAllBytes(path);
            foreach (string path in Directory.GetFiles("/usr/share/fonts", "*.ttf", SearchOption.AllDirectories))
                return File.ReadAllBytes(path);
            throw new FileNotFoundException("no TrueType font under /usr/share/fonts");
        }
    }

    public class PdfScriptManager : HtmlScriptManager
    {
    }

    public class PdfStyleManager : HtmlStyleManager
    {
        public PdfStyleManager(ValdazaSession session) : base(session)
        {
        }
    }

    public class PdfLayoutManager : HtmlLayoutManager
    {
        public PdfLayoutManager(RenderingContext ctx) : base(ctx)
        {
        }
    }

    // The device elements: the html device's, for the tags a printed page shows.
    public class PdfPage : HtmlPage
    {
    }

    public class PdfLabel : HtmlLabel
    {
    }

    public class PdfInclude : HtmlInclude
    {
    }

    public class PdfPanel : HtmlPanel
    {
    }

    public class PdfSection : HtmlSection
    {
    }
}
