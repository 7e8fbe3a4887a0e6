/*
 * Declares paired Begin/End hooks that a device-specific renderer implements to wrap the rendering
 * of elements, sections, layouts and zones. The element, section and layout hooks take the
 * rendering context, the element, its host control, the parent host container, the contextChange
 * and mayRender flags, and the layout rendering info. The zone hooks take a zone name, a delimiter
 * type and a ZoneDesc instead. Only BeginElementRendering returns a value.
 */
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Tags.LayoutV2.Helpers {
	/// <summary>
	/// Rendu d'une caisse pour un device : la <see cref="LayoutManager"/> l'appelle autour de chaque élément, de chaque
	/// section et de chaque zone de la caisse courante.
	/// </summary>
	public interface IDeviceLayout {
		/// <summary>
		/// The only hook that returns a value, an int. Its End counterpart receives the same
		/// arguments but no result.
		/// </summary>
		int BeginElementRendering(RenderingContext ctx, ValdazaRenderElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo);

		void EndElementRendering(RenderingContext ctx, ValdazaRenderElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo);

		void BeginSection(RenderingContext ctx, ValdazaRenderContainerElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo);

		void EndSection(RenderingContext ctx, ValdazaRenderContainerElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo);

		/// <summary>
		/// Layout hooks receive a container element, as the section hooks do.
		/// </summary>
		void BeginLayout(RenderingContext ctx, ValdazaRenderContainerElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo);

		void EndLayout(RenderingContext ctx, ValdazaRenderContainerElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo);

		/// <summary>
		/// Zone hooks carry no host control or container, only the zone's name, delimiter type and
		/// descriptor.
		/// </summary>
		void BeginZone(RenderingContext ctx, ValdazaRenderElement elm, string zoneName, int delimiterType, ZoneDesc desc, LayoutRenderingInfo layoutRenderingInfo);

		void EndZone(RenderingContext ctx, ValdazaRenderElement elm, string zoneName, int delimiterType, ZoneDesc desc, LayoutRenderingInfo layoutRenderingInfo);
	}
}
