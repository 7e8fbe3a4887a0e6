/*
 * Defines the common base for layout elements, which form a tree that is walked recursively for
 * hit-testing, selection updates, selection reset and renumbering. Each walk enumerates the
 * children and casts every one to this type. Hit-testing passes one HitResult from child to child
 * and stops early once a child reports an exact match. Selection passes an integer mode the same
 * way and stops when a child returns 3. The nested Factory declares the shared style and
 * background properties and is abstract, refusing to create objects, so concrete subclasses supply
 * their own factories.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using Sage.Shared.Core;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Desktop.Design;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.CoreEnums;

using Valdaza.Kernel.Tags.Enum;

namespace Valdaza.Kernel.Tags.LayoutV2 {
	/// <summary>
	/// Abstract base for layout elements that take part in hit-testing, selection and renumbering.
	/// Children are walked as ValdazaLayoutDesc, so every child must derive from this class or the
	/// casts throw.
	/// </summary>
	public class ValdazaLayoutDesc : ValdazaElement {

		/// <summary>
		/// Label for each hit code, indexed by the HIT_* value: the 15 entries line up with codes 0
		/// through 14, so HIT_CODE_ST[HIT_TABLE_BOUNDARY_NE] is "t NE". A new hit code needs a
		/// matching entry at the same position.
		/// </summary>
		public static readonly string[] HIT_CODE_ST = { "none", "cell", "cellbweast", "cellbeast",
				"rowbnorth", "rowbsouth",
				"t N", "t S", "t E", "t W",
				"t NE", "t NW", "t SE", "t SW", "table"
		};

		/// <summary>
		/// Resize mode codes 0 through 3. ResizeMode further down is a plain int, and nothing in
		/// this class checks it against these values.
		/// </summary>
		public const int RESIZE_NONE = 0;
		public const int RESIZE_AUTO = 1;
		public const int RESIZE_FIX_PC = 2;
		public const int RESIZE_FIX_ABS = 3;

		/// <summary>
		/// Hit codes stored in HitResult.hitCode. A fresh result starts at HIT_NONE, so a walk in
		/// which no child changes the result returns 0.
		/// </summary>
		public const int HIT_NONE = 0;
		public const int HIT_CELL = 1;
		public const int HIT_CELL_BOUNDARY_WEAST = 2;
		public const int HIT_CELL_BOUNDARY_EAST = 3;
		public const int HIT_ROW_BOUNDARY_NORTH = 4;
		public const int HIT_ROW_BOUNDARY_SOUTH = 5;
		public const int HIT_TABLE_BOUNDARY_NORTH = 6;
		public const int HIT_TABLE_BOUNDARY_SOUTH = 7;
		public const int HIT_TABLE_BOUNDARY_EAST = 8;
		public const int HIT_TABLE_BOUNDARY_WEAST = 9;
		public const int HIT_TABLE_BOUNDARY_NE = 10;
		public const int HIT_TABLE_BOUNDARY_NW = 11;
		public const int HIT_TABLE_BOUNDARY_SE = 12;
		public const int HIT_TABLE_BOUNDARY_SW = 13;
		public const int HIT_TABLE = 14;

		// hit test limit modes
		public const int HIT_TEST_LIMIT_TO_DEFAULT = 0;
		/// <summary>
		/// Apart from the default 0, these are distinct powers of two (1, 2, 4, 8), so several can
		/// be combined into one mode value. The base walk reads none of them and passes mode to
		/// every child unchanged.
		/// </summary>
		public const int HIT_TEST_LIMIT_TO_BOUNDARY = 1;
		public const int HIT_TEST_RETURN_ONLY_CELL = 2;
		public const int HIT_TEST_MEDIUM_TOLERANCE = 4;
		public const int HIT_TEST_MAX_TOLERANCE = 8;

		/// <summary>
		/// Mutable result carried through a hit-test walk. Each element receives the current result
		/// and returns it or a replacement. Setting exactMatch stops the loop at every level that
		/// uses the base walk.
		/// </summary>
		public class HitResult {
			// The hit codes under the names the cells give them.
			public const int INSIDE_BOX = HIT_CELL;
			public const int CELL_LEFT = HIT_CELL_BOUNDARY_WEAST;
			public const int CELL_RIGHT = HIT_CELL_BOUNDARY_EAST;
			public const int CELL_TOP = HIT_ROW_BOUNDARY_NORTH;
			public const int CELL_BOTTOM = HIT_ROW_BOUNDARY_SOUTH;
			public const int TABLE_TOP = HIT_TABLE_BOUNDARY_NORTH;
			public const int TABLE_BOTTOM = HIT_TABLE_BOUNDARY_SOUTH;
			public const int TABLE_RIGHT = HIT_TABLE_BOUNDARY_EAST;
			public const int TABLE_LEFT = HIT_TABLE_BOUNDARY_WEAST;
			public const int TABLE_RIGHT_UP = HIT_TABLE_BOUNDARY_NE;
			public const int TABLE_LEFT_UP = HIT_TABLE_BOUNDARY_NW;
			public const int TABLE_RIGHT_DOWN = HIT_TABLE_BOUNDARY_SE;
			public const int TABLE_LEFT_DOWN = HIT_TABLE_BOUNDARY_SW;
			public const int EMPTY_TABLE = HIT_TABLE;

			public int hitCode;
			public int hitLevel;
			/// <summary>
			/// Starts at Double.MaxValue in the four-argument HitTestPoint, so any real distance is
			/// smaller than the initial value.
			/// </summary>
			public double hitDist;
			public bool exactMatch;
			public ValdazaLayoutDesc hitObject;
		}

		/// <summary>
		/// Shared factory for this abstract base. Each subclass declares its own FACTORY of its own
		/// Factory type, hiding this one.
		/// </summary>
		public static ValdazaLayoutDesc.Factory FACTORY = new ValdazaLayoutDesc.Factory("ValdazaLayoutDesc", "layoutDesc", "valdaza-layout", typeof(ValdazaLayoutDesc));
		/// <summary>
		/// Declares the property definitions common to all layout elements. Each subclass factory
		/// runs this constructor first and then adds its own properties.
		/// </summary>
		[GlobalizedObject(typeof(ValdazaLayoutStringsBase))]
		public new class Factory : ValdazaElement.Factory {		
			// property definitions
			public readonly UbiValdazaProperty ZoneNameProperty;
			public readonly UbiValdazaProperty StyleProperty;
			public readonly UbiValdazaProperty ClassProperty;
			public readonly UbiValdazaProperty BgColorProperty;
			public readonly UbiValdazaProperty BorderColorProperty;
			public readonly UbiValdazaProperty BorderColorDarkProperty;
			public readonly UbiValdazaProperty BorderColorLightProperty;
			public readonly UbiValdazaProperty BackgroundProperty;
			public readonly UbiValdazaProperty BackGroundPositionProperty;
			public readonly UbiValdazaProperty BackGroundRepeatProperty;
			public readonly UbiValdazaProperty CompactLayoutProperty;

			/// <summary>
			/// Matches CreateObject below, which throws instead of building an instance.
			/// </summary>
			public override bool IsAbstract { get { return true; } }
			public override bool IsEditEnabled { get { return false; } }
		
			/// <summary>
			/// Each property is built from this factory, a name, a second name and a value domain.
			/// The names match except bgColor/bgcolor and the two background entries, whose second
			/// names are hyphenated.
			/// </summary>
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) :
				base(name, valdazaTagName, valdazaTagPrefix, tp) {

				ZoneNameProperty = new UbiValdazaProperty(this, "zoneName", "zoneName", UbiString.DefaultDomain);
				StyleProperty = new UbiValdazaProperty(this, "style", "style", UbiString.DefaultDomain);
				ClassProperty = new UbiValdazaProperty(this, "class", "class", UbiString.DefaultDomain);
				BgColorProperty = new UbiValdazaProperty(this, "bgColor", "bgcolor", UbiString.DefaultDomain);
				BorderColorProperty = new UbiValdazaProperty(this, "borderColor", "borderColor", UbiString.DefaultDomain);
				BorderColorDarkProperty = new UbiValdazaProperty(this, "borderColorDark", "borderColorDark", UbiString.DefaultDomain);
				BorderColorLightProperty = new UbiValdazaProperty(this, "borderColorLight", "borderColorLight", UbiString.DefaultDomain);
				BackgroundProperty = new UbiValdazaProperty(this, "background", "background", UbiString.DefaultDomain);
				// The two enum properties take their domain from the enum type through MakeDomain.
				// The others use the string domain, except CompactLayout, which is boolean.
				BackGroundPositionProperty = new UbiValdazaProperty(this, "backGroundPosition", "background-position", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaBackgroundPositionEnum), true));
				BackGroundRepeatProperty = new UbiValdazaProperty(this, "backGroundRepeat", "background-repeat", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaBackgroundRepeatEnum), true));
				CompactLayoutProperty = new UbiValdazaProperty(this, "compactLayout", "compactLayout", UbiBoolean.DefaultDomain);

			}

			/// <summary>
			/// Always throws, so this base class cannot be created through its factory. Concrete
			/// elements come from subclass factories that override this method.
			/// </summary>
			public override UbiSerializableObject CreateObject(object parent) {
				throw new UbiException(" class");
			}

		}

		/// <summary>
		/// Two coordinate pairs exposed through X1, Y1, X2 and Y2. Because the fields are internal,
		/// other classes in this assembly can also set them directly.
		/// </summary>
		internal int _x1;
		internal int _y1;
		internal int _x2;
		internal int _y2;
		/// <summary>
		/// This class never writes it, so it stays 0 unless a subclass sets it. ValdazaLayoutRow
		/// sets it to the row index during Renumber.
		/// </summary>
		internal int _childIndex;

		/// <summary>
		/// Getter only, so outside code cannot change it. ReadOnly and Browsable(false) also keep
		/// it out of the property grid.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(false)]
		public int ChildIndex {
			get { return _childIndex; }
		}

		/// <summary>
		/// Hidden from the property grid like ChildIndex, but unlike ChildIndex it can be set from
		/// code.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(false)]
		public int X1 {
			get { return _x1; }
			set { _x1 = value; }
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public int Y1 {
			get { return _y1; }
			set { _y1 = value; }
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public int X2 {
			get { return _x2; }
			set { _x2 = value; }
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public int Y2 {
			get { return _y2; }
			set { _y2 = value; }
		}

		/// <summary>
		/// Starts a new walk with an empty result (no object, exactMatch false) and levelAct set to
		/// -1.
		/// </summary>
		public virtual ValdazaLayoutDesc.HitResult HitTestPoint(int mx, int my, int borderLevel, int mode) {
			ValdazaLayoutDesc.HitResult result = new ValdazaLayoutDesc.HitResult();
			result.hitCode = ValdazaLayoutDesc.HIT_NONE;
			result.hitDist = Double.MaxValue;
			result.hitLevel = -1;
			result.hitObject = null;

			return HitTestPoint(mx, my, borderLevel, -1, mode, result);
		}

		/// <summary>
		/// Default walk for containers. The result returned by each child becomes the input to the
		/// next, so the best hit found so far accumulates across siblings. Siblings after the first
		/// exact match are not tested. With no children, the incoming result comes back unchanged.
		/// </summary>
		public virtual ValdazaLayoutDesc.HitResult HitTestPoint(int mx, int my, int borderLevel, int levelAct, int mode, ValdazaLayoutDesc.HitResult result) {
			IEnumerator childE = GetChildrenEnumerator();

			while (childE.MoveNext()) {
				result = ((ValdazaLayoutDesc)childE.Current).HitTestPoint(mx, my, borderLevel, levelAct, mode, result);

				if (result.exactMatch)
					break;
			}

			return result;
		}

		/// <summary>
		/// Begins a selection pass with mode 0.
		/// </summary>
		public virtual int UpdateSelection(ValdazaLayoutDesc start, ValdazaLayoutDesc end) {
			return UpdateSelection(start, end, 0);
		}

		/// <summary>
		/// Passes mode through the children in order: each child's return value is what the next
		/// child receives. The loop stops as soon as a child returns 3, and that value is returned
		/// to the caller. With no children the incoming mode is returned as is, so
		/// UpdateSelection(a, b) on an empty element returns 0.
		/// </summary>
		public virtual int UpdateSelection(ValdazaLayoutDesc start, ValdazaLayoutDesc end, int mode) {
			IEnumerator childE = GetChildrenEnumerator();

			while (childE.MoveNext()) {
				mode = ((ValdazaLayoutDesc)childE.Current).UpdateSelection(start, end, mode);

				if (mode == 3)
					break;
			}

			return mode;
		}

		/// <summary>
		/// Recurses into every child. Unlike the other walks, it never stops early.
		/// </summary>
		public virtual void ResetSelection() {
			IEnumerator childE = GetChildrenEnumerator();

			while (childE.MoveNext())
				((ValdazaLayoutDesc)childE.Current).ResetSelection();
		}

		/// <summary>
		/// Renumbers from row 0, column 0. The base does nothing, so only overriding types such as
		/// ValdazaLayoutRow assign indices.
		/// </summary>
		public virtual void Renumber() {
			Renumber(0, 0);
		}

		public virtual void Renumber(int rowIndex, int colIndex) {

		}

		[ReadOnly(true)]
		[Browsable(false)]
		public override String ResourceType {
			get { return ValdazaResourceStrings.LAYOUT_RESOURCE; }
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public int ResizeMode { get; set; }

		[ReadOnly(true)]
		[Browsable(false)]
		public override bool IsElementEditable { get { return true; } }

		/// <summary>
		/// The factory is passed in explicitly so each subclass supplies its own static FACTORY.
		/// </summary>
		public ValdazaLayoutDesc(ValdazaLayoutDesc.Factory factory, object parent)
			:
			base(factory, parent) {
		}
		
		// property definion
		public String ZoneName { get; set; }
		/// <summary>
		/// Each Get method returns its property as stored, so an unset property yields null.
		/// </summary>
		public String GetZoneName( ) {
			return ZoneName;
		}
    
		[Category("Format")]
		public String Style { get; set; }
		public String GetStyle( ) {
			return Style;
		}
    
		public String Class { get; set; }
		public String GetClass( ) {
			return Class;
		}
    
		/// <summary>
		/// Colors are kept as strings. UbiColorEditor only supplies the property-grid editor, and
		/// nothing here validates the text.
		/// </summary>
		[Category("Format")]
		[Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
		public String BgColor { get; set; }
		public String GetBgColor( ) {
			return BgColor;
		}
    
		[Category("TableLook")]
		[Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
		public String BorderColor { get; set; }
		public String GetBorderColor( ) {
			return BorderColor;
		}
    
		[Category("TableLook")]
		[Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
		public String BorderColorDark { get; set; }
		public String GetBorderColorDark( ) {
			return BorderColorDark;
		}
    
		[Category("TableLook")]
		[Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
		public String BorderColorLight { get; set; }
		public String GetBorderColorLight( ) {
			return BorderColorLight;
		}
    
		[Category("Layout")]
		[Editor(typeof(UbiFileEditor), typeof(UITypeEditor))]
		public String Background { get; set; }
		public String GetBackground( ) {
			return Background;
		}
    
		/// <summary>
		/// Nullable, so null means not set, distinct from any enum value.
		/// </summary>
		[Category("Layout")]
		[TypeConverter(typeof(UbiNullEnumConverter))]
		public ValdazaBackgroundPositionEnum? BackGroundPosition { get; set; }
    
		[Category("Layout")]
		[TypeConverter(typeof(UbiNullEnumConverter))]
		public ValdazaBackgroundRepeatEnum? BackGroundRepeat { get; set; }
    
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("Layout")]
		[TypeConverter(typeof(UbiBooleanConverter))]
		public Object CompactLayout { get; set; }
		/// <summary>
		/// An unset value counts as true. Null returns true, and any other value is unboxed, so
		/// storing false is what yields false.
		/// </summary>
		public bool GetCompactLayout() {
		    if (CompactLayout == null) return true;
			return UbiBoolean.Unbox(CompactLayout);
		}
		

		// property initialization
		protected override void CompileExpression(ProgCompileContext compileContext) {

			base.CompileExpression(compileContext);
		}
		
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
			return base.PropagateOperationToExpression(operation, parameter);
		}
	}
}
