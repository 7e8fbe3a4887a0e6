using System;
using System.Collections;

using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using CoreElements=Valdaza.Kernel.Core.CoreElements;
using Compiler=Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Globalization;

namespace Valdaza.Kernel.Tags.LayoutV2.Helpers {
	/// <summary>
	/// Pattern pour générer les caisses
	/// </summary>
	public class Baselayout {
		/// <summary>
		/// Les valeurs de retour des fonctions indiquent le succès ou l'échec du rendu.
		/// <para>La valeur de <c>0</c> désigne un succès.</para>
		/// <para>La valeur de <c>1</c> désigne un échec et le processus de rendu doit interrompre
		/// ce rendu (sans erreur) sans déclencher d'exception.</para>
		/// </summary>
		public static readonly int RET_DEFAULT = 0;

		/// <summary>
		/// Signals that rendering of the current element should stop quietly; any value other than
		/// RET_DEFAULT is treated the same by callers that compare to it.
		/// </summary>
		public static readonly int RET_STOP_RENDER = 1;

		/// <summary>
		/// How a delimiter selects elements: by name or id, by base type, or every element
		/// regardless of name and type.
		/// </summary>
		public const int TARGET_TYPE_ELM_NAME = 0;
		public const int TARGET_TYPE_ELM_TYPE = 1;
		public const int TARGET_TYPE_ELM_ALL = 2;

		/// <summary>
		/// Bit flags tested with '&amp;', so one delimiter may combine them; a delimiter with
		/// DELIMITER_ELEMENT opens and closes a zone around each matching element.
		/// </summary>
		public const int DELIMITER_ELEMENT = 1;
		public const int DELIMITER_REGION_START = 2;
		public const int DELIMITER_REGION_END = 4;

		/// <summary>
		/// All tables here become read-only in FreezeStructure, so every Add method must run before
		/// the structure is frozen.
		/// </summary>
		private readonly UbiHashtable _parameters = new UbiHashtable();
		private readonly UbiHashtable _elementsById = new UbiHashtable();
		private readonly UbiHashtable _elementsByType = new UbiHashtable();
		private readonly UbiHashtable _zones = new UbiHashtable();
		public bool ForceBorder { get; set; }
		public int BorderLevel { get; set; }

		/// <summary>
		/// Elements de ce layout à traiter pour toutes les occurences.
		/// </summary>
		public UbiArrayList ElementsAll { get; } = new UbiArrayList();

		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		/// <param name="type">Type du layout</param>
		public Baselayout(string type) {
			// The type is later passed to the render engine to pick the device layout, so it must
			// name a device layout the engine knows.
			LayoutType = type;
		}

		/// <summary>
		/// Type de layout actuel. Permet de savoir pour quel device ce layout a été créé.
		/// </summary>
		public string LayoutType { get; }

		/// <summary>
		/// Not set by this class and not frozen with the rest of the structure.
		/// </summary>
		public ValdazaLayoutDescription LayoutDesc { get; set; }

		/// <summary>
		/// Récupère les éléments décrits par leur identifiant
		/// </summary>
		/// <param name="id">Identifiant des éléments à récupérer</param>
		public UbiArrayList GetElementsById(string id) {
			// Returns null when no delimiter targets this id; callers check for null rather than
			// for an empty list.
			return (UbiArrayList)_elementsById[id];
		}

		/// <summary>
		/// Récupère les éléments décrits par leur type.
		/// </summary>
		/// <param name="type">Type des éléments à récupérer</param>
		public UbiArrayList GetElementsByType(string type) {
			// Returns null when no delimiter targets this type.
			return (UbiArrayList)_elementsByType[type];
		}

		/// <summary>
		/// Récupère les paramètres de personnalisation d'une caisse
		/// </summary>
		/// <param name="name">Nom du paramètre à récupérer</param>
		public object GetParameters(string name) {
			return _parameters[name];
		}

		/// <summary>
		/// Returns null for a missing parameter without evaluating anything.
		/// </summary>
		public string GetStringParameters(string name, Compiler.ProgEvalContext ctx) {
			object val = _parameters[name];
			return val == null ? null : CoreElements.ValdazaElement.GetStringValue(val, ctx);
		}

		/// <summary>
		/// Obtient le descripteur pour une zone donnée.
		/// </summary>
		/// <param name="zoneName">Nom de la zone à récuperer</param>
		public ZoneDesc GetZoneDesc(string zoneName) {
			// Zones are created on first lookup, so asking for an unknown name adds it; after the
			// structure is frozen this write would hit a read-only table.
			ZoneDesc desc = (ZoneDesc)_zones[zoneName];
			if (desc == null) {
				desc = AllocZoneDesc(zoneName);
				_zones[zoneName] = desc;
			}
			return desc;
		}

		/// <summary>
		/// Résoud les zones inconnues
		/// </summary>
		private void _resolveUnresolvedZone() {
			// A zone that no delimiter ever referenced gets a per-element delimiter that targets
			// elements whose name equals the zone name, with a count of 1.
			foreach (ZoneDesc zone in _zones.Values) {
				if (!zone.HasKnowDelim) {
					AddDelimiter(DELIMITER_ELEMENT, TARGET_TYPE_ELM_NAME, zone.ZoneName, 
						DELIMITER_ELEMENT, zone.ZoneName);
				}
			}
		}

		/// <summary>
		/// Gel la structure de layout
		/// </summary>
		public void FreezeStructure() {
			// This must run first because it adds delimiters, and that is impossible once the
			// tables below are read-only.
			_resolveUnresolvedZone();
			_parameters.SetReadOnly();
			ElementsAll.SetReadOnly();
			_elementsById.SetReadOnly();
			_elementsByType.SetReadOnly();
			_zones.SetReadOnly();
			// The per-key lists are separate objects, so freezing the tables alone would still
			// leave them writable.
			IEnumerator loop = _elementsById.Values.GetEnumerator();
			while (loop.MoveNext()) {
				((UbiArrayList)loop.Current).SetReadOnly();
			}
			loop = _elementsByType.Values.GetEnumerator();
			while (loop.MoveNext()) {
				((UbiArrayList)loop.Current).SetReadOnly();
			}
		}

		/// <summary>
		/// Pour ajouter des paramètres de personnalisation autour de la caisse.
		/// </summary>
		/// <param name="parameterName">Nom du paramètre</param>
		/// <param name="attr">Valeur du paramètre</param>
		public void AddParameters(string parameterName, object attr) {
			_parameters[parameterName] = attr;
		}

		/// <summary>
		/// Ajoute un délimiteur à la caisse
		/// </summary>
		public DelimiterDescriptor AddDelimiter(int delimiterType, int tagType, string tagRef, int tagCount, string zoneName) {
			// Looked up before validating tagRef, so even a call that then throws has already
			// created the zone.
			ZoneDesc zoneDesc = GetZoneDesc(zoneName);
			DelimiterDescriptor desc = new DelimiterDescriptor(delimiterType, tagCount, zoneDesc);
			if (tagType == TARGET_TYPE_ELM_TYPE) {
				if (tagRef == null) {
					throw new UbiException(EngineLocalizedStringsBase.ERR_MISSING_ATTRIBUTE + LayoutStrings.ATTR_TAG_REF);
				}

				UbiArrayList delims = (UbiArrayList)_elementsByType[tagRef];
				if (delims == null) {
					delims = new UbiArrayList();
					_elementsByType[tagRef] = delims;
				}
				delims.Add(desc);
			} else if (tagType == TARGET_TYPE_ELM_NAME) {
				if (tagRef == null) {
					throw new UbiException(EngineLocalizedStringsBase.ERR_MISSING_ATTRIBUTE + LayoutStrings.ATTR_TAG_REF);
				}

				UbiArrayList delims = (UbiArrayList)_elementsById[tagRef];
				if (delims == null) {
					delims = new UbiArrayList();
					_elementsById[tagRef] = delims;
				}
				delims.Add(desc);
			} else if (tagType == TARGET_TYPE_ELM_ALL) {
				// An unknown tagType registers the delimiter nowhere, but the zone is still
				// created and marked as having a delimiter.
				ElementsAll.Add(desc);
			}
			return desc;
		}

		/// <summary>
		/// The zone is created if it does not exist yet.
		/// </summary>
		public void AddZoneAction(string zoneName, string action) {
			GetZoneDesc(zoneName).AddAction(action);
		}

		/// <summary>
		/// Génère la description de la zone.
		/// </summary>
		/// <param name="zoneName"></param>
		internal static ZoneDesc AllocZoneDesc(string zoneName) {
			return new ZoneDesc(zoneName);
		}
	}

	/// <summary>
	/// Assoc is only set to null here.
	/// </summary>
	public class DelimiterDescriptor {
		public readonly int DelimiterType;
		public readonly int TagCount;
		public DelimiterDescriptor Assoc;
		public readonly ZoneDesc ZoneDesc;

		public DelimiterDescriptor(int delimiterType, int tagCount, ZoneDesc zoneDesc) {
			// A count of zero or less becomes 1, which keeps the modulo test in LayoutManager from
			// dividing by zero and makes the delimiter match every occurrence.
			if (tagCount <= 0) {
				tagCount = Baselayout.DELIMITER_ELEMENT;
			}

			DelimiterType = delimiterType;
			TagCount = tagCount;
			ZoneDesc = zoneDesc;
			// Creating a descriptor marks its zone as resolved, so FreezeStructure will not give
			// it the default per-element delimiter.
			zoneDesc.HasKnowDelim = true;

			Assoc = null;
		}
	}

	/// <summary>
	/// Implementation par défaut de l'interface <see cref="IDeviceLayout"/> pour les devices qui ne sont pas des hôtes pour les caisses
	/// </summary>
	public abstract class IDeviceNotHostLayout : IDeviceLayout, Core.Render.IBaseDeviceLayout {
		/// <summary>
		/// Effectue le rendu de l'élément donné.
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		/// <param name="elm">Élément à rendre</param>
		/// <param name="layoutRenderingInfo">Information de rendu sur la caisse courante</param>
		/// <returns>
		/// Code de retour du rendu. <c>0</c> désigne une réussite, <c>1</c> désigne un échec.
		/// </returns>
		public abstract int BeginElementRendering(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderElement elm, LayoutRenderingInfo layoutRenderingInfo);

		/// <summary>
		/// Termine l'effectuation du rendu de l'élément donné.
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		/// <param name="elm">Élément à rendre</param>
		/// <param name="layoutRenderingInfo">Information de rendu sur la caisse courante</param>
		public abstract void EndElementRendering(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderElement elm, LayoutRenderingInfo layoutRenderingInfo);

		/// <summary>
		/// Effectue le rendu de l'élément donné comme plus gros élément.
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		/// <param name="elm">Élément à rendre</param>
		/// <param name="layoutRenderingInfo">Information de rendu sur la caisse courante</param>
		public abstract void BeginSection(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderContainerElement elm, LayoutRenderingInfo layoutRenderingInfo);

		/// <summary>
		/// Termine le rendu d'élément donné comme plus gros élément
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		/// <param name="elm">Élément à rendre</param>
		/// <param name="layoutRenderingInfo">Information de rendu sur la caisse courante</param>
		public abstract void EndSection(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderContainerElement elm, LayoutRenderingInfo layoutRenderingInfo);

		/// <summary>
		/// Effectue le rendu de l'élément donné comme élément de caisse.
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		/// <param name="elm">Élément à rendre</param>
		/// <param name="layoutRenderingInfo">Information de rendu sur la caisse courante</param>
		public abstract void BeginLayout(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderContainerElement elm, LayoutRenderingInfo layoutRenderingInfo);

		/// <summary>
		/// Termine le rendu de l'élément donné comme élément de caisse.
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		/// <param name="elm">Élément à rendre</param>
		/// <param name="layoutRenderingInfo">Information de rendu sur la caisse courante</param>
		public abstract void EndLayout(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderContainerElement elm, LayoutRenderingInfo layoutRenderingInfo);

		/// <summary>
		/// Effectue le rendu de l'élément donné comme début de délimitation de zone
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		/// <param name="elm">Élément à rendre</param>
		/// <param name="zoneName">Nom de la zone concernée</param>
		/// <param name="delimiterType">Type de délimiteur</param>
		/// <param name="desc">Description de la zone concernée</param>
		/// <param name="layoutRenderingInfo">Information de rendu sur la caisse courante</param>
		public abstract void BeginZone(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderElement elm, string zoneName, int delimiterType, ZoneDesc desc, LayoutRenderingInfo layoutRenderingInfo);

		/// <summary>
		/// Effectue le rendu de l'élément donné comme fin de délimitation de zone
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		/// <param name="elm">Élément à rendre</param>
		/// <param name="zoneName">Nom de la zone concernée</param>
		/// <param name="delimiterType">Type de délimiteur</param>
		/// <param name="desc">Description de la zone concernée</param>
		/// <param name="layoutRenderingInfo">Information de rendu sur la caisse courante</param>
		public abstract void EndZone(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderElement elm, string zoneName, int delimiterType, ZoneDesc desc, LayoutRenderingInfo layoutRenderingInfo);

		/// <summary>
		/// The host-aware overloads drop the host, context-change and may-render arguments and
		/// forward to the shorter abstract forms.
		/// </summary>
		public int BeginElementRendering(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderElement elm, Core.Render.HostControl hostControl, Core.Render.HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo) {
			return BeginElementRendering(ctx, elm, layoutRenderingInfo);
		}

		public void EndElementRendering(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderElement elm, Core.Render.HostControl hostControl, Core.Render.HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo) {
			EndElementRendering(ctx, elm, layoutRenderingInfo);
		}
		public void BeginSection(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderContainerElement elm, Core.Render.HostControl hostControl, Core.Render.HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo) {
			BeginSection(ctx, elm, layoutRenderingInfo);
		}
		public void EndSection(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderContainerElement elm, Core.Render.HostControl hostControl, Core.Render.HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo) {
			EndSection(ctx, elm, layoutRenderingInfo);
		}
		public void BeginLayout(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderContainerElement elm, Core.Render.HostControl hostControl, Core.Render.HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo) {
			BeginLayout(ctx, elm, layoutRenderingInfo);
		}
		public void EndLayout(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderContainerElement elm, Core.Render.HostControl hostControl, Core.Render.HostContainer parentHostContainer, bool contextChange, bool mayRender, LayoutRenderingInfo layoutRenderingInfo) {
			EndLayout(ctx, elm, layoutRenderingInfo);
		}
	}

	/// <summary>
	/// Manage base layout stack and call the device layout methods.
	/// </summary>
	public class LayoutManager : Core.Render.ILayoutManager {
		/// <summary>
		/// Mirrors the top of _layoutStack, or null when the stack is empty.
		/// </summary>
		private LayoutRenderingInfo _currentLayoutInfo;
		/// <summary>
		/// Restored by PopLayout from _deviceLayoutStack, so after a nested layout ends it points
		/// back at the outer layout's device.
		/// </summary>
		private IDeviceLayout _currentDeviceLayout;
		private readonly UbiStack _deviceLayoutStack = new UbiStack();
		private readonly UbiStack _layoutStack;
		private Core.Render.RenderingContext _ctx;

		public const int TEST_START = 0;
		public const int TEST_END = 1;

		public LayoutManager(Core.Render.RenderingContext ctx) {
			_layoutStack = new UbiStack();
			_ctx = ctx;
		}

		/// <summary>
		/// Place le layout donné en tant le layout courant. Son état le précédent est sauvegardé.
		/// </summary>
		/// <param name="layout"></param>
		public void PushLayout(Baselayout layout) {
			// Builds the key domain for openZone, which is keyed by zone or element names.
			UbiMap.Domain domain = UbiMap.MakeDomain(UbiString.DefaultDomain, UbiString.DefaultDomain, true);

			_currentLayoutInfo = new LayoutRenderingInfo();
			_currentLayoutInfo.layout = layout;
			_currentLayoutInfo.openZone = new UbiOrderedMap.Builder(domain);
			_currentLayoutInfo.zoneName = null;
			_currentLayoutInfo.zoneDesc = null;
			_currentLayoutInfo.tagByNameCount = new UbiHashtable();
			_currentLayoutInfo.tagByTypeCount = new UbiHashtable();
			// Starts at -1 because TestDelimiter increments before use, so the first element
			// tested counts as 0.
			_currentLayoutInfo.tagCount = -1;
			_deviceLayoutStack.Push(_currentDeviceLayout);
			_layoutStack.Push(_currentLayoutInfo);
		}

		/// <summary>
		/// Dépile le layout en cours et récupère le layout précédent.
		/// </summary>
		public void PopLayout() {
			// Throws if the stack is empty; every pop must match an earlier push.
			_layoutStack.Pop();
			_currentDeviceLayout = (IDeviceLayout)_deviceLayoutStack.Pop();
			if (_layoutStack.Count > 0) {
				_currentLayoutInfo = (LayoutRenderingInfo)_layoutStack.Peek();
			} else {
				_currentLayoutInfo = null;
			}
		}

		public void LoadLayout(Baselayout la) {
			PushLayout(la);
		}

		public void UnloadLayout() {
			PopLayout();
		}

		/// <summary>
		/// Retourne la caisse concernée par l'élément donné.
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		/// <param name="elm">Élément à rendre comme début de gros élément</param>
		/// <param name="hostControl"><see cref="Core.Render.HostContainer"/> within which this framework is rendered</param>
		/// <param name="parentHostContainer">Parent <see cref="Core.Render.HostContainer"/> or null</param>
		/// <param name="contextChange">Should be true if between parent and this framework, the component or the event context has changed.</param>
		/// <param name="mayRender">Si <c>true</c>, les composants peuvent être rendus.</param>
		public virtual Baselayout GetLayoutFor(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderContainerElement elm, Core.Render.HostControl hostControl, Core.Render.HostContainer parentHostContainer, bool contextChange, bool mayRender) {
			ValdazaLayout descLayout = (ValdazaLayout)elm.GetLayoutResource(ctx);
			if (descLayout != null) {
				// Compiled on every call, including the second lookup done by EndSection for the
				// same element.
				descLayout.Compile(ctx.CompileContext, false);
				return descLayout.BaseLayout;
			}
			return null;
		}

		public void BeginSection(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderContainerElement elm, Core.Render.HostControl hostControl, Core.Render.HostContainer parentHostContainer, bool contextChange, bool mayRender) {
			// on va obtenir le layout concerné
			Baselayout newLayout = GetLayoutFor(ctx, elm, hostControl, parentHostContainer, contextChange, mayRender);
			if (newLayout != null) {
				// Must come before GetDeviceLayout, which reads the layout type from the newly
				// pushed info.
				LoadLayout(newLayout);
				_currentDeviceLayout = (IDeviceLayout)ctx.RenderEngine.GetDeviceLayout(ctx, _currentLayoutInfo.layout.LayoutType);
				// Remembered so that the element that opened the layout is not also tested as a
				// delimited element inside it.
				_currentLayoutInfo.beginElement = elm;
				_currentDeviceLayout.BeginLayout(ctx, elm, hostControl, parentHostContainer, contextChange, mayRender, _currentLayoutInfo);
			}

			// Also true inside an enclosing layout when this element has none, so the section is
			// reported to the enclosing device layout.
			if (_currentLayoutInfo != null && _currentLayoutInfo.layout != null) {
				_currentDeviceLayout.BeginSection(ctx, elm, hostControl, parentHostContainer, contextChange, mayRender, _currentLayoutInfo);
			}
		}

		public void EndSection(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderContainerElement elm, Core.Render.HostControl hostControl, Core.Render.HostContainer parentHostContainer, bool contextChange, bool mayRender) {
			// on va obtenir le layout concerné
			Baselayout newLayout = GetLayoutFor(ctx, elm, hostControl, parentHostContainer, contextChange, mayRender);
			if (newLayout != null) {
				if (_currentLayoutInfo != null && _currentLayoutInfo.layout != null) {
					// plus aucun élément est rendu, on ferme donc toutes les zones encore ouvertes
					for (int i = 0; i < _currentLayoutInfo.openZone.Count; i++) {
						DelimiterDescriptor desc = (DelimiterDescriptor)_currentLayoutInfo.openZone[i];
						_currentDeviceLayout.EndZone(ctx, elm, desc.ZoneDesc.ZoneName, desc.DelimiterType, desc.ZoneDesc, _currentLayoutInfo);
					}

					_currentDeviceLayout.EndLayout(ctx, elm, hostControl, parentHostContainer, contextChange, mayRender, _currentLayoutInfo);
				}
			}

			if (_currentLayoutInfo != null && _currentLayoutInfo.layout != null) {
				_currentDeviceLayout.EndSection(ctx, elm, hostControl, parentHostContainer, contextChange, mayRender, _currentLayoutInfo);
			}

			// Popped last, after EndSection, so the section end is still reported to the layout
			// being closed.
			if (newLayout != null) {
				UnloadLayout();
			}
		}

		public int BeginElementRendering(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderElement elm, Core.Render.HostControl hostControl, Core.Render.HostContainer parentHostContainer, bool contextChange, bool mayRender) {
			int ret = Baselayout.RET_DEFAULT;

			// on va faire les délimiteurs si un layout est actif.
			if (_currentLayoutInfo != null && _currentLayoutInfo.layout != null) {
				// Reference comparison: only the same object that began the layout is skipped.
				if (elm != _currentLayoutInfo.beginElement) {
					UbiArrayList delim = TestDelimiter(ctx, elm, TEST_START);
					if (delim != null) {
						// The initial empty value is always overwritten before use, because
						// zoneName is read only inside the loop.
						string zoneName = "";
						for (int i = 0; i < delim.Count; i++) {
							DelimiterDescriptor desc = (DelimiterDescriptor)delim[i];
							zoneName = desc.ZoneDesc.ZoneName;
							// A delimiter that is only REGION_END leaves this null, so it opens
							// nothing at the start of an element.
							string zoneNameId = null;
							if ((desc.DelimiterType & Baselayout.DELIMITER_ELEMENT) != 0) {
								// Per-element zones are keyed by the element's own name, so
								// several elements can each have an open zone in the same named
								// zone.
								zoneNameId = elm.GetNameOrId(ctx.EvalContext);
							} else if ((desc.DelimiterType & Baselayout.DELIMITER_REGION_START) != 0) {
								zoneNameId = zoneName;
							}

							if (zoneNameId != null) {
								// zoneName and zoneDesc always hold the last zone opened; earlier
								// zones opened for the same element are only in openZone.
								_currentLayoutInfo.openZone.Add(zoneNameId, desc);
								_currentLayoutInfo.zoneName = zoneName;
								_currentLayoutInfo.zoneDesc = desc.ZoneDesc;
								_currentDeviceLayout.BeginZone(ctx, elm, zoneName, desc.DelimiterType, desc.ZoneDesc, _currentLayoutInfo);
							}
						}
					}
				}

				// rendu de l'élément
				ret = _currentDeviceLayout.BeginElementRendering(ctx, elm, hostControl, parentHostContainer, contextChange, mayRender, _currentLayoutInfo);
			}

			return ret;
		}

		public void EndElementRendering(Core.Render.RenderingContext ctx, CoreElements.ValdazaRenderElement elm, Core.Render.HostControl hostControl, Core.Render.HostContainer parentHostContainer, bool contextChange, bool mayRender) {
			// on va faire les délimiteurs si un layout est actif.
			if (_currentLayoutInfo != null && _currentLayoutInfo.layout != null) {
				_currentDeviceLayout.EndElementRendering(ctx, elm, hostControl, parentHostContainer, contextChange, mayRender, _currentLayoutInfo);

				// The same skip as in BeginElementRendering, so the begin element neither opens
				// nor closes a zone.
				if (elm != _currentLayoutInfo.beginElement) {
					// on ne se lasse pas de ce test car :
					// - cela évite que l'élément représentant le begin soit traité ici
					// - le test sur l'élément de fin, gérer en boucle
					string zoneName = "";
					Compiler.ProgEvalContext evalCtx = ctx.EvalContext;
					string eltName = elm.GetNameOrId(evalCtx);
					// TestDelimiter never returns null, so no check is needed here.
					UbiArrayList delim = TestDelimiter(ctx, elm, TEST_END);
					for (int i = 0; i < delim.Count; i++) {
						DelimiterDescriptor desc = (DelimiterDescriptor)delim[i];
						zoneName = desc.ZoneDesc.ZoneName;
						if ((desc.DelimiterType & Baselayout.DELIMITER_REGION_END) != 0) {
							_currentDeviceLayout.EndZone(ctx, elm, zoneName, desc.DelimiterType, desc.ZoneDesc, _currentLayoutInfo);
							// Region zones are keyed by zone name here, matching the key used when
							// REGION_START opened them.
							_currentLayoutInfo.openZone.Remove(zoneName);
							_currentLayoutInfo.zoneName = null;
							_currentLayoutInfo.zoneDesc = null;
						}

						if ((desc.DelimiterType & Baselayout.DELIMITER_ELEMENT) != 0 && eltName != null) {
							_currentDeviceLayout.EndZone(ctx, elm, zoneName, desc.DelimiterType, desc.ZoneDesc, _currentLayoutInfo);
							// Per-element zones are keyed by element name, matching the key used
							// when they were opened.
							_currentLayoutInfo.openZone.Remove(eltName);
							_currentLayoutInfo.zoneName = null;
							_currentLayoutInfo.zoneDesc = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Retourne la liste des délimiteurs à appliquer
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		/// <param name="elm">Élément à rendre comme début de gros élément</param>
		/// <param name="mode">Si <c>0</c> ajoute à la liste les caisses concernées par l'élément donné.</param>
		public UbiArrayList TestDelimiter(Core.Render.RenderingContext ctx, CoreElements.ValdazaElement elm, int mode) {
			// Always a new list, possibly empty, never null.
			UbiArrayList ret = new UbiArrayList();
			string elmType = elm.BaseType;
			string elmName = elm.GetNameOrId(ctx.EvalContext);

			// Counts are read before the increment, so in end mode they hold the count already
			// stored by the start of that element.
			object largeTypeCount = _currentLayoutInfo.tagByTypeCount[elmType];
			object largeNameCount = _currentLayoutInfo.tagByNameCount[elmName];

			if (mode == TEST_START) {
				// Only the start test advances the counters; the end test reuses them and adds one
				// in the static overload.
				_currentLayoutInfo.tagCount++;

				if (largeTypeCount == null) {
					// The first occurrence of a type or name counts as 0, in the same way tagCount
					// starts at -1.
					largeTypeCount = UbiInteger.Box(0);
				} else {
					largeTypeCount = UbiInteger.Box(UbiInteger.Unbox(largeTypeCount) + 1);
				}

				_currentLayoutInfo.tagByTypeCount[elmType] = largeTypeCount;

				if (largeNameCount == null) {
					largeNameCount = UbiInteger.Box(0);
				} else {
					largeNameCount = UbiInteger.Box(UbiInteger.Unbox(largeNameCount) + 1);
				}

				// A null name is stored under a null key here, before it is turned into "" for the
				// id lookup below.
				_currentLayoutInfo.tagByNameCount[elmName] = largeNameCount;
			}

			if (elmName == null) {
				elmName = "";
			}

			UbiArrayList candidate = null;
			int bigCount = _currentLayoutInfo.tagCount;

			// Only reached in end mode for an element never seen at start; the value is then
			// treated as count 0.
			if (largeTypeCount == null) {
				largeTypeCount = 0;
			}
			if (largeNameCount == null) {
				largeNameCount = 0;
			}

			int typeCount = UbiInteger.Unbox(largeTypeCount);
			int nameCount = UbiInteger.Unbox(largeNameCount);

			// The three candidate lists are tested in order: all elements, then by type, then by
			// name, which sets the order zones open.
			candidate = _currentLayoutInfo.layout.ElementsAll;
			if (candidate != null) {
				TestDelimiter(ctx, candidate, ret, bigCount, mode);
			}

			candidate = _currentLayoutInfo.layout.GetElementsByType(elmType);
			if (candidate != null) {
				TestDelimiter(ctx, candidate, ret, typeCount, mode);
			}

			candidate = _currentLayoutInfo.layout.GetElementsById(elmName);
			if (candidate != null) {
				TestDelimiter(ctx, candidate, ret, nameCount, mode);
			}

			return ret;
		}

		/// <summary>
		/// Retourne la liste des délimiteurs à appliquer
		/// </summary>
		/// <param name="ctx">Contexte de compilation dans lequel l'élément est compilé</param>
		/// <param name="candidate">Target delimiters</param>
		/// <param name="result">Eligitble delimiters</param>
		/// <param name="currentCount">Element to check the delimiters with</param>
		/// <param name="mode">Testing mode</param>
		internal static void TestDelimiter(Core.Render.RenderingContext ctx, UbiArrayList candidate, UbiArrayList result, int currentCount, int mode) {
			if (mode == TEST_END) {
				currentCount++;
			}

			for (int i = 0; i < candidate.Count; i++) {
				DelimiterDescriptor desc = (DelimiterDescriptor)candidate[i];
				// A TagCount of 1 matches every occurrence at both start and end.
				if (currentCount % desc.TagCount == 0) {
					result.Add(desc);
				}
			}
		}
	}

	/// <summary>
	/// Description du rendu actuel dans une layout
	/// </summary>
	public class LayoutRenderingInfo {
		/// <summary>
		/// Public mutable state shared with the device layouts, which receive this object on every
		/// call.
		/// </summary>
		public Baselayout layout;
		public CoreElements.ValdazaRenderContainerElement beginElement;
		public UbiOrderedMap.Builder openZone;
		public string zoneName;
		public ZoneDesc zoneDesc;
		public Object extLayoutInfo;
		public UbiHashtable tagByNameCount;
		public UbiHashtable tagByTypeCount;
		public int tagCount;
	}
}
