using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Tags.Render;

namespace Valdaza.Kernel.Tags.LayoutV2.Helpers {
	/// <summary>
	/// Description du plus gros élément dans une zone
	/// </summary>
	public interface ValdazaRegion {
		/// <summary>
		/// Retourne la couleur de fond de l'élément
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		string GetBackgroundColor(ProgEvalContext ctx);

		/// <summary>
		/// Retourne le nom de la classe de style utilisée pour l'élément
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		string GetStyleClass(ProgEvalContext ctx);

		/// <summary>
		/// Retourne le nom de l'élément
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		string GetName(ProgEvalContext ctx);

		/// <summary>
		/// Retourne la largeur de l'élément
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		string GetWidth(ProgEvalContext ctx);

		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		bool GetStretch(ProgEvalContext ctx);

		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		string GetHeight(ProgEvalContext ctx);
	}

	/// <summary>
	/// Le plus gros élément définie pour une zone.
	/// </summary>
	public sealed class Region : ValdazaRegion {
		/// <summary>
		/// Pas d'offset spécifié
		/// </summary>
		public const int NoOffset = -1;

		/// <summary>
		/// Stored by the element constructor but never read; Align always returns 0.
		/// </summary>
		private int _align;

		/// <summary>
		/// Region constructor
		/// </summary>
		/// <param name="region">Region tag element</param>
		public Region(valdaza_region region) {
			// RenderElement stays null on this path, and the getters below fall back to
			// RenderElement only when RegionAcc is null.
			RegionAcc = region;
			// Both offsets start at NoOffset, spans at 1, and the region both starts and ends a
			// row until a caller changes them.
			LeftOffset = NoOffset;
			TopOffset = NoOffset;
			ColSpan = 1;
			RowSpan = 1;
			RowStart = true;
			RowEnd = true;
		}

		/// <summary>
		/// Region constructor
		/// </summary>
		/// <param name="elt">ValdazaRenderElement (body) element</param>
		/// <param name="align">body alignment</param>
		public Region(ValdazaRenderElement elt, int align) {
			// RegionAcc stays null, so the style and colour getters return "" and GetStretch
			// returns true.
			RenderElement = elt;
			LeftOffset = NoOffset;
			TopOffset = NoOffset;
			ColSpan = 1;
			RowSpan = 1;
			RowStart = true;
			RowEnd = true;
			_align = align;
		}

		/// <summary>
		/// Retourne l'alignement de l'élément
		/// </summary>
		public int Align => 0;

		/// <summary>
		/// Retourne l'index Z de l'élément
		/// </summary>
		public int ZIndex => 0;

		/// <summary>
		/// Retourne la couleur de fond de l'élément
		/// </summary>
		/// <param name="ctx"></param>
		public string GetBackgroundColor(ProgEvalContext ctx) {
			return RegionAcc != null ? RegionAcc.GetBgColor(ctx) : "";
		}

		/// <summary>
		/// Retourne le nom de la classe de style utilisée pour l'élément
		/// </summary>
		/// <param name="ctx"></param>
		public string GetStyleClass(ProgEvalContext ctx) {
			return RegionAcc != null ? RegionAcc.GetStyleClass(ctx) : "";
		}

		/// <summary>
		/// Retourne le nom de l'élément
		/// </summary>
		/// <param name="ctx"></param>
		public string GetName(ProgEvalContext ctx) {
			return RegionAcc != null ? RegionAcc.GetNameOrId(ctx) : RenderElement.GetNameOrId(ctx);
		}

		/// <summary>
		/// Retourne la largeur de l'élément
		/// </summary>
		/// <param name="ctx"></param>
		public string GetWidth(ProgEvalContext ctx) {
			return RegionAcc != null ? RegionAcc.GetWidth(ctx) : RenderElement.GetWidth(ctx);
		}

		public bool GetStretch(ProgEvalContext ctx) {
			// With no region tag the region stretches.
			return RegionAcc == null || RegionAcc.GetStretch(ctx);
		}

		public string GetHeight(ProgEvalContext ctx) {
			return RegionAcc != null ? RegionAcc.GetHeight(ctx) : RenderElement.GetHeight(ctx);
		}

		public int Render() {
			return 0;
		}

		public valdaza_region RegionAcc { get; }
		public ValdazaRenderElement RenderElement { get; }
		public int LeftOffset { get; set; }
		public int TopOffset { get; set; }
		public int ColSpan { get; set; }
		public int RowSpan { get; set; }
		public bool RowStart { get; set; }
		public bool RowEnd { get; set; }
	}
}
