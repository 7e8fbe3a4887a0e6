namespace Valdaza.Kernel.Tags.LayoutV2
{
	/// <summary>
	/// Every name is a static readonly field, not a const, so other assemblies read the value when
	/// they run instead of copying it in when they compile. Changing a value therefore takes effect
	/// without rebuilding the callers, but the field cannot be used where C# needs a constant, such
	/// as a switch case label or an attribute argument. Several fields share one string, and code
	/// may compare against either field interchangeably. ATTR_ZONE_NAME and ATTR_TAG_ZONE_NAME are
	/// both "zoneName". ATTR_TYPE and TARGET_TYPE_TYPE are both "type". ATTR_BGCOLOR and
	/// PARAM_BGCOLOR are both "bgcolor". ATTR_BORDER, ATTR_HEIGHT and ATTR_WIDTH equal
	/// PARAM_BORDER, PARAM_HEIGHT and PARAM_WIDTH. Editing one of a pair splits names that
	/// currently match, so change both or neither. ATTR_NOWRAP is "nowrap", the same spelling
	/// ValdazaColumn uses for its noWrap tag attribute. The five LAYOUT_* identifiers name the layout
	/// renderers. TARGET_TYPE_* are the accepted values of the type attribute, not attribute names.
	/// </summary>
	public class LayoutStrings
	{
		/// <summary>
		/// Représente le préfixe d'une ressource de type layout
		/// </summary>
		public static readonly string LAYOUT_RESOURCE_PREFIX = "valdaza-layout:";
		/// <summary>
		/// Représente la valeur du resourceType pour une layout.
		/// </summary>
		public static readonly string RESOURCE_TYPE_LAYOUT = "layout";
		
		/// <summary>
		/// Représente le namespace des classes layout.
		/// </summary>
		public static readonly string LAYOUT_namespace = "Valdaza.Kernel.Tags.LayoutV2";
		/// <summary>
		/// Représente le tag valdaza.
		/// </summary>
		public static readonly string VALDAZA = "valdaza";
		/// <summary>
		/// Représente le prefix des classes layout.
		/// </summary>
		public static readonly string LAYOUT_PACKAGE_PREFIX = "";

		// identifiants de renderers de layout

		/// <summary>
		/// Représente l'identifiant de la layout par défaut
		/// </summary>
		public static readonly string LAYOUT_DEFAULT = "DefaultLayout";

		/// <summary>
		/// Représente l'identifiant de la layout par grille.
		/// </summary>
		public static readonly string LAYOUT_GRID =  "GridLayout";

		/// <summary>
		/// Représente l'identifiant de la layout XY.
		/// </summary>
		public static readonly string LAYOUT_XY = "XYLayout";

		/// <summary>
		/// Représente l'identifiant de la layout tableau.
		/// </summary>
		public static readonly string LAYOUT_ARRAY = "ArrayLayout";

		/// <summary>
		/// Représente l'identifiant de la layout tableau avec n lignes et p colonnes.
		/// </summary>
		public static readonly string LAYOUT_REGION = "RegionLayout";
		
		// représente les attributs d'une layout

		/// <summary>
		/// Représente le nom de l'attribut <code>zoneName</code>
		/// </summary>
		public static readonly string ATTR_ZONE_NAME = "zoneName";

		/// <summary>
		/// Représente le nom du paramètre à passer à <code>setParameter</code>.
		/// </summary>
		public static readonly string ATTR_PARAM_NAME = "paramName";

		/// <summary>
		/// Représente la valeur du param.
		/// </summary>
		public static readonly string ATTR_PARAM_VALUE = "paramValue";

		/// <summary>
		/// Représente la valeur de l'attribut <code>startTagRef</code>
		/// </summary>
		public static readonly string ATTR_START_TAG_REF = "startTagRef";

		/// <summary>
		/// Représente le type de la référence sur la balise de début de layout.
		/// </summary>
		public static readonly string ATTR_START_TAG_TYPE = "startTagType";

		/// <summary>
		/// Représente le nombre d'occurence possible de la balise de début de layout.
		/// </summary>
		public static readonly string ATTR_START_TAG_COUNT = "startTagCount";

		/// <summary>
		/// Représente la valeur de l'attribut <code>endTagRef</code>
		/// </summary>
		public static readonly string ATTR_END_TAG_REF = "endTagRef";

		/// <summary>
		/// Représente le type de la référence sur la balise de fin de layout.
		/// </summary>
		public static readonly string ATTR_END_TAG_TYPE = "endTagType";

		/// <summary>
		/// Représente le nombre d'occurence possible de la balise de fin de layout.
		/// </summary>
		public static readonly string ATTR_END_TAG_COUNT = "endTagCount";

		/// <summary>
		/// Représente la valeur de l'attribut <code>tagRef</code>
		/// </summary>
		public static readonly string ATTR_TAG_REF = "tagRef";

		/// <summary>
		/// Représente le type de la référence sur la balise de la zone.
		/// </summary>
		public static readonly string ATTR_TAG_TYPE = "tagType";

		/// <summary>
		/// Représente le nombre d'occurence possible de la balise de la zone.
		/// </summary>
		public static readonly string ATTR_TAG_COUNT = "tagCount";

		/// <summary>
		/// Représente le nom d'une zone de layout
		/// </summary>
		public static readonly string ATTR_TAG_ZONE_NAME = "zoneName";

		/// <summary>
		/// Représente le nom de l'attribut <code>action</code>
		/// </summary>
		public static readonly string ATTR_ACTION = "action";

		// représente les attributs de layout primitives d'une table
		/// <summary>
		/// Représente le nom de l'attribut <code>type</code>
		/// </summary>
		public static readonly string ATTR_TYPE = "type";
		/// <summary>
		/// Représente le nom de l'attribut <code>cellpadding</code>
		/// </summary>
		public static readonly string ATTR_CELLPADDING = "cellpadding";
		/// <summary>
		/// Représente le nom de l'attribut <code>cellspacing</code>
		/// </summary>
		public static readonly string ATTR_CELLSPACING = "cellspacing";
		/// <summary>
		/// Représente le nom de l'attribut <code>class</code>
		/// </summary>
		public static readonly string ATTR_CLASS = "class";
		/// <summary>
		/// Représente le nom de l'attribut <code>background</code>
		/// </summary>
		public static readonly string ATTR_BACKGROUND = "background";
		/// <summary>
		/// Représente le nom de l'attribut <code>image</code>
		/// </summary>
		public static readonly string ATTR_IMAGE = "image";
		/// <summary>
		/// Représente le nom de l'attribut <code>border-color</code>
		/// </summary>
		public static readonly string ATTR_BORDERCOLOR = "border-color";
		/// <summary>
		/// Représente le nom de l'attribut <code>borderDarkColor</code>
		/// </summary>
		public static readonly string ATTR_BORDERCOLORDARK = "borderDarkColor";
		/// <summary>
		/// Représente le nom de l'attribut <code>borderLightColor</code>
		/// </summary>
		public static readonly string ATTR_BORDERCOLORLIGHT = "borderLightColor";
		/// <summary>
		/// Représente le nom de l'attribut <code>nowrap</code>
		/// </summary>
		public static readonly string ATTR_NOWRAP = "nowrap";
		/// <summary>
		/// Représente le nom de l'attribut <code>pos</code>
		/// </summary>
		public static readonly string ATTR_POS = "pos";
		/// <summary>
		/// Représente le nom de l'attribut <code>x</code>
		/// </summary>
		public static readonly string ATTR_X = "x";
		/// <summary>
		/// Représente le nom de l'attribut <code>y</code>
		/// </summary>
		public static readonly string ATTR_Y = "y";
		/// <summary>
		/// Représente le nom de l'attribut <code>z</code>
		/// </summary>
		public static readonly string ATTR_Z = "z";
		/// <summary>
		/// Représente le nom de l'attribut <code>w</code>
		/// </summary>
		public static readonly string ATTR_W = "w";
		/// <summary>
		/// Représente le nom de l'attribut <code>h</code>
		/// </summary>
		public static readonly string ATTR_H = "h";
		/// <summary>
		/// Représente le nom de l'attribut <code>mode</code>
		/// </summary>
		public static readonly string ATTR_MODE = "mode";
		/// <summary>
		/// Représente le nom de l'attribut <code>width</code>
		/// </summary>
		public static readonly string ATTR_WIDTH = "width";
		/// <summary>
		/// Représente le nom de l'attribut <code>height</code>
		/// </summary>
		public static readonly string ATTR_HEIGHT = "height";
		/// <summary>
		/// Représente le nom de l'attribut <code>border</code>
		/// </summary>
		public static readonly string ATTR_BORDER = "border";
		/// <summary>
		/// Représente le nom de l'attribut <code>style</code>
		/// </summary>
		public static readonly string ATTR_STYLE = "style";
		/// <summary>
		/// Représente le nom de l'attribut <code>rowspan</code>
		/// </summary>
		public static readonly string ATTR_ROWSPAN = "rowspan";
		/// <summary>
		/// Représente le nom de l'attribut <code>colspan</code>
		/// </summary>
		public static readonly string ATTR_COLSPAN = "colspan";
		/// <summary>
		/// Représente le nom de l'attribut <code>valign</code>
		/// </summary>
		public static readonly string ATTR_VALIGN = "valign";
		/// <summary>
		/// Représente le nom de l'attribut <code>text</code>
		/// </summary>
		public static readonly string ATTR_TEXT = "text";
		/// <summary>
		/// Représente le nom de l'attribut <code>scroll</code>
		/// </summary>
		public static readonly string ATTR_SCROLL = "scroll";

		/// <summary>
		/// Représente le nom de l'attribut <code>forceBorder</code>
		/// </summary>
		public static readonly string ATTR_FORCEBORDER = "forceBorder";

		/// <summary>
		/// Représente le nom de l'attribut <code>borderLevel</code>
		/// </summary>
		public static readonly string ATTR_BORDERLEVEL = "borderLevel";

		/// <summary>
        /// Représente le nom de l'attrbut <code>valdazaEditGroup</code>
		/// </summary>
		public static readonly string ATTR_VALDAZA_EDIT_GROUP = "valdazaEditGroup";

		/// <summary>
        /// Représente le nom de l'attribut <code>valdazaEditImage</code>
		/// </summary>
		public static readonly string ATTR_VALDAZA_EDIT_IMAGE = "valdazaEditImage";

		/// <summary>
        /// Représente le nom de l'attribut <code>valdazaEditParentElement</code>
		/// </summary>
		public static readonly string ATTR_VALDAZA_EDIT_PARENT_ELEMENT = "valdazaEditParentElement";

		/// <summary>
        /// Représente le nom de l'attribut <code>align</code>
		/// </summary>
		public static readonly string ATTR_ALIGN = "align";

		/// <summary>
        /// Représente le nom de l'attribut <code>bgcolor</code>
		/// </summary>
		public static readonly string ATTR_BGCOLOR = "bgcolor";

		/// <summary>
        /// Représente le nom du paramètre <code>bgcolor</code>
		/// </summary>
		public static readonly string PARAM_BGCOLOR = "bgcolor";

		/// <summary>
        /// Représente le nom de l'attribut <code>zIndex</code>
		/// </summary>
		public static readonly string ATTR_ZINDEX = "zIndex";

		/// <summary>
        /// Représente le nom de l'attribut <code>stretch</code>
		/// </summary>
		public static readonly string ATTR_STRETCH = "stretch";


		/// <summary>
        /// Représente la valeur de l'attribut <code>type</code>
		/// </summary>
		public static readonly string TARGET_TYPE_ID = "id";

		/// <summary>
        /// Représente la valeur de l'attribut <code>type</code>
		/// </summary>
		public static readonly string TARGET_TYPE_NAME = "name";

		/// <summary>
        /// Représente la valeur de l'attribut <code>type</code>
		/// </summary>
		public static readonly string TARGET_TYPE_TYPE = "type";

		/// <summary>
        /// Représente la valeur de l'attribut <code>type</code>
		/// </summary>
		public static readonly string TARGET_TYPE_ALL = "all";


		// paramètres du tag <valdaza:param>
		/// <summary>
        /// Représente le paramètre de la taille de la border, en relation avec <code>UbiLayoutCtrl</code>
		/// </summary>
		public static readonly string PARAM_BORDER = "border";

		/// <summary>
        /// Représente le paramètre de la hauteur, en relation avec <code>UbiLayoutCtrl</code>
		/// </summary>
		public static readonly string PARAM_HEIGHT = "height";

		/// <summary>
        /// Représente le paramètre de la largeur, en relation avec <code>UbiLayoutCtrl</code>
		/// </summary>
		public static readonly string PARAM_WIDTH = "width";

		/// <summary>
        /// Représente le paramètre d'une layout de type table, indiquant le nombre de lignes en relation avec <code>UbiLayoutCtrl</code>
		/// </summary>
		public static readonly string PARAM_NUM_ROWS = "numRows";

		/// <summary>
        /// Représente le paramètre d'une layout de type table, indiquant le nombre de colonnes en relation avec <code>UbiLayoutCtrl</code>
		/// </summary>
		public static readonly string PARAM_NUM_COLS = "numCols";
	}
}
