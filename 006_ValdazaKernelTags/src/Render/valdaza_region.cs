namespace Valdaza.Kernel.Tags.Render
{
    using System;
    using System.ComponentModel;
    using Valdera.Desktop.Design;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Domains;
    using Sage.Shared.Core;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Tags.LayoutV2.Enums;

    /// <summary>
    /// This element provides an infrastructure for the new Web client layout engine based on the algorithm described
    /// in Masterpage_UIv3.doc.cont
    ///  
    /// Following attributes are evaluated in the inherited expression context ctx.<br />
    /// Two-dimensional (X & Y) attributes have pairs (x|y), (left|top), (right|bottom).
    /// 
    /// stretch domain boolean;
    /// regionAlign = align | left | top | right | bottom; // where to align regions
    /// 
    /// left = {0 | integer} region;
    /// minLeft = {0 | integer} region;
    /// maxLeft = {0 | integer} region;
    /// 
    /// top = {0 | integer} region;
    /// minTop = {0 | integer} region;
    /// maxTop = {0 | integer} region;
    /// 
    /// right = {0 | integer} region;
    /// minRight = {0 | integer} region;
    /// maxRight = {0 | integer} region;
    /// 
    /// bottom = {0 | integer} region;
    /// minBottom = {0 | integer} region;
    /// maxBottom = {0 | integer} region;
    /// </summary>
    public sealed class valdaza_region : ValdazaRenderContainerElement
    {
        // name of the attributes
        public static readonly string PARAM_LEFT   = "left";
        /// <summary>
        /// These attribute name constants are not referenced in this class.
        /// </summary>
        public static readonly string PARAM_TOP    = "top";
        public static readonly string PARAM_RIGHT  = "right";
        public static readonly string PARAM_BOTTOM = "bottom";

        // alignment constants
        public const int ALIGN_LEFT   = 0;
        /// <summary>
        /// The alignment codes run from 0 to 3, with 4 meaning unspecified. ALIGN_MAX is 5, one
        /// past the last code, which suits array sizing or bounds checks.
        /// </summary>
        public const int ALIGN_TOP    = 1;
        public const int ALIGN_RIGHT  = 2;
        public const int ALIGN_BOTTOM = 3;
        public const int ALIGN_UNSPECIFIED = 4;
        public const int ALIGN_MAX = 5;

        // placement constants
        public const int REGION_LEFT     = 0;
        /// <summary>
        /// The placement codes run from 0 to 4 (left, top, right, bottom, contents). REGION_MAX is
        /// 5, their count.
        /// </summary>
        public const int REGION_TOP      = 1;
        public const int REGION_RIGHT    = 2;
        public const int REGION_BOTTOM   = 3;
        public const int REGION_CONTENTS = 4;
        public const int REGION_MAX = 5;
        /// <summary>
        /// The factory is declared after the constants and used by the constructor through the base
        /// class.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_region", "region", "valdaza-render", typeof(valdaza_region));

        #region Construction
        /// <summary>
        /// Constructs a new instance of a valdaza_region element.
        /// </summary>
        /// <param name="parent">Parent of this element.</param>
        public valdaza_region(object parent) : base(FACTORY, parent) { }
        #endregion
        #region Factory
        /// <summary>
        /// Designer strings come from the shared generic resource.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        new public class Factory : ValdazaRenderContainerElement.Factory
        {
            #region Construction
            /// <summary>
            /// The three regional properties are added after the container base factory's own
            /// properties.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // The designer name "regionAlign" is paired with the tag name "align", so the
                // markup attribute is "align".
                RegionAlignProperty = new UbiValdazaProperty(this, "regionAlign", "align", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaRegionAlignEnum), true));
                // Likewise "zRegIndex" is paired with the tag name "zIndex".
                ZRegIndexProperty = new UbiValdazaProperty(this, "zRegIndex", "zIndex", UbiCSharpEnum.Domain.MakeDomain(typeof(ValdazaRegionZIndexEnum), true));
                // stretch is an expression string in Pattern mode. UbiBooleanConverter on the
                // property gives it a boolean editor in the grid.
                StretchProperty = new UbiValdazaProperty(this, "stretch", "stretch", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Pattern);
            }
            #endregion
            #region UbiClass Overrides
            /// <summary>
            /// Creates a new instance of the object described by this factory.
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override UbiSerializableObject CreateObject(object parent)
            { return new valdaza_region(parent); }
            /// <summary>
            /// The designer may edit this tag.
            /// </summary>
            public override bool IsEditEnabled
            { get { return true; } }
            /// <summary>
            /// Concrete, so the factory creates instances.
            /// </summary>
            public override bool IsAbstract
            { get { return false; } }
            #endregion
            // attributes of the regional api
            public readonly UbiValdazaProperty RegionAlignProperty;
            /// <summary>
            /// Kept as fields so the editor can reach each property meta object.
            /// </summary>
            public readonly UbiValdazaProperty ZRegIndexProperty;
            public readonly UbiValdazaProperty StretchProperty;
        }
        #endregion
        #region valdaza_region Members

        /// <summary>
        /// Defines the regional alignment of this element inside the root frame of the viewport.
        /// </summary>
        [Category("Format")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public ValdazaRegionAlignEnum? RegionAlign { get; set; }

        /// <summary>
        /// Null means no alignment was set.
        /// </summary>
        public ValdazaRegionAlignEnum? GetRegionAlign()
        {
            return RegionAlign;
        }

        /// <summary>
        /// Defines the z-index of the region to take into account regions superposition.
        /// </summary>
        [Category("Format")]
        [TypeConverter(typeof(UbiNullEnumConverter))]
        public ValdazaRegionZIndexEnum? ZRegIndex { get; set; }

        /// <summary>
        /// Null means no z-index was set.
        /// </summary>
        public ValdazaRegionZIndexEnum? GetZRegIndex()
        {
            return ZRegIndex;
        }

        /// <summary>
        /// Defines if this element should be stretched to occupy all the available region or not.
        /// </summary>
        private object _stretch;
        /// <summary>
        /// The string is shown through a boolean converter, but is stored and compiled as an
        /// expression.
        /// </summary>
        [Category("Format")]
        [TypeConverter(typeof(UbiBooleanConverter))]
        public string Stretch
        {
            // Formats the stored value back to attribute text.
            get { return Format(_stretch); }
            // Re-parsing drops any compiled form until the next compile.
            set { _stretch = ValdazaElement.Parse(value); }
        }

        /// <summary>
        /// Gets the value in output contexts.
        /// </summary>
        /// <param name="evalCtx">Evaluation context.</param>
        /// <returns>The value of the stretch property.</returns>
        public bool GetStretch(ProgEvalContext evalCtx)
        {
            // An unset stretch attribute yields false without evaluating anything.
            if (_stretch == null)
            {
                return false;
            }
            // Evaluated as a boolean in the current render context.
            return ValdazaElement.GetBooleanValue(_stretch, evalCtx);
        }
        #endregion

        #region ValdazaElement Overrides
        /// <summary>
        /// The base is compiled first, then stretch. RegionAlign and ZRegIndex are plain enums and
        /// are not compiled.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // Compile our properties' expressions
            base.CompileExpression(compileContext);
            _stretch = ValdazaElement.Compile("valdaza_region@stretch", _stretch, compileContext);
        }

        /// <summary>
        /// Applies the operation to the expression of this element's property if the operation asks for propagation.
        /// </summary>
        /// <param name="operation">UbiOperation to apply.</param>
        /// <param name="parameter">Parameter of the operation.</param>
        /// <returns>True if the operation should propagate to parent elements and collections.</returns>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // Starts true so that the base is always visited.
            bool bDoRecurse = true;

            // The base is visited first. A false result skips the stretch expression.
            bDoRecurse = bDoRecurse && base.PropagateOperationToExpression(operation, parameter);
            // Runs only while the base has returned true.
            bDoRecurse = bDoRecurse && operation.ApplyTo(ValdazaElement.GetExpression(_stretch), parameter);
            return bDoRecurse;
        }
        #endregion
    }
}
