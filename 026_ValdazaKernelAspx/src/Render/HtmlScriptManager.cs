using System.Xml;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Script;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// The script manager of the "html" device: script elements at the current place of the page.
    /// </summary>
    public class HtmlScriptManager : ScriptManager
    {
        /// <summary>
        /// A script file of the page.
        /// </summary>
        protected override void RenderIncludeScript(RenderingContext ctx, string name, FileEntry source)
        {
            IncludeScript(ctx, source.GetUrlPath(ctx));
        }

        protected override void RenderGlobalCode(RenderingContext ctx, string code)
        {
            RenderScript(ctx, null, code, null, null);
        }

        protected override void RenderRowScript(RenderingContext ctx, string rowContent)
        {
            RenderScript(ctx, null, rowContent, null, null);
        }

        /// <summary>
        /// The code in a script element (for the event evt of forEvent when given), kept from the
        /// html parser by a commented CDATA section.
        /// </summary>
        protected override void RenderScript(RenderingContext ctx, string name, string content, string forEvent, string evt)
        {
            XmlElement script = ctx.CreateNewElement("script");
            if (forEvent != null)
            {
                script.SetAttribute("for", forEvent);
                script.SetAttribute("event", evt);
            }
            ctx.PushElement(script);
            ctx.CreateNewText("//", false);
            ctx.CreateNewTextUnparsed("\n" + content + "\n//");
            ctx.PopElement();
        }

        /// <summary>
        /// A script element loading the script of the url.
        /// </summary>
        public static void IncludeScript(RenderingContext ctx, string url)
        {
            ctx.CreateNewElement("script").SetAttribute("src", url);
        }

        /// <summary>
        /// The url of a client script embedded in this assembly (e.g. "Utils/calendar.js"), served
        /// by the file handler.
        /// </summary>
        public static string GetEmbeddedScriptUrl(string path)
        {
            return Entry.FileHandlerUrl + "?path=Valdaza.Kernel.Aspx." + path.Replace('/', '.') + "&mode=ressource";
        }
    }
}
