/*
 * Defines a base list tag whose factory describes its attributes and whose instance stores them,
 * compiles the expression-valued ones and renders through ListHelper. Six attributes
 * (defaultValue, rowBeginAction, rowEndAction, forceHeader, firstIndex, lastIndex) are kept in
 * private fields as parsed objects. Format turns them back into text for the property grid,
 * Compile results replace them during compilation, and at run time Get methods evaluate them in a
 * ProgEvalContext. The remaining attributes are plain auto-properties returned as stored. Without
 * a device element, BeginRender hands the whole list to ListHelper and passes the element itself
 * as the ListRenderer whose callbacks end the class.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Script;
using Valdaza.Kernel.Tags.Render.Helpers;
using static Valdaza.Kernel.Tags.Render.Helpers.ListHelper;
using Sage.Shared.Core;
using Valdera.Desktop.Design;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Tags.Render
{
        /// <summary>
        /// The ListRenderer methods below let this element serve as its own renderer when handed to
        /// ListHelper. Its factory reports IsAbstract as true and refuses CreateObject, so
        /// instances come only through the public constructor with an explicit Factory.
        /// </summary>
        public class valdaza_listBase : ValdazaRenderChainedElement, ListRenderer
        {
            /// <summary>
            /// Shared factory registered under the name valdaza_listBase with an empty tag name;
            /// the constructor accepts any Factory, so derived tags can pass their own instead.
            /// </summary>
            public static Factory FACTORY = new Factory("valdaza_listBase", "", "valdaza-render", typeof(valdaza_listBase));

            [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
            public class Factory : ValdazaRenderChainedElement.Factory
            {
                /// <summary>
                /// One descriptor per tag attribute; readonly, so each factory keeps exactly the
                /// set built in its constructor.
                /// </summary>
                public readonly UbiValdazaProperty DefaultValueProperty;
                public readonly UbiValdazaProperty RowBeginActionProperty;
                public readonly UbiValdazaProperty RowEndActionProperty;
                public readonly UbiValdazaProperty ForceHeaderProperty;
                public readonly UbiValdazaProperty FirstIndexProperty;
                public readonly UbiValdazaProperty LastIndexProperty;
                public readonly UbiValdazaProperty CurrentPageProperty;
                public readonly UbiValdazaProperty RowsProperty;
                public readonly UbiValdazaProperty CellSpacingProperty;
                public readonly UbiValdazaProperty CellPaddingProperty;
                public readonly UbiValdazaProperty BorderProperty;
                public readonly UbiValdazaProperty BorderColorProperty;
                public readonly UbiValdazaProperty AlternateRowClassProperty;
                public readonly UbiValdazaProperty HeadingClassProperty;
                public readonly UbiValdazaProperty FooterClassProperty;
                public readonly UbiValdazaProperty DefaultValueColorProperty;
                public readonly UbiValdazaProperty DefaultValueBgColorProperty;
                public readonly UbiValdazaProperty ExactWidthProperty;
                public readonly UbiValdazaProperty LineHeightProperty;
                public readonly UbiValdazaProperty DisplayScrollProperty;
                public readonly UbiValdazaProperty NoStateProperty;


                public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
                {
                    // Each property gets two names. They match except for forceHeader, whose
                    // second name is hasHeader, and cellSpacing and cellPadding, whose second
                    // names are lower-case. Only the first six pass an expression mode: TEXT for
                    // values and ACTION for the two row scripts.
                    DefaultValueProperty = new UbiValdazaProperty(this, "defaultValue", "defaultValue", UbiString.DefaultDomain, ValdazaExpressionModeEnum.TEXT);
                    RowBeginActionProperty = new UbiValdazaProperty(this, "rowBeginAction", "rowBeginAction", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ACTION);
                    RowEndActionProperty = new UbiValdazaProperty(this, "rowEndAction", "rowEndAction", UbiString.DefaultDomain, ValdazaExpressionModeEnum.ACTION);
                    ForceHeaderProperty = new UbiValdazaProperty(this, "forceHeader", "hasHeader", UbiString.DefaultDomain, ValdazaExpressionModeEnum.TEXT);
                    FirstIndexProperty = new UbiValdazaProperty(this, "firstIndex", "firstIndex", UbiString.DefaultDomain, ValdazaExpressionModeEnum.TEXT);
                    LastIndexProperty = new UbiValdazaProperty(this, "lastIndex", "lastIndex", UbiString.DefaultDomain, ValdazaExpressionModeEnum.TEXT);
                    CurrentPageProperty = new UbiValdazaProperty(this, "currentPage", "currentPage", UbiString.DefaultDomain);
                    RowsProperty = new UbiValdazaProperty(this, "rows", "rows", UbiString.DefaultDomain);
                    CellSpacingProperty = new UbiValdazaProperty(this, "cellSpacing", "cellspacing", UbiString.DefaultDomain);
                    CellPaddingProperty = new UbiValdazaProperty(this, "cellPadding", "cellpadding", UbiString.DefaultDomain);
                    BorderProperty = new UbiValdazaProperty(this, "border", "border", UbiString.DefaultDomain);
                    BorderColorProperty = new UbiValdazaProperty(this, "borderColor", "borderColor", UbiString.DefaultDomain);
                    AlternateRowClassProperty = new UbiValdazaProperty(this, "alternateRowClass", "alternateRowClass", UbiString.DefaultDomain);
                    HeadingClassProperty = new UbiValdazaProperty(this, "headingClass", "headingClass", UbiString.DefaultDomain);
                    FooterClassProperty = new UbiValdazaProperty(this, "footerClass", "footerClass", UbiString.DefaultDomain);
                    DefaultValueColorProperty = new UbiValdazaProperty(this, "defaultValueColor", "defaultValueColor", UbiString.DefaultDomain);
                    DefaultValueBgColorProperty = new UbiValdazaProperty(this, "defaultValueBgColor", "defaultValueBgColor", UbiString.DefaultDomain);
                    // exactWidth, displayScroll and noState use the boolean domain, matching the
                    // Object-typed properties read through UbiBoolean.Unbox; the others use the
                    // string domain.
                    ExactWidthProperty = new UbiValdazaProperty(this, "exactWidth", "exactWidth", UbiBoolean.DefaultDomain);
                    LineHeightProperty = new UbiValdazaProperty(this, "lineHeight", "lineHeight", UbiString.DefaultDomain);
                    DisplayScrollProperty = new UbiValdazaProperty(this, "displayScroll", "displayScroll", UbiBoolean.DefaultDomain);
                    NoStateProperty = new UbiValdazaProperty(this, "noState", "noState", UbiBoolean.DefaultDomain);
                }

                /// <summary>
                /// Reported as abstract, consistent with CreateObject below refusing to build an
                /// instance.
                /// </summary>
                public override bool IsAbstract
                {
                    get
                    {
                        return true;
                    }
                }

                public override bool IsEditEnabled
                {
                    get { return false; }
                }

                /// <summary>
                /// Always throws UbiException, so this factory cannot create an element directly; a
                /// concrete tag needs a factory that overrides this.
                /// </summary>
                public override UbiSerializableObject CreateObject(object parent)
                {
                    throw new UbiException(" class");
                }
            }

            /// <summary>
            /// These fields hold what Parse returned for the attribute text. After
            /// CompileExpression or CompileExpressionAfterThis they hold the Compile result
            /// instead. GetForceHeader treats a null field as true.
            /// </summary>
            private Object _defaultValue;
            /// <summary>
            /// The row actions are typed UbiExpression, so their setters cast Parse's result, and
            /// the cast throws InvalidCastException if Parse returns another type.
            /// </summary>
            private UbiExpression _rowBeginAction;
            private UbiExpression _rowEndAction;
            private Object _forceHeader;
            private Object _firstIndex;
            private Object _lastIndex;

            /// <summary>
            /// Takes the factory explicitly, so a derived tag's factory, not necessarily FACTORY,
            /// reaches the base class.
            /// </summary>
            public valdaza_listBase(Factory factory, Object parent)
                : base(factory, parent)
            {
            }

            [Category("BaseParameter")]
            public string DefaultValue
            {
                // Format turns the stored object back into editable text and the setter's Parse
                // does the reverse, so editing through the property grid replaces the stored
                // object, including any compiled form.
                get { return Format(_defaultValue); }
                set { _defaultValue = Parse(value); }
            }

            /// <summary>
            /// Evaluates the stored, possibly compiled, defaultValue in the given context, whereas
            /// the DefaultValue property only returns its text form.
            /// </summary>
            public String GetDefaultValue(ProgEvalContext evalCtx)
            {
                return GetStringValue(_defaultValue, evalCtx);
            }

            [Category("Scripting")]
            public string RowBeginAction
            {
                get { return Format(_rowBeginAction); }
                set { _rowBeginAction = (UbiExpression)Parse(value); }
            }

            /// <summary>
            /// Evaluates the row action to a string in the given context; RowBeginActionObject
            /// gives the unevaluated object.
            /// </summary>
            public String GetRowBeginAction(ProgEvalContext evalCtx)
            {
                return GetStringValue(_rowBeginAction, evalCtx);
            }

             [Category("Scripting")]
             public string RowEndAction
            {
                get { return Format(_rowEndAction); }
                set { _rowEndAction = (UbiExpression)Parse(value); }
            }

            public String GetRowEndAction(ProgEvalContext evalCtx)
            {
                return GetStringValue(_rowEndAction, evalCtx);
            }

            [Category("BaseParameter")]
            [TypeConverter(typeof(UbiBooleanConverter))]
            public string ForceHeader
            {
                get { return Format(_forceHeader); }
                set { _forceHeader = Parse(value); }
            }

            /// <summary>
            /// An absent forceHeader means true, so a list without the attribute behaves as if it
            /// were set; otherwise the value is evaluated as a boolean in evalCtx.
            /// </summary>
            public bool GetForceHeader(ProgEvalContext evalCtx)
            {
                if (_forceHeader == null)
                {
                    return true; // compatibility
                }
                return GetBooleanValue(_forceHeader, evalCtx);
            }

            [Category("BaseParameter")]
            public string FirstIndex
            {
                get { return Format(_firstIndex); }
                set { _firstIndex = Parse(value); }
            }

            /// <summary>
            /// Returns the evaluated index as text, so callers convert it to a number themselves;
            /// GetLastIndex works the same way.
            /// </summary>
            public String GetFirstIndex(ProgEvalContext evalCtx)
            {
                return GetStringValue(_firstIndex, evalCtx);
            }

            [Category("BaseParameter")]
            public string LastIndex
            {
                get { return Format(_lastIndex); }
                set { _lastIndex = Parse(value); }
            }

            public String GetLastIndex(ProgEvalContext evalCtx)
            {
                return GetStringValue(_lastIndex, evalCtx);
            }

            /// <summary>
            /// From here on the attributes are plain auto-properties. They are neither parsed nor
            /// compiled, and their Get methods return the stored text unchanged without needing an
            /// evaluation context.
            /// </summary>
            [Category("BaseParameter")]
            public String CurrentPage { get; set; }
            public String GetCurrentPage()
            {
                return CurrentPage;
            }

            [Category("BaseParameter")]
             public string Rows
             {
                 get;
                 set;
             }


            public String GetRows()
            {
                return Rows;
            }

             [Category("Format")]
            public string CellSpacing
            {
                get;
                set;
            }

            public String GetCellSpacing()
            {
                return CellSpacing;
            }

            [Category("Format")]
            public string CellPadding
            {
                get;
                set;
            }


            public String GetCellPadding()
            {
                return CellPadding;
            }

            [Category("Format")]
            public string Border
            {
                get;
                set;
            }

            public String GetBorder()
            {
                return Border;
            }

            [Category("Format")]
            [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
            public string BorderColor
            {
                get;
                set;
            }

            public String GetBorderColor()
            {
                return BorderColor;
            }

            [Category("Style")]
            public string AlternateRowClass
            {
                get;
                set;
            }

            public String GetAlternateRowClass()
            {
                return AlternateRowClass;
            }

             [Category("Style")]
             public string HeadingClass
            {
                get;
                set;
            }

            public String GetHeadingClass()
            {
                return HeadingClass;
            }

            [Category("Style")]
                 public string FooterClass
            {
                get;
                set;
            }

            public String GetFooterClass()
            {
                return FooterClass;
            }

            [Category("Format")]
            [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
             public string DefaultValueColor
            {
                get;
                set;
            }

            public String GetDefaultValueColor()
            {
                return DefaultValueColor;
            }

            [Category("Format")]
            [Editor(typeof(UbiColorEditor), typeof(UITypeEditor))]
             public string DefaultValueBgColor
            {
                get;
                set;
            }

            public String GetDefaultValueBgColor()
            {
                return DefaultValueBgColor;
            }

            /// <summary>
            /// Typed as Object so the boolean converter can store a boxed value; null is allowed
            /// and read as false.
            /// </summary>
            [Category("BaseParameter")]
            [TypeConverter(typeof(UbiBooleanConverter))]
             public Object ExactWidth
            {
                get;
                set;
            }

            /// <summary>
            /// Null maps to false and any other value goes through UbiBoolean.Unbox;
            /// GetDisplayScroll and GetNoState follow the same rule.
            /// </summary>
            public bool GetExactWidth()
            {
                if (this.ExactWidth == null)
                {
                    return false;
                }
                return UbiBoolean.Unbox(this.ExactWidth);
            }

            [Category("BaseParameter")]
            public string LineHeight
            {
                get;
                set;
            }

            public String GetLineHeight()
            {
                return LineHeight;
            }

            [Category("BaseParameter")]
            [TypeConverter(typeof(UbiBooleanConverter))]
            public Object DisplayScroll
            {
                get;
                set;
            }

             public bool GetDisplayScroll()
            {
                if (this.DisplayScroll == null)
                {
                    return false;
                }
                return UbiBoolean.Unbox(this.DisplayScroll);
            }

            [Category("BaseParameter")]
            [TypeConverter(typeof(UbiBooleanConverter))]
            public Object NoState
            {
                get;
                set;
            }

             public bool GetNoState()
             {
                 if (this.NoState == null)
                 {
                     return false;
                 }
                 return UbiBoolean.Unbox(this.NoState);
             }

             /// <summary>
             /// Compiles the four value attributes after the base class has compiled its own. Each
             /// Compile call gets a key naming this tag and attribute, and its result replaces the
             /// field, so later Get calls evaluate the compiled form.
             /// </summary>
             protected override void CompileExpression(ProgCompileContext compileContext)
             {
                 base.CompileExpression(compileContext);

                 _defaultValue = Compile("valdaza_listBase@defaultValue", _defaultValue, compileContext);
                 _forceHeader = Compile("valdaza_listBase@forceHeader", _forceHeader, compileContext);
                 _firstIndex = Compile("valdaza_listBase@firstIndex", _firstIndex, compileContext);
                 _lastIndex = Compile("valdaza_listBase@lastIndex", _lastIndex, compileContext);
             }

                    /// <summary>
                    /// The row actions are compiled in this later phase, after the base class's
                    /// after-this step, rather than with the value attributes in CompileExpression;
                    /// the cast back to UbiExpression assumes Compile keeps that type.
                    /// </summary>
                    public override void CompileExpressionAfterThis(ProgCompileContext compileContext)
                    {
                        base.CompileExpressionAfterThis(compileContext);

                        _rowBeginAction = (UbiExpression)Compile("valdaza_listBase@rowBeginAction", _rowBeginAction, compileContext);
                        _rowEndAction = (UbiExpression)Compile("valdaza_listBase@rowEndAction", _rowEndAction, compileContext);
                    }

                    /// <summary>
                    /// Applies the operation to the base first, then to each of the six expression
                    /// fields in declaration order. Because &amp;&amp; short-circuits, the first
                    /// false result stops the chain. For example, if ApplyTo returns false for
                    /// rowBeginAction, then rowEndAction, forceHeader, firstIndex and lastIndex are
                    /// not visited and the method returns false.
                    /// </summary>
                    public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
                    {
                        return       
                            true && 
                            base.PropagateOperationToExpression(operation, parameter) &&
                            operation.ApplyTo(GetExpression(_defaultValue), parameter) &&
                            operation.ApplyTo(GetExpression(_rowBeginAction), parameter) &&
                            operation.ApplyTo(GetExpression(_rowEndAction), parameter) &&
                            operation.ApplyTo(GetExpression(_forceHeader), parameter) &&
                            operation.ApplyTo(GetExpression(_firstIndex), parameter) &&
                            operation.ApplyTo(GetExpression(_lastIndex), parameter);
                    }

                    public valdaza_navigator Navigator { get; set; }

                    /// <summary>
                    /// Only UbiCollection sources yield a key: the value of HashCode2 turned into
                    /// text, so 1234 becomes "1234". Any other datasource, and null, gives the
                    /// empty string. The context argument does not affect the result.
                    /// </summary>
                    public static String GetSecondaryKey(ProgEvalContext ctx, UbiDatasource dataSource)
                    {
                        if (dataSource is UbiCollection)
                        {
                            return (dataSource as UbiCollection).HashCode2() + "";
                        }
                        return "";
                    }

                    /// <summary>
                    /// True when GetInitialValue reports a non-null initial value for firstIndex;
                    /// lastIndex plays no part in the test.
                    /// </summary>
                    public bool IsIntBound
                    {
                        get { return GetInitialValue(_firstIndex) != null; }
                    }

                    /// <summary>
                    /// Exposes the row action field as stored, compiled or not, without evaluating
                    /// it, unlike GetRowBeginAction.
                    /// </summary>
                    public Object RowBeginActionObject
                    {
                        get
                        {
                            return _rowBeginAction;
                        }
                    }

                    public Object RowEndActionObject
                    {
                        get
                        {
                            return _rowEndAction;
                        }
                    }

                    /// <summary>
                    /// List tags report LIST_RESOURCE as their sub-resource type, where the menu
                    /// tag reports MENU_RESOURCE.
                    /// </summary>
                    public override string SubResourceType
                    {
                        get
                        {
                            return ValdazaResourceStrings.LIST_RESOURCE;
                        }
                    }


                    /// <summary>
                    /// Renderer-facing wrapper that gives the same answer as GetForceHeader,
                    /// including true when the attribute is absent.
                    /// </summary>
                    public bool IsForceHeader(ProgEvalContext ctx)
                    {
                        return GetForceHeader(ctx);
                    }

                    /// <summary>
                    /// Children are kept, not ignored, when shown at design time.
                    /// </summary>
                    public override bool isIgnoreChildAtDesignTime()
                    {
                        return false;
                    }

                    /// <summary>
                    /// With a device element the base class renders as usual. With none, this
                    /// builds list data through ListHelper.InitListData and renders the whole list
                    /// through ListHelper.RenderList, passing itself both as the element and as the
                    /// renderer, then returns BLOCK_RENDERED.
                    /// </summary>
                    public override ValdazaRenderResult BeginRender(RenderingContext ctx, DeviceElement elm, HostControl hostControl, HostContainer parentHostContainer, bool contextChange)
                    {
                        if (elm != null)
                        {
                            return base.BeginRender(ctx, elm, hostControl, parentHostContainer, contextChange);
                        }
                        ListData listData = ListHelper.InitListData(ctx, this, true);
                        ListHelper.RenderList(this, ctx, this, true, listData);
                        return ValdazaRenderResult.BLOCK_RENDERED;
                    }

                    /// <summary>
                    /// In this class the list, row, header and footer callbacks have empty bodies,
                    /// so no structural markup comes from them and only RenderCell produces output.
                    /// </summary>
                    public void RenderListStart(RenderingContext ctx, ListData data)
                    {
                    }

                    public void RenderListEnd(RenderingContext ctx, ListData data)
                    {
                    }

                    public void RenderDefaultRow(RenderingContext ctx, ListData data)
                    {
                    }

                    public void RenderRowStart(RenderingContext ctx, RowData rowData, ListData data)
                    {
                    }

                    public void RenderRowEnd(RenderingContext ctx, RowData rowData, ListData data)
                    {
                    }

                    /// <summary>
                    /// Renders the cell's nested element through the render engine and skips cells
                    /// that have none, so an empty cell emits nothing.
                    /// </summary>
                    public void RenderCell(RenderingContext ctx, RowData rowData, CellData cellData, ListData data)
                    {
                        if (cellData.nextedElement != null)
                        {
                            ctx.RenderEngine.RenderElement(ctx, cellData.nextedElement, false, null, null, false);
                        }
                    }

                    public void RenderHeadersStart(RenderingContext ctx, ListData data)
                    {
                    }

                    public void RenderHeadersCell(RenderingContext ctx, CellData cellData, ListData data)
                    {
                    }

                    public void RenderHeadersEnd(RenderingContext ctx, ListData data)
                    {
                    }

                    public void RenderFootersStart(RenderingContext ctx, ListData data)
                    {
                    }

                    public void RenderFootersCell(RenderingContext ctx, CellData cellData, ListData data)
                    {
                    }

                    public void RenderFootersEnd(RenderingContext ctx, ListData data)
                    {
                    }

                    /// <summary>
                    /// Returns true unconditionally for this list element.
                    /// </summary>
                    public override bool DirectRefresh()
                    {
                        return true;
                    }
                }
            }
