using System.Xml;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tags.LayoutV2.Helpers;

namespace Valdaza.Kernel.Aspx.Render.Layout
{
    /// <summary>
    /// The "zone" layout of the "html" device (a layout resource of type "zonelayout"): the
    /// element of the container that names the layout is the place of its zones; each element a
    /// delimiter sends to a zone is written in a div of that zone, placed where the zone's position
    /// (assocZonePosition: x, y, z, w, h, mode; or pos, a CSS text) says.
    /// </summary>
    public class HtmlDevicezonelayout : IDeviceNotHostLayout
    {
        public override int BeginElementRendering(RenderingContext ctx, ValdazaRenderElement elm, LayoutRenderingInfo layoutRenderingInfo)
        {
            return Baselayout.RET_DEFAULT;
        }

        public override void EndElementRendering(RenderingContext ctx, ValdazaRenderElement elm, LayoutRenderingInfo layoutRenderingInfo)
        {
        }

        public override void BeginSection(RenderingContext ctx, ValdazaRenderContainerElement elm, LayoutRenderingInfo layoutRenderingInfo)
        {
        }

        public override void EndSection(RenderingContext ctx, ValdazaRenderContainerElement elm, LayoutRenderingInfo layoutRenderingInfo)
        {
        }

        /// <summary>
        /// The container's element holds the zones placed in it.
        /// </summary>
        public override void BeginLayout(RenderingContext ctx, ValdazaRenderContainerElement elm, LayoutRenderingInfo layoutRenderingInfo)
        {
            XmlElement container = ctx.PeekElement();
            if (container != null)
            {
                container.SetAttribute("style", container.GetAttribute("style") + "position:relative;");
            }
        }

        public override void EndLayout(RenderingContext ctx, ValdazaRenderContainerElement elm, LayoutRenderingInfo layoutRenderingInfo)
        {
        }

        public override void BeginZone(RenderingContext ctx, ValdazaRenderElement elm, string zoneName, int delimiterType, ZoneDesc desc, LayoutRenderingInfo layoutRenderingInfo)
        {
            XmlElement zone = ctx.CreateNewElement("div");
            zone.SetAttribute("class", zoneName);
            string style = desc.Pos ?? "";
            if (desc.X != null || desc.Y != null || desc.W != null || desc.H != null)
            {
                style += "position:" + (desc.Mode ?? "absolute") + ";";
            }
            style += _css("left", desc.X) + _css("top", desc.Y) + _css("width", desc.W) + _css("height", desc.H);
            if (desc.Z != null)
            {
                style += "z-index:" + desc.Z + ";";
            }
            if (style.Length > 0)
            {
                zone.SetAttribute("style", style);
            }
            ctx.PushElement(zone);
        }

        public override void EndZone(RenderingContext ctx, ValdazaRenderElement elm, string zoneName, int delimiterType, ZoneDesc desc, LayoutRenderingInfo layoutRenderingInfo)
        {
            ctx.PopElement();
        }

        private static string _css(string name, string value)
        {
            if (value == null)
            {
                return "";
            }
            int number;
            return name + ":" + value + (int.TryParse(value, out number) ? "px" : "") + ";";
        }
    }
}
