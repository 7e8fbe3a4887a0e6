/*
 * Defines the abstract base for renderable elements. A nested Factory registers a property
 * descriptor for each render attribute, and the element keeps each attribute as a stored object
 * that starts as parsed text and is replaced by a compiled value in CompileExpression.
 * Designer-facing string properties round-trip through Format and ValdazaElement.Parse. The Get
 * methods that take a ProgEvalContext evaluate the stored value at run time into a string, int,
 * boolean or enum. CompileExpression and PropagateOperationToExpression walk the same twenty
 * fields after the base class handles its own. Render and refresh calls hand this element to a
 * DeviceElement when one is supplied, and otherwise report Ok or return the element unchanged.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using Sage.Common.Tools;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.CoreElements;
using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;


namespace Valdaza.Kernel.Core.CoreElements
{
	public abstract class ValdazaRenderElement : ValdazaConditionalElement
	{
		/// <summary>
		/// Shared factory for this type, built with an empty tag name and prefix. Because its
		/// CreateObject throws, it cannot produce instances itself; concrete subclasses supply
		/// their own factories.
		/// </summary>
		public static Factory FACTORY =
			new Factory(
				"ValdazaRenderElement",
				"",
				"",
				typeof(ValdazaRenderElement)
			 );
		 

		/// <summary>
		/// Declares the property descriptors for every render attribute. Subclass factories inherit
		/// them by deriving from this class and calling its constructor.
		/// </summary>
		[GlobalizedObject("Valdaza.Kernel.Core.Render.RenderLocalizedStringsBase")]
		public class Factory : ValdazaConditionalElement.Factory
		{
			/// <summary>
			/// Readonly descriptors, each assigned exactly once in the constructor below. There are
			/// twenty-four in all: twenty for the expression-backed fields and four for the boolean
			/// or enum auto-properties.
			/// </summary>
			public readonly UbiValdazaProperty LeftProperty;
			public readonly UbiValdazaProperty TopProperty;
			public readonly UbiValdazaProperty ZIndexProperty;
			public readonly UbiValdazaProperty PositionProperty;
			public readonly UbiValdazaProperty WidthProperty;
			public readonly UbiValdazaProperty HeightProperty;
			public readonly UbiValdazaProperty StyleProperty;
			public readonly UbiValdazaProperty ClassProperty;
			public readonly UbiValdazaProperty CssStyleProperty;
			public readonly UbiValdazaProperty CssClassProperty;
			public readonly UbiValdazaProperty AlignProperty;
			public readonly UbiValdazaProperty VAlignProperty;
			public readonly UbiValdazaProperty TabIndexProperty;
			public readonly UbiValdazaProperty DisabledProperty;
			public readonly UbiValdazaProperty BgColorProperty;
			public readonly UbiValdazaProperty VisibleProperty;
			public readonly UbiValdazaProperty ToolTipProperty;
			public readonly UbiValdazaProperty IdProperty;
			public readonly UbiValdazaProperty ContentEditableProperty;
			public readonly UbiValdazaProperty DefaultEnterKeyProperty;
			public readonly UbiValdazaProperty DrawWidgetProperty;
			public readonly UbiValdazaProperty HighlightModeProperty;
			public readonly UbiValdazaProperty AjaxEnabledProperty;
			public readonly UbiValdazaProperty AjaxContainerProperty;
			
			
			//---------------------------------------------------------------------
			public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
			: base(name, valdazaTagName, valdazaTagPrefix, tp)
			{
				// Each of the first twenty descriptors uses the default string domain and Bindable
				// mode, and pairs with one object field that CompileExpression compiles. The first
				// name is the camelCase property name also used in the compile labels. The second
				// name sometimes differs, as with zIndex/z-index, vAlign/valign and
				// visible/visibility.
				LeftProperty =new UbiValdazaProperty(this, "left","left", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				TopProperty =new UbiValdazaProperty(this, "top","top", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				ZIndexProperty =new UbiValdazaProperty(this, "zIndex","z-index", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				PositionProperty =new UbiValdazaProperty(this, "position","position", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				WidthProperty =new UbiValdazaProperty(this, "width","width", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				HeightProperty =new UbiValdazaProperty(this, "height","height", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				StyleProperty =new UbiValdazaProperty(this, "style","style", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				ClassProperty =new UbiValdazaProperty(this, "class","class", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				CssStyleProperty =new UbiValdazaProperty(this, "cssStyle","cssStyle", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				CssClassProperty =new UbiValdazaProperty(this, "cssClass","cssClass", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				AlignProperty =new UbiValdazaProperty(this, "align","align", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				VAlignProperty =new UbiValdazaProperty(this, "vAlign","valign", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				TabIndexProperty =new UbiValdazaProperty(this, "tabIndex","tabindex", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				DisabledProperty =new UbiValdazaProperty(this, "disabled","disabled", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				BgColorProperty =new UbiValdazaProperty(this, "bgColor","bgcolor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				VisibleProperty =new UbiValdazaProperty(this, "visible","visibility", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				ToolTipProperty =new UbiValdazaProperty(this, "toolTip","tooltip", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				IdProperty =new UbiValdazaProperty(this, "id","id", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				ContentEditableProperty =new UbiValdazaProperty(this, "contentEditable","contentEditable", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				DefaultEnterKeyProperty =new UbiValdazaProperty(this, "defaultEnterKey","defaultEnterKey", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Bindable);
				// DrawWidget, AjaxEnabled and AjaxContainer get a boolean domain and no expression
				// mode. Their element properties are plain object auto-properties that are never
				// compiled or reached by PropagateOperationToExpression.
				DrawWidgetProperty =new UbiValdazaProperty(this, "drawWidget","drawWidget", UbiBoolean.DefaultDomain);
				// The domain is built from the ValdazaHighlightMode enum; the second argument is
				// passed as true.
				HighlightModeProperty =new UbiValdazaProperty(this, "highlightMode","highlightMode", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaHighlightMode), true) );
				AjaxEnabledProperty =new UbiValdazaProperty(this,"ajaxEnabled","ajaxEnabled",UbiBoolean.DefaultDomain);
				AjaxContainerProperty =new UbiValdazaProperty(this,"ajaxContainer","ajaxContainer",UbiBoolean.DefaultDomain);
			}
			
			
			//---------------------------------------------------------------------
			public override bool IsAbstract
			{
				// Always true, so callers that check this flag treat the type as a base only;
				// CreateObject below enforces the same rule by throwing.
				get
				{
					return true;
				}
			}

			//---------------------------------------------------------------------
			public override bool IsEditEnabled
			{
				get
				{
					// Reports false for every instance of this factory; subclasses may override
					// it.
					return false;
				}
			}

			//---------------------------------------------------------------------
			public override UbiSerializableObject CreateObject(object parent)
			{
				// Always throws, because an abstract element cannot be created directly. Objects
				// of this type exist only through a subclass constructor passing a subclass
				// factory.
				throw new UbiException(" class");
			}
		}

		//---------------------------------------------------------------------
		object _left;
		/// <summary>
		/// Each of these fields holds whatever ValdazaElement.Parse returned from the property
		/// setter, or, after CompileExpression, the result of ValdazaElement.Compile. Null means
		/// the attribute was never set; GetDefaultEnterKey and HasAbsolutePosition test for it
		/// directly.
		/// </summary>
		object _top;
		object _zIndex;
		object _position;
		object _width;
		object _height;
		object _style;
		object _class;
		object _cssStyle;
		object _cssClass;
		object _align;
		object _vAlign;
		object _tabIndex;
		object _disabled;
		object _bgColor;
		object _visible;
		object _toolTip;
		object _id;
		object _contentEditable;
		object _defaultEnterKey;

		//---------------------------------------------------------------------
		public ValdazaRenderElement(Factory factory, object parent)
			: base(factory, parent)
		{
		}
		
		#region Props
		/// <summary>
		/// The getter only formats the stored object for the designer and never evaluates it. The
		/// setter overwrites the field with a fresh parse, replacing any value CompileExpression
		/// stored earlier.
		/// </summary>
		[CategoryAttribute("Position")]
		public string Left
		{
			get { return Format(_left); }
			set { _left =  ValdazaElement.Parse(value); }
		}
		

		/// <summary>
		/// Evaluates the stored left value against evalCtx and returns it as a string; GetLeftI
		/// returns the same value as an int.
		/// </summary>
		public string GetLeft(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_left, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Position")]
		public string Top
		{
			get { return Format(_top); }
			set { _top =  ValdazaElement.Parse(value); }
		}
		/// <summary>
		/// Same pattern as GetLeft, applied to the top field.
		/// </summary>
		public string GetTop(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_top, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Position")]
		public string ZIndex
		{
			// Grouped under "Position" together with left, top, position, width and height.
			get { return Format(_zIndex); }
			set { _zIndex =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// Returns the evaluated z-index as a string; there is no int variant, unlike left, top,
		/// width and height.
		/// </summary>
		public string GetZIndex(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_zIndex, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Position")]
		public string Position
		{
			get { return Format(_position); }
			set { _position =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// Evaluates the stored position value as a string. HasAbsolutePosition does not read this
		/// field.
		/// </summary>
		public string GetPosition(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_position, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Position")]
		public string Width
		{
			get { return Format(_width); }
			set { _width =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// String form of the evaluated width. GetWidthI gives the int form, with 0 or a
		/// caller-supplied default.
		/// </summary>
		public string GetWidth(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_width, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Position")]
		public string Height
		{
			get { return Format(_height); }
			set { _height =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// String form of the evaluated height. GetHeightI gives the int form, with 0 or a
		/// caller-supplied default.
		/// </summary>
		public string GetHeight(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_height, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Style")]
		public string Style
		{
			get { return Format(_style); }
			set { _style =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// Evaluates the stored style value as a string; it is kept separate from CssStyle and is
		/// compiled under its own label.
		/// </summary>
		public string GetStyle(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_style, evalCtx);
		}

		//---------------------------------------------------------------------
		public string Class
		{
			// Unlike its neighbours, Class carries no CategoryAttribute. GetStyleClass reads this
			// field rather than cssClass.
			get { return Format(_class); }
			set { _class =  ValdazaElement.Parse(value); }
		}

		public string GetClass(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_class, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Style")]
		public string CssStyle
		{
			get { return Format(_cssStyle); }
			set { _cssStyle =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// Evaluates the cssStyle field; it is independent of the style field above.
		/// </summary>
		public string GetCssStyle(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_cssStyle, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Style")]
		public string CssClass
		{
			get { return Format(_cssClass); }
			set { _cssClass =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// Evaluates the cssClass field; GetStyleClass does not use it.
		/// </summary>
		public string GetCssClass(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_cssClass, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Format")]
		[TypeConverter(typeof(UbiNullEnumConverter))]
		public string Align
		{
			// Stored as parsed text like the other attributes. The null-enum converter affects
			// only how the designer edits it, and GetAlign does the conversion to ValdazaAlignEnum
			// at evaluation time.
			get { return Format(_align); }
			set { _align =  ValdazaElement.Parse(value); }
		}

		public ValdazaAlignEnum? GetAlign(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			// The evaluated align value is mapped onto ValdazaAlignEnum through the nullable enum
			// type, so the result can be null.
			return (ValdazaAlignEnum?)UbiCSharpEnum.Domain.GetMember(typeof(ValdazaAlignEnum?),ValdazaElement.GetValue(_align, evalCtx));
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Format")]
		[TypeConverter(typeof(UbiNullEnumConverter))]
		public string VAlign
		{
			// Text-backed like Align; GetVAlign converts the evaluated value to ValdazaVAlignEnum.
			get { return Format(_vAlign); }
			set { _vAlign =  ValdazaElement.Parse(value); }
		}

		public ValdazaVAlignEnum? GetVAlign(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			// The evaluated vertical align value is mapped onto ValdazaVAlignEnum through the nullable
			// enum type, so the result can be null.
			return (ValdazaVAlignEnum?)UbiCSharpEnum.Domain.GetMember(typeof(ValdazaVAlignEnum?),ValdazaElement.GetValue(_vAlign, evalCtx));
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("BaseParameter")]
		public string TabIndex
		{
			get { return Format(_tabIndex); }
			set { _tabIndex =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// Returned as a string, not an int, so any numeric check is left to the caller.
		/// </summary>
		public string GetTabIndex(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_tabIndex, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("BaseParameter")]
		public string Disabled
		{
			get { return Format(_disabled); }
			set { _disabled =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// Returned as a string, even though the attribute reads as a flag; it is not converted to
		/// bool here.
		/// </summary>
		public string GetDisabled(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_disabled, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Format")]
		[Editor(typeof(UbiColorEditor),typeof(UITypeEditor))]
		public string BgColor
		{
			// The color editor only helps with design-time input; the value is still parsed and
			// stored like any other attribute and read back as a string.
			get { return Format(_bgColor); }
			set { _bgColor =  ValdazaElement.Parse(value); }
		}

		public string GetBgColor(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_bgColor, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("BaseParameter")]
		[TypeConverter(typeof(UbiBooleanConverter))] 
		public string Visible
		{
			// The boolean converter applies only in the designer. GetVisible returns the evaluated
			// value as a string, and the factory descriptor's second name for it is "visibility".
			get { return Format(_visible); }
			set { _visible =  ValdazaElement.Parse(value); }
		}

		public string GetVisible(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_visible, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("BaseParameter")]
		public string ToolTip
		{
			get { return Format(_toolTip); }
			set { _toolTip =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// Evaluates the tooltip field as a string.
		/// </summary>
		public string GetToolTip(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_toolTip, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("Style")]
		public string Id
		{
			get { return Format(_id); }
			set { _id =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// Evaluates the id field as a string; GetIdOnly delegates here.
		/// </summary>
		public string GetId(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_id, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("BaseParameter")]
		[TypeConverter(typeof(UbiBooleanConverter))] 
		public string ContentEditable
		{
			get { return Format(_contentEditable); }
			set { _contentEditable =  ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// The boolean converter affects only the designer; the evaluated value comes back as a
		/// string.
		/// </summary>
		public string GetContentEditable(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetStringValue(_contentEditable, evalCtx);
		}

		//---------------------------------------------------------------------
		[CategoryAttribute("BaseParameter")]
		[TypeConverter(typeof(UbiBooleanConverter))] 
		public string DefaultEnterKey
		{
			get { return Format(_defaultEnterKey); }
			set { _defaultEnterKey = ValdazaElement.Parse(value); }
		}

		/// <summary>
		/// The only string-stored attribute here that is read as a bool.
		/// </summary>
		public bool GetDefaultEnterKey(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			// An unset value short-circuits to false without touching evalCtx; any stored value
			// goes through GetBooleanValue.
			if(_defaultEnterKey == null)
				return false;
			return ValdazaElement.GetBooleanValue(_defaultEnterKey, evalCtx);
		}

		//---------------------------------------------------------------------
		[Browsable(false)]
		[CategoryAttribute("BaseParameter")]
		[TypeConverter(typeof(UbiBooleanConverter))] 
		public object DrawWidget
		{
			// Holds a raw object rather than an expression, so it is never compiled and never
			// reached by PropagateOperationToExpression.
			get;
			set;
		}

		public bool GetDrawWidget()
		{
			// Null means not set and yields false. Otherwise the boxed value is unboxed as a
			// boolean with no evaluation context.
			if(DrawWidget == null)
				return false;
			return UbiBoolean.Unbox((object)DrawWidget);
		}

		//---------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		[TypeConverter(typeof(UbiNullEnumConverter))]
		public ValdazaHighlightMode? HighlightMode
		{
			// Null means not set; GetHighlightMode substitutes a default.
			get;
			set;
		}

		public ValdazaHighlightMode? GetHighlightMode()
		{
			// An unset mode becomes On. So although the return type is nullable, this method never
			// returns null; for example, with HighlightMode null it returns On.
			if(!HighlightMode.HasValue)
				return ValdazaHighlightMode.On;
			return HighlightMode;
		}
		//---------------------------------------------------------------------		
		[Browsable(false)]
		[CategoryAttribute("Ajax")]
		[TypeConverter(typeof(UbiBooleanConverter))] 
		public object AjaxEnabled
		{
			// Raw object flag, not compiled. GetAjaxEnabled treats null as false.
			get;
			set;
		}

		public bool GetAjaxEnabled()
		{
			// Unset gives false; otherwise the boxed value is unboxed as a boolean.
			if(AjaxEnabled == null)
				return false;
			return UbiBoolean.Unbox((object)AjaxEnabled);
		}

		//--------
		[Browsable(false)]
		[TypeConverter(typeof(UbiBooleanConverter))] 
		public object AjaxContainer
		{
			// Raw object flag, not compiled. GetAjaxContainer treats null as false.
			get;
			set;
		}

		public bool GetAjaxContainer()
		{
			// Unset gives false; otherwise the boxed value is unboxed as a boolean.
			if(AjaxContainer == null)
				return false;
			return UbiBoolean.Unbox((object)AjaxContainer);
		}
		#endregion
		
		
		#region Expression
		//---------------------------------------------------------------------
		protected override void CompileExpression(Valdaza.Kernel.Core.Compiler.ProgCompileContext compileContext)
		{
			// Base fields are compiled first, then each render attribute is replaced by its
			// compiled form. After this, the property getters format the compiled value rather
			// than the original parse.
			base.CompileExpression(compileContext);

			// The "ValdazaRenderElement@name" label is passed with each field to Compile. Keep the
			// name part matching the property name when adding or renaming a field, and add the
			// same field here, in PropagateOperationToExpression and in the field list, or it will
			// stay uncompiled or be missed by operations.
			_left = ValdazaElement.Compile("ValdazaRenderElement@left",
				_left, compileContext);
			// Each Compile call receives the current field value, which may be null when the
			// attribute was never set, and stores its result back into the same field.
			_top = ValdazaElement.Compile("ValdazaRenderElement@top",
				_top, compileContext);
			_zIndex = ValdazaElement.Compile("ValdazaRenderElement@zIndex",
				_zIndex, compileContext);
			_position = ValdazaElement.Compile("ValdazaRenderElement@position",
				_position, compileContext);
			_width = ValdazaElement.Compile("ValdazaRenderElement@width",
				_width, compileContext);
			_height = ValdazaElement.Compile("ValdazaRenderElement@height",
				_height, compileContext);
			_style = ValdazaElement.Compile("ValdazaRenderElement@style",
				_style, compileContext);
			_class = ValdazaElement.Compile("ValdazaRenderElement@class",
				_class, compileContext);
			_cssStyle = ValdazaElement.Compile("ValdazaRenderElement@cssStyle",
				_cssStyle, compileContext);
			_cssClass = ValdazaElement.Compile("ValdazaRenderElement@cssClass",
				_cssClass, compileContext);
			_align = ValdazaElement.Compile("ValdazaRenderElement@align",
				_align, compileContext);
			_vAlign = ValdazaElement.Compile("ValdazaRenderElement@vAlign",
				_vAlign, compileContext);
			_tabIndex = ValdazaElement.Compile("ValdazaRenderElement@tabIndex",
				_tabIndex, compileContext);
			_disabled = ValdazaElement.Compile("ValdazaRenderElement@disabled",
				_disabled, compileContext);
			_bgColor = ValdazaElement.Compile("ValdazaRenderElement@bgColor",
				_bgColor, compileContext);
			_visible = ValdazaElement.Compile("ValdazaRenderElement@visible",
				_visible, compileContext);
			_toolTip = ValdazaElement.Compile("ValdazaRenderElement@toolTip",
				_toolTip, compileContext);
			_id = ValdazaElement.Compile("ValdazaRenderElement@id",
				_id, compileContext);
			_contentEditable = ValdazaElement.Compile("ValdazaRenderElement@contentEditable",
				_contentEditable, compileContext);
			_defaultEnterKey = ValdazaElement.Compile("ValdazaRenderElement@defaultEnterKey",
				_defaultEnterKey, compileContext);
		}

		//---------------------------------------------------------------------
		public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
		{
			// The chain short-circuits on the first false. For example, if the base returns true
			// but ApplyTo on _width returns false, then _height through _defaultEnterKey are never
			// visited and the method returns false. The field order here therefore decides which
			// expressions an operation can still reach after a failure.
			bool result = true;
			result = result && base.PropagateOperationToExpression(operation, parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_left), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_top), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_zIndex), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_position), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_width), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_height), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_style), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_class), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_cssStyle), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_cssClass), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_align), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_vAlign), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_tabIndex), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_disabled), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_bgColor), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_visible), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_toolTip), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_id), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_contentEditable), parameter);
			result = result && operation.ApplyTo(ValdazaElement.GetExpression(_defaultEnterKey), parameter);
			return result;
		}

		#endregion
		#region Render
		//---------------------------
		public virtual ValdazaRenderResult  BeginRender(RenderingContext ctx, DeviceElement elm,HostControl hostControl
			, HostContainer parentHostContainer, bool contextChange)
		{
			// Delegates to the device element and passes this element in. Without a device element
			// nothing is rendered and Ok is returned. Only the begin step receives contextChange.
			if (elm != null)
				return elm.BeginRender(ctx, this, hostControl, parentHostContainer, contextChange);
			return ValdazaRenderResult.Ok;
		}

		/// <summary>
		/// Same delegation as BeginRender, for the child-rendering step; a null device element
		/// gives Ok.
		/// </summary>
		public virtual ValdazaRenderResult RenderChild(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer)
		{
			if (elm != null)
				return elm.RenderChild(ctx, this, hostControl, parentHostContainer);
			return ValdazaRenderResult.Ok;
		}

		/// <summary>
		/// Closes the render sequence through the device element; a null device element gives Ok.
		/// </summary>
		public virtual ValdazaRenderResult EndRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer)
		{
			if (elm != null)
				return elm.EndRender(ctx, this, hostControl, parentHostContainer);
			return ValdazaRenderResult.Ok;
		}

		//------------------
		public virtual ValdazaRenderElement BeginRefresh(RenderingContext ctx, DeviceElement deviceElement
			, HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh)
		{
			// Unlike EndRefresh, this requires a host control as well as a device element before
			// delegating. It returns this element whether or not the device element was called.
			if (deviceElement != null && hostControl != null)
				deviceElement.BeginRefresh(ctx, this, hostControl, parentHostContainer, firstRefresh);
			return this;
		}

		public virtual ValdazaRenderElement EndRefresh(RenderingContext ctx, DeviceElement deviceElement
			, HostControl hostControl, HostContainer parentHostContainer, bool firstRefresh)
		{
			// Needs only a device element, so it runs even when BeginRefresh skipped its
			// delegation because hostControl was null. It returns this element in both cases.
			if(deviceElement != null)
				deviceElement.EndRefresh(ctx, this, hostControl, parentHostContainer, firstRefresh);
			return this;
		}
		#endregion		
		
		
		#region Desgin
		[Browsable(false)]
		public override string ResourceType
		{
			// Every render element reports the page resource type unless a subclass overrides it.
			get { return ValdazaResourceStrings.PAGE_RESOURCE; }
		}

		/// <summary>
		/// Hidden from the designer. This and the two popup sub-context strings below are plain
		/// auto-properties that nothing in this class reads.
		/// </summary>
		[Browsable(false)]
		public bool PopupMode
		{
			get;
			set;
		}

		[Browsable(false)]
		public string PopupOutSubContext
		{
			get;
			set;
		}

		[Browsable(false)]
		public string PopupInSubContext
		{
			get;
			set;
		}
		/// <summary>
		/// Returns the evaluated "class" attribute, not cssClass.
		/// </summary>
		public string GetStyleClass(Valdaza.Kernel.Core.Compiler.ProgEvalContext ctx)
		{
			return GetClass(ctx);
		}
		public string StyleType
		{
			// A constant string with the same value for every instance, and not virtual.
			get { return "unknow"; }
		}

		/// <summary>
		/// Virtual and true by default; subclasses can override it to return false.
		/// </summary>
		public virtual bool ShouldSetVisibility
		{
			get { return true; }
		}
		#endregion
		
		
		
		#region Util
		/// <summary>
		/// Checks only whether left or top was ever set, without evaluating either one. Any
		/// non-null stored value counts, whatever it would evaluate to, and width, height and
		/// position are not consulted.
		/// </summary>
		public bool HasAbsolutePosition()
		{
			if (_left != null || _top != null)
			{
				return true;
			}
			return false;
		}
		#endregion
		
		#region Get
		//------------
		public int GetLeftI(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			// Passes no default value, unlike GetWidthI and GetHeightI, so an unusable value is
			// handled by GetIntValue's own overload.
			return ValdazaElement.GetIntValue(_left,evalCtx);
		}

		//--------------------------
		public int GetTopI(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetIntValue(_top,evalCtx);
		}

		//------------------
		public int GetWidthI(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			// Falls back to 0 through the default-value argument; the overload below lets the
			// caller choose that fallback.
			return ValdazaElement.GetIntValue(_width, evalCtx,0);
		}

		//-----------------
		public int GetHeightI(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return ValdazaElement.GetIntValue(_height, evalCtx, 0);
		}

		//------------------
		public int GetWidthI(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx, int defValue)
		{
			// Same as GetWidthI above, but the caller supplies the fallback, for example 100
			// instead of 0.
			return ValdazaElement.GetIntValue(_width, evalCtx, defValue);
		}

		//-----------------
		public int GetHeightI(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx, int defValue)
		{
			return ValdazaElement.GetIntValue(_height, evalCtx, defValue);
		}
		#endregion
		#region Util
		/// <summary>
		/// Returns the evaluated id attribute directly through GetId.
		/// </summary>
		public override string GetIdOnly(Valdaza.Kernel.Core.Compiler.ProgEvalContext evalCtx)
		{
			return GetId(evalCtx);
		}
		#endregion
	}
}
