/*
 * Defines a menu render element whose attribute values are set as text in a designer and evaluated
 * against a ProgEvalContext at render time. The nested Factory declares 32 attribute properties;
 * the element keeps 30 of them in object fields and XSpace and YSpace as plain strings. Before
 * runtime use, CompileExpression replaces each object field with its compiled form, and
 * PropagateOperationToExpression applies an operation to the same fields in the same order. At
 * render time GetMenuTree picks the resource, or else the data source, and turns it into a Tree.
 * The getters supply fixed defaults for several unset attributes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tags.Menu;
using Valdaza.Kernel.Tags.Menu.Helpers;
using Valdaza.Kernel.Tools.Collection;
using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// Most attributes follow one pattern: a private object field, a string property that stores
    /// Parse of the text and returns Format of the stored value, and a Get method that evaluates
    /// the field against a context. XSpace and YSpace are the exceptions and hold their text as
    /// entered.
    /// </summary>
    public sealed class valdaza_menuext : ValdazaRenderChainedElement
    {
        /// <summary>
        /// Declares the attribute metadata of the element and creates its instances. Each property
        /// field below is readonly, so it is set once in the constructor and cannot be swapped
        /// later.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderChainedElement.Factory
        {
            /// <summary>
            /// One UbiValdazaProperty per attribute, 32 in all. That is two more than the object
            /// fields of the element, because XSpace and YSpace have no backing object field.
            /// </summary>
            public readonly UbiValdazaProperty MenuTypeProperty;
            public readonly UbiValdazaProperty ModeProperty;
            public readonly UbiValdazaProperty FontFamilyProperty;
            public readonly UbiValdazaProperty FontSizeProperty;
            public readonly UbiValdazaProperty FontStyleProperty;
            public readonly UbiValdazaProperty FontWeightProperty;
            public readonly UbiValdazaProperty FontUnderlineProperty;
            public readonly UbiValdazaProperty XSpaceProperty;
            public readonly UbiValdazaProperty YSpaceProperty;
            public readonly UbiValdazaProperty MenuTextColorProperty;
            public readonly UbiValdazaProperty MenuTextHoverColorProperty;
            public readonly UbiValdazaProperty MenuTextHoverBgColorProperty;
            public readonly UbiValdazaProperty SubMenuTextColorProperty;
            public readonly UbiValdazaProperty SubMenuTextHoverColorProperty;
            public readonly UbiValdazaProperty SubMenuTextHoverBgColorProperty;
            public readonly UbiValdazaProperty MenuBarColorProperty;
            public readonly UbiValdazaProperty MenuBarBgColorProperty;
            public readonly UbiValdazaProperty LeftMenuColorProperty;
            public readonly UbiValdazaProperty RightMenuColorProperty;
            public readonly UbiValdazaProperty MenuBorderDarkColorProperty;
            public readonly UbiValdazaProperty MenuBorderLightColorProperty;
            public readonly UbiValdazaProperty MenuIndentProperty;
            public readonly UbiValdazaProperty IsMultiOpenProperty;
            public readonly UbiValdazaProperty ImageSubKeyProperty;
            public readonly UbiValdazaProperty ImageKeyProperty;
            public readonly UbiValdazaProperty SubPageProperty;
            public readonly UbiValdazaProperty MaxChildByLevelProperty;
            public readonly UbiValdazaProperty MaxLengthProperty;
            public readonly UbiValdazaProperty SizeProperty;
            public readonly UbiValdazaProperty MaxNodeByDepthProperty;
            public readonly UbiValdazaProperty NowrapProperty;
            public readonly UbiValdazaProperty NewCssProperty;

            /// <summary>
            /// The four arguments go to the base factory unchanged; this constructor only adds the
            /// attribute properties.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // Each property gets this factory as owner, a first name, a second name and the
                // default string domain. The compile keys use the first name after the @. The
                // second name differs in several cases, such as menuType with type, maxLength with
                // length and isMultiOpen with multiOpen, so the two must not be mixed up.
                MenuTypeProperty = new UbiValdazaProperty(this, "menuType", "type", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                ModeProperty = new UbiValdazaProperty(this, "mode", "mode", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                FontFamilyProperty = new UbiValdazaProperty(this, "fontFamily", "font-family", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                FontSizeProperty = new UbiValdazaProperty(this, "fontSize", "font-size", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                FontStyleProperty = new UbiValdazaProperty(this, "fontStyle", "font-style", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                FontWeightProperty = new UbiValdazaProperty(this, "fontWeight", "font-weight", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                FontUnderlineProperty = new UbiValdazaProperty(this, "fontUnderline", "font-underline", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                // xSpace and ySpace are the only two built without
                // ValdazaExpressionModeEnum.Expression. Their element properties are
                // auto-properties that neither CompileExpression nor
                // PropagateOperationToExpression touches.
                XSpaceProperty = new UbiValdazaProperty(this, "xSpace", "xSpace", UbiString.DefaultDomain);
                YSpaceProperty = new UbiValdazaProperty(this, "ySpace", "ySpace", UbiString.DefaultDomain);
                MenuTextColorProperty = new UbiValdazaProperty(this, "menuTextColor", "textColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                MenuTextHoverColorProperty = new UbiValdazaProperty(this, "menuTextHoverColor", "hoverColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                MenuTextHoverBgColorProperty = new UbiValdazaProperty(this, "menuTextHoverBgColor", "hoverBgColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                SubMenuTextColorProperty = new UbiValdazaProperty(this, "subMenuTextColor", "subTextColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                SubMenuTextHoverColorProperty = new UbiValdazaProperty(this, "subMenuTextHoverColor", "subHoverColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                SubMenuTextHoverBgColorProperty = new UbiValdazaProperty(this, "subMenuTextHoverBgColor", "subHoverBgColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                MenuBarColorProperty = new UbiValdazaProperty(this, "menuBarColor", "menuBarColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                MenuBarBgColorProperty = new UbiValdazaProperty(this, "menuBarBgColor", "menuBarBgColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                LeftMenuColorProperty = new UbiValdazaProperty(this, "leftMenuColor", "leftColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                RightMenuColorProperty = new UbiValdazaProperty(this, "rightMenuColor", "rightColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                MenuBorderDarkColorProperty = new UbiValdazaProperty(this, "menuBorderDarkColor", "menuBorderDarkColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                MenuBorderLightColorProperty = new UbiValdazaProperty(this, "menuBorderLightColor", "menuBorderLightColor", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                MenuIndentProperty = new UbiValdazaProperty(this, "menuIndent", "menu-indent", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                IsMultiOpenProperty = new UbiValdazaProperty(this, "isMultiOpen", "multiOpen", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                ImageSubKeyProperty = new UbiValdazaProperty(this, "imageSubKey", "image-sub-key", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                ImageKeyProperty = new UbiValdazaProperty(this, "imageKey", "image-key", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                SubPageProperty = new UbiValdazaProperty(this, "subPage", "subpage", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                MaxChildByLevelProperty = new UbiValdazaProperty(this, "maxChildByLevel", "maxChildByLevel", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                MaxLengthProperty = new UbiValdazaProperty(this, "maxLength", "length", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                SizeProperty = new UbiValdazaProperty(this, "size", "size", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                MaxNodeByDepthProperty = new UbiValdazaProperty(this, "maxNodeByDepth", "maxNodeByDepth", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                NowrapProperty = new UbiValdazaProperty(this, "nowrap", "nowrap", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
                // A new attribute needs its property here plus a backing field, a string property
                // and a Get method on the element. Without the property here, the factory has no
                // metadata for it.
                NewCssProperty = new UbiValdazaProperty(this, "newCss", "newCss", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Expression);
            }

            /// <summary>
            /// Creates a new element for the given parent.
            /// </summary>
            public override UbiSerializableObject CreateObject(object parent)
            {
                // The element constructor passes the static FACTORY to its base, not this
                // instance. An element made by another Factory object is therefore still bound to
                // FACTORY.
                return new valdaza_menuext(parent);
            }

            /// <summary>
            /// Constant value: elements of this type can be edited.
            /// </summary>
            public override bool IsEditEnabled
            {
                get { return true; }
            }

            /// <summary>
            /// Constant false: the type is concrete, so CreateObject can produce instances of it.
            /// </summary>
            public override bool IsAbstract
            {
                get { return false; }
            }
        }


        /// <summary>
        /// The single factory instance for this element, shared by every element through the base
        /// constructor. Its name "valdaza_menuext" matches the prefix of the compile keys.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_menuext", "menuext", "valdaza-render", typeof(valdaza_menuext));

        #region attribute fields

        /// <summary>
        /// Typed object because a field holds whatever Parse returned and, after CompileExpression,
        /// the compiled form that replaces it. Null means nothing is stored, which several Get
        /// methods turn into a fixed default.
        /// </summary>
        private object _menuType;
        private object _mode;
        private object _fontFamily;
        private object _fontSize;
        private object _fontStyle;
        private object _fontWeight;
        private object _fontUnderline;
        private object _menuTextColor;
        private object _menuTextHoverColor;
        private object _menuTextHoverBgColor;
        private object _subMenuTextColor;
        private object _subMenuTextHoverColor;
        private object _subMenuTextHoverBgColor;
        private object _menuBarColor;
        private object _menuBarBgColor;
        private object _leftMenuColor;
        private object _rightMenuColor;
        private object _menuBorderDarkColor;
        private object _menuBorderLightColor;
        private object _menuIndent;
        private object _isMultiOpen;
        private object _imageSubKey;
        private object _imageKey;
        private object _subPage;
        private object _maxChildByLevel;
        private object _maxLength;
        private object _size;
        private object _maxNodeByDepth;
        private object _nowrap;
        private object _newCss;

        #endregion

        #region constructors/destructors

        /// <summary>
        /// This is the only constructor. It passes FACTORY and the parent to the base, so every
        /// instance shares one set of property metadata.
        /// </summary>
        public valdaza_menuext(object parent) : base(FACTORY, parent) { }
        #endregion

        #region attribute getter methods

        /// <summary>
        /// Category groups the property in the designer's property grid. FontFamily and FontSize
        /// carry no Category, so the grid puts them in its default group.
        /// </summary>
        [Category("BaseParameter")]
        public string MenuType
        {
            // This property is the designer view of the attribute. Runtime code reads through
            // GetMenuType instead, which evaluates the stored value against the context.
            get { return Format(_menuType); }
            set { _menuType = Parse(value); }

        }

        /// <summary>
        /// There is no null default here, unlike the boolean and numeric getters. An unset type
        /// yields whatever GetStringValue returns for a null value.
        /// </summary>
        public string GetMenuType(ProgEvalContext evalCtx)
        {
            return GetStringValue(_menuType, evalCtx);

        }

        [Category("BaseParameter")]
        public string Mode
        {
            get { return Format(_mode); }
            set { _mode = Parse(value); }

        }

        /// <summary>
        /// GetMenuMode in the runtime section forwards here, so both names give the same result.
        /// </summary>
        public string GetMode(ProgEvalContext evalCtx)
        {
            return GetStringValue(_mode, evalCtx);

        }

        public string FontFamily
        {
            get { return Format(_fontFamily); }
            set { _fontFamily = Parse(value); }

        }

        /// <summary>
        /// Like the other string getters, this passes the stored value to GetStringValue with the
        /// context and adds no default of its own.
        /// </summary>
        public string GetFontFamily(ProgEvalContext evalCtx)
        {
            return GetStringValue(_fontFamily, evalCtx);

        }

        public string FontSize
        {
            get { return Format(_fontSize); }
            set { _fontSize = Parse(value); }

        }

        public string GetFontSize(ProgEvalContext evalCtx)
        {
            return GetStringValue(_fontSize, evalCtx);

        }

        /// <summary>
        /// The designer uses UbiNullEnumConverter for this string. FontWeight and FontUnderline use
        /// the same converter.
        /// </summary>
        [Category("Format")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public string FontStyle
        {
            get { return Format(_fontStyle); }
            set { _fontStyle = Parse(value); }

        }

        public string GetFontStyle(ProgEvalContext evalCtx)
        {
            return GetStringValue(_fontStyle, evalCtx);

        }

        [Category("Format")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public string FontWeight
        {
            get { return Format(_fontWeight); }
            set { _fontWeight = Parse(value); }

        }

        public string GetFontWeight(ProgEvalContext evalCtx)
        {
            return GetStringValue(_fontWeight, evalCtx);

        }

        [Category("Format")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public string FontUnderline
        {
            get { return Format(_fontUnderline); }
            set { _fontUnderline = Parse(value); }

        }

        public string GetFontUnderline(ProgEvalContext evalCtx)
        {
            return GetStringValue(_fontUnderline, evalCtx);
        }
        /// <summary>
        /// An auto-property with no Parse or Format call. The text is stored exactly as entered and
        /// is never compiled or evaluated.
        /// </summary>
        [Category("Format")]
        public string XSpace { get; set; }

        /// <summary>
        /// Takes no context because nothing is evaluated. It returns null when nothing was set.
        /// </summary>
        public string GetXSpace()
        {
            return XSpace;

        }

        [Category("Format")]
        public string YSpace { get; set; }

        /// <summary>
        /// Same as GetXSpace: returns the raw text, or null when unset.
        /// </summary>
        public string GetYSpace()
        {
            return YSpace;

        }

        /// <summary>
        /// UbiColorEditor is the designer editor for this value. All twelve color properties from
        /// here down to MenuBorderLightColor use it.
        /// </summary>
        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string MenuTextColor
        {
            get { return Format(_menuTextColor); }
            set { _menuTextColor = Parse(value); }

        }

        /// <summary>
        /// Returns the evaluated string. Any color check or conversion is left to the caller.
        /// </summary>
        public string GetMenuTextColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_menuTextColor, evalCtx);

        }

        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string MenuTextHoverColor
        {
            get { return Format(_menuTextHoverColor); }
            set { _menuTextHoverColor = Parse(value); }

        }

        public string GetMenuTextHoverColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_menuTextHoverColor, evalCtx);

        }

        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string MenuTextHoverBgColor
        {
            get { return Format(_menuTextHoverBgColor); }
            set { _menuTextHoverBgColor = Parse(value); }

        }

        public string GetMenuTextHoverBgColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_menuTextHoverBgColor, evalCtx);

        }

        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string SubMenuTextColor
        {
            get { return Format(_subMenuTextColor); }
            set { _subMenuTextColor = Parse(value); }

        }

        public string GetSubMenuTextColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_subMenuTextColor, evalCtx);

        }

        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string SubMenuTextHoverColor
        {
            get { return Format(_subMenuTextHoverColor); }
            set { _subMenuTextHoverColor = Parse(value); }

        }

        public string GetSubMenuTextHoverColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_subMenuTextHoverColor, evalCtx);

        }

        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string SubMenuTextHoverBgColor
        {
            get { return Format(_subMenuTextHoverBgColor); }
            set { _subMenuTextHoverBgColor = Parse(value); }

        }

        public string GetSubMenuTextHoverBgColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_subMenuTextHoverBgColor, evalCtx);

        }

        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string MenuBarColor
        {
            get { return Format(_menuBarColor); }
            set { _menuBarColor = Parse(value); }

        }

        public string GetMenuBarColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_menuBarColor, evalCtx);

        }

        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string MenuBarBgColor
        {
            get { return Format(_menuBarBgColor); }
            set { _menuBarBgColor = Parse(value); }

        }

        public string GetMenuBarBgColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_menuBarBgColor, evalCtx);

        }

        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string LeftMenuColor
        {
            get { return Format(_leftMenuColor); }
            set { _leftMenuColor = Parse(value); }

        }

        public string GetLeftMenuColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_leftMenuColor, evalCtx);

        }

        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string RightMenuColor
        {
            get { return Format(_rightMenuColor); }
            set { _rightMenuColor = Parse(value); }

        }

        public string GetRightMenuColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_rightMenuColor, evalCtx);

        }

        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string MenuBorderDarkColor
        {
            get { return Format(_menuBorderDarkColor); }
            set { _menuBorderDarkColor = Parse(value); }

        }

        /// <summary>
        /// GetBorderDarkColor in the runtime section forwards here.
        /// </summary>
        public string GetMenuBorderDarkColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_menuBorderDarkColor, evalCtx);

        }

        [Category("Format")]
        [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
        public string MenuBorderLightColor
        {
            get { return Format(_menuBorderLightColor); }
            set { _menuBorderLightColor = Parse(value); }

        }

        /// <summary>
        /// GetBorderLightColor in the runtime section forwards here.
        /// </summary>
        public string GetMenuBorderLightColor(ProgEvalContext evalCtx)
        {
            return GetStringValue(_menuBorderLightColor, evalCtx);

        }

        [Category("BaseParameter")]
        public string MenuIndent
        {
            get { return Format(_menuIndent); }
            set { _menuIndent = Parse(value); }

        }

        /// <summary>
        /// Evaluated as a string with no default, so any number it holds must be parsed by the
        /// caller.
        /// </summary>
        public string GetMenuIndent(ProgEvalContext evalCtx)
        {
            return GetStringValue(_menuIndent, evalCtx);

        }

        /// <summary>
        /// UbiBooleanConverter gives the designer a boolean choice, while the stored value is still
        /// parsed text like the other attributes.
        /// </summary>
        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public string IsMultiOpen
        {
            get { return Format(_isMultiOpen); }
            set { _isMultiOpen = Parse(value); }

        }

        /// <summary>
        /// When nothing is stored, the method returns false without evaluating anything. A menu
        /// with several branches open at once therefore needs this attribute set explicitly.
        /// GetMultiOpen forwards here.
        /// </summary>
        public bool GetIsMultiOpen(ProgEvalContext evalCtx)
        {
            if (_isMultiOpen == null) return false;
            return GetBooleanValue(_isMultiOpen, evalCtx);

        }

        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public string NewCss
        {
            get { return Format(_newCss); }
            set { _newCss = Parse(value); }

        }

        /// <summary>
        /// Follows the same rule as GetIsMultiOpen: a null field gives false, and anything else is
        /// evaluated with GetBooleanValue.
        /// </summary>
        public bool GetNewCss(ProgEvalContext evalCtx)
        {
            if (_newCss == null) return false;
            return GetBooleanValue(_newCss, evalCtx);

        }

        [Category("BaseParameter")]
        public string ImageSubKey
        {
            get { return Format(_imageSubKey); }
            set { _imageSubKey = Parse(value); }

        }

        /// <summary>
        /// ImageSubKey and ImageKey are two separate attributes, each evaluated on its own with no
        /// fallback from one to the other.
        /// </summary>
        public string GetImageSubKey(ProgEvalContext evalCtx)
        {
            return GetStringValue(_imageSubKey, evalCtx);

        }

        [Category("BaseParameter")]
        public string ImageKey
        {
            get { return Format(_imageKey); }
            set { _imageKey = Parse(value); }

        }

        public string GetImageKey(ProgEvalContext evalCtx)
        {
            return GetStringValue(_imageKey, evalCtx);

        }

        [Category("BaseParameter")]
        public string SubPage
        {
            get { return Format(_subPage); }
            set { _subPage = Parse(value); }

        }

        /// <summary>
        /// Returns the evaluated subpage text, with no default when unset.
        /// </summary>
        public string GetSubPage(ProgEvalContext evalCtx)
        {
            return GetStringValue(_subPage, evalCtx);

        }

        [Category("BaseParameter")]
        public string MaxChildByLevel
        {
            get { return Format(_maxChildByLevel); }
            set { _maxChildByLevel = Parse(value); }

        }

        /// <summary>
        /// Returns text, not a number. A null field gives the string "-1"; otherwise the evaluated
        /// string is returned. Callers needing a number must parse it. GetMaxNodeByDepth returns
        /// the same -1 default, but as an int.
        /// </summary>
        public string GetMaxChildByLevel(ProgEvalContext evalCtx)
        {
            if (_maxChildByLevel == null) return "-1";
            return GetStringValue(_maxChildByLevel, evalCtx);

        }

        [Category("BaseParameter")]
        public string MaxLength
        {
            get { return Format(_maxLength); }
            set { _maxLength = Parse(value); }

        }

        /// <summary>
        /// A null field gives 0 without evaluation. A set value goes through GetIntValue, so text
        /// that does not form an int is handled there, not here.
        /// </summary>
        public int GetMaxLength(ProgEvalContext evalCtx)
        {
            if (_maxLength == null) return 0;
            return GetIntValue(_maxLength, evalCtx);

        }

        [Category("BaseParameter")]
        public string Size
        {
            get { return Format(_size); }
            set { _size = Parse(value); }

        }

        /// <summary>
        /// Unlike MaxLength, size is returned as a string and has no default.
        /// </summary>
        public string GetSize(ProgEvalContext evalCtx)
        {
            return GetStringValue(_size, evalCtx);

        }

        [Category("BaseParameter")]
        public string MaxNodeByDepth
        {
            get { return Format(_maxNodeByDepth); }
            set { _maxNodeByDepth = Parse(value); }

        }

        /// <summary>
        /// A null field gives -1 as an int. A set value is evaluated with GetIntValue.
        /// </summary>
        public int GetMaxNodeByDepth(ProgEvalContext evalCtx)
        {
            if (_maxNodeByDepth == null) return -1;
            return GetIntValue(_maxNodeByDepth, evalCtx);

        }

        [Category("BaseParameter")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public string Nowrap
        {
            get { return Format(_nowrap); }
            set { _nowrap = Parse(value); }

        }

        /// <summary>
        /// The default is the opposite of the other booleans here: an unset nowrap gives true.
        /// Wrapping only happens when the attribute is set to a value that evaluates to false.
        /// </summary>
        public bool GetNowrap(ProgEvalContext evalCtx)
        {
            if (_nowrap == null) return true;
            return GetBooleanValue(_nowrap, evalCtx);

        }


        #endregion

        #region expression methods

        /// <summary>
        /// The base attributes are compiled first, then every expression field of this element.
        /// Each field is replaced by its compiled form under the key "valdaza_menuext@" plus the
        /// name given first to its Factory property. Renaming one side without the other breaks
        /// that match. A new expression attribute needs a line here and a line in
        /// PropagateOperationToExpression, or it stays uncompiled or is skipped.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // The base call runs first so inherited attributes are compiled before the menu ones.
            // Each assignment then overwrites its field with the Compile result, and the Get
            // methods read that result from then on.
            base.CompileExpression(compileContext);
            _menuType = Compile("valdaza_menuext@menuType", _menuType, compileContext);
            _mode = Compile("valdaza_menuext@mode", _mode, compileContext);
            _fontFamily = Compile("valdaza_menuext@fontFamily", _fontFamily, compileContext);
            _fontSize = Compile("valdaza_menuext@fontSize", _fontSize, compileContext);
            _fontStyle = Compile("valdaza_menuext@fontStyle", _fontStyle, compileContext);
            _fontWeight = Compile("valdaza_menuext@fontWeight", _fontWeight, compileContext);
            _fontUnderline = Compile("valdaza_menuext@fontUnderline", _fontUnderline, compileContext);
            _menuTextColor = Compile("valdaza_menuext@menuTextColor", _menuTextColor, compileContext);
            _menuTextHoverColor = Compile("valdaza_menuext@menuTextHoverColor", _menuTextHoverColor, compileContext);
            _menuTextHoverBgColor = Compile("valdaza_menuext@menuTextHoverBgColor", _menuTextHoverBgColor, compileContext);
            _subMenuTextColor = Compile("valdaza_menuext@subMenuTextColor", _subMenuTextColor, compileContext);
            _subMenuTextHoverColor = Compile("valdaza_menuext@subMenuTextHoverColor", _subMenuTextHoverColor, compileContext);
            _subMenuTextHoverBgColor = Compile("valdaza_menuext@subMenuTextHoverBgColor", _subMenuTextHoverBgColor, compileContext);
            _menuBarColor = Compile("valdaza_menuext@menuBarColor", _menuBarColor, compileContext);
            _menuBarBgColor = Compile("valdaza_menuext@menuBarBgColor", _menuBarBgColor, compileContext);
            _leftMenuColor = Compile("valdaza_menuext@leftMenuColor", _leftMenuColor, compileContext);
            _rightMenuColor = Compile("valdaza_menuext@rightMenuColor", _rightMenuColor, compileContext);
            _menuBorderDarkColor = Compile("valdaza_menuext@menuBorderDarkColor", _menuBorderDarkColor, compileContext);
            _menuBorderLightColor = Compile("valdaza_menuext@menuBorderLightColor", _menuBorderLightColor, compileContext);
            _menuIndent = Compile("valdaza_menuext@menuIndent", _menuIndent, compileContext);
            _isMultiOpen = Compile("valdaza_menuext@isMultiOpen", _isMultiOpen, compileContext);
            _imageSubKey = Compile("valdaza_menuext@imageSubKey", _imageSubKey, compileContext);
            _imageKey = Compile("valdaza_menuext@imageKey", _imageKey, compileContext);
            _subPage = Compile("valdaza_menuext@subPage", _subPage, compileContext);
            _maxChildByLevel = Compile("valdaza_menuext@maxChildByLevel", _maxChildByLevel, compileContext);
            _maxLength = Compile("valdaza_menuext@maxLength", _maxLength, compileContext);
            _size = Compile("valdaza_menuext@size", _size, compileContext);
            _maxNodeByDepth = Compile("valdaza_menuext@maxNodeByDepth", _maxNodeByDepth, compileContext);
            _nowrap = Compile("valdaza_menuext@nowrap", _nowrap, compileContext);
            _newCss = Compile("valdaza_menuext@newCss", _newCss, compileContext);
        }

        /// <summary>
        /// Applies the operation to the base first, then to the expression of each of the 30 object
        /// fields, in the order CompileExpression uses. The &amp;&amp; chain short-circuits: as
        /// soon as one step returns false, the remaining fields are not visited and the method
        /// returns false. XSpace and YSpace are not in the chain.
        /// </summary>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // The leading true lets every following line start with &&, so a field can be added or
            // removed by editing one line.
            return true
                && base.PropagateOperationToExpression(operation, parameter)
                && operation.ApplyTo(GetExpression(_menuType), parameter)
                && operation.ApplyTo(GetExpression(_mode), parameter)
                && operation.ApplyTo(GetExpression(_fontFamily), parameter)
                && operation.ApplyTo(GetExpression(_fontSize), parameter)
                && operation.ApplyTo(GetExpression(_fontStyle), parameter)
                && operation.ApplyTo(GetExpression(_fontWeight), parameter)
                && operation.ApplyTo(GetExpression(_fontUnderline), parameter)
                && operation.ApplyTo(GetExpression(_menuTextColor), parameter)
                && operation.ApplyTo(GetExpression(_menuTextHoverColor), parameter)
                && operation.ApplyTo(GetExpression(_menuTextHoverBgColor), parameter)
                && operation.ApplyTo(GetExpression(_subMenuTextColor), parameter)
                && operation.ApplyTo(GetExpression(_subMenuTextHoverColor), parameter)
                && operation.ApplyTo(GetExpression(_subMenuTextHoverBgColor), parameter)
                && operation.ApplyTo(GetExpression(_menuBarColor), parameter)
                && operation.ApplyTo(GetExpression(_menuBarBgColor), parameter)
                && operation.ApplyTo(GetExpression(_leftMenuColor), parameter)
                && operation.ApplyTo(GetExpression(_rightMenuColor), parameter)
                && operation.ApplyTo(GetExpression(_menuBorderDarkColor), parameter)
                && operation.ApplyTo(GetExpression(_menuBorderLightColor), parameter)
                && operation.ApplyTo(GetExpression(_menuIndent), parameter)
                && operation.ApplyTo(GetExpression(_isMultiOpen), parameter)
                && operation.ApplyTo(GetExpression(_imageSubKey), parameter)
                && operation.ApplyTo(GetExpression(_imageKey), parameter)
                && operation.ApplyTo(GetExpression(_subPage), parameter)
                && operation.ApplyTo(GetExpression(_maxChildByLevel), parameter)
                && operation.ApplyTo(GetExpression(_maxLength), parameter)
                && operation.ApplyTo(GetExpression(_size), parameter)
                && operation.ApplyTo(GetExpression(_maxNodeByDepth), parameter)
                && operation.ApplyTo(GetExpression(_nowrap), parameter)
                && operation.ApplyTo(GetExpression(_newCss), parameter);
        }

        #endregion

        #region services for runtime

        /// <summary>
        /// Builds the menu tree for one render. The menu resource wins over the data source, which
        /// is only used when no resource is set. Returns null when neither is set, and also when
        /// the source is none of a ValdazaMenu, a UbiDatasource or a Tree, so callers must handle
        /// a null tree.
        /// </summary>
        public Tree GetMenuTree(RenderingContext ctx, Node node)
        {
            // Stays null when the source matches none of the three types checked below.
            Tree tree = null;
            // Both values are read before any test, so the data source is fetched even when a
            // resource is set and then goes unused.
            object datasource = GetDataSource(ctx);
            object resource = GetResource(ctx);
            if (resource == null)
            {
                // Example: with no resource and a UbiDatasource as data source, resource becomes
                // that data source and the UbiDatasource branch builds the tree from it.
                resource = datasource;
            }
            if (resource == null)
            {
                return null;
            }
            // A ValdazaMenu resource is compiled against the render's compile context on every
            // call, before the tree is built from it. InitTree must not run on a menu that has not
            // been compiled in this context.
            if (resource is ValdazaMenu)
            {
                ((ValdazaMenu)resource).Compile(ctx.CompileContext, false);
                // The node argument goes to InitTree along with the menu. The built tree is
                // returned and not stored on the element, so the next call builds a new one.
                tree = MenuTreeBuilder.InitTree(ctx, (ValdazaMenu)resource, node);
            }
            else
                if (resource is UbiDatasource)
            {
                // This path has no compile step, unlike the ValdazaMenu branch.
                tree = MenuTreeBuilder.InitTree(ctx, (UbiDatasource)resource, node);

            }
            else
                if (resource is Tree)
            {
                // A ready-made Tree is returned as given, with no InitTree call, so the node
                // argument has no effect in this case.
                tree = (Tree)resource;
            }
            return tree;
        }

        /// <summary>
        /// Names the kind of sub-resource this element expects: the menu resource constant.
        /// </summary>
        public override string SubResourceType { get { return ValdazaResourceStrings.MENU_RESOURCE; } }

        /// <summary>
        /// GetMultiOpen, GetMenuMode, GetBorderDarkColor and GetBorderLightColor are alternate
        /// names that forward to the attribute getters, so they keep the same defaults. For
        /// example, GetMultiOpen returns false when isMultiOpen is unset.
        /// </summary>
        public bool GetMultiOpen(ProgEvalContext ctx)
        {
            return GetIsMultiOpen(ctx);
        }

        public string GetMenuMode(ProgEvalContext ctx)
        {
            return GetMode(ctx);
        }

        public string GetBorderDarkColor(ProgEvalContext ctx)
        {
            return GetMenuBorderDarkColor(ctx);
        }

        public string GetBorderLightColor(ProgEvalContext ctx)
        {
            return GetMenuBorderLightColor(ctx);
        }
        /// <summary>
        /// Always returns "section", whatever the context; evalCtx is not read.
        /// </summary>
        public override string GetDefaultAjaxTarget(ProgEvalContext evalCtx)
        {
            return "section";

        }
        #endregion
    }

}
