namespace Valdaza.Kernel.Tags.Render
{
    using System;
    using System.ComponentModel;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Expressions;
    using Sage.Shared.Core;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.Resource;

    /// <summary>
    /// Element that renders as an print icon.
    /// 
    /// <!ATTLIST valdaza_print			image			CDATA  #IMPLIED>
    /// </summary>
    public class valdaza_print : ValdazaRenderElement
    {
        /// <summary>
        /// Static factory for the print tag, shared by all instances and passed to the base
        /// constructor.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_print", "print", "valdaza-render", typeof(valdaza_print));

        #region Construction
        /// <summary>
        /// Constructs a new instance of a valdaza_print element.
        /// </summary>
        /// <param name="parent">Parent of this element.</param>
        public valdaza_print(object parent) : base(FACTORY, parent)
        {}

        /// <summary>
        /// Designer strings come from the shared generic resource.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        new public class Factory : ValdazaRenderElement.Factory
        {
            #region Construction
            /// <summary>
            /// The only tag-specific property is "image", a string in Pattern mode so it can hold
            /// an expression.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                ImageProperty = new UbiValdazaProperty(this, "image", "image", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Pattern);
            }
            #endregion
            #region UbiClass Overrides
            /// <summary>
            /// Creates a new instance of the object described by this factory.
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override UbiSerializableObject CreateObject(object parent)
            { return new valdaza_print(parent); }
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
            // attributes of HTML image element specific to this element
            public readonly UbiValdazaProperty ImageProperty;
        }
        #endregion
        #region valdaza_print Members

        /// <summary>
        /// Parsed on set, compiled in CompileExpression and evaluated in GetImage.
        /// </summary>
        private object _image;
        /// <summary>
        /// Gets or sets the image expressed in an input context with the GetImage accessor.
        /// </summary>
        [Category("BaseParameter")]
        public string Image
        {
            // Formats the stored value back to attribute text.
            get { return Format(_image); }
            // Re-parsing replaces the compiled expression until the next compile.
            set { _image = ValdazaElement.Parse(value); }
        }

        /// <summary>
        /// Gets the image in output contexts.
        /// </summary>
        /// <param name="evalCtx">Evaluation context.</param>
        /// <returns>Image.</returns>
        public string GetImage(ProgEvalContext evalCtx)
        {
            // When no image attribute was ever set, a fixed icon name is returned and nothing is
            // evaluated.
            return ((_image == null) ? "icon_print" : ValdazaElement.GetStringValue(_image, evalCtx));
        }
        #endregion

        #region ValdazaElement Overrides
        /// <summary>
        /// The base is compiled first, then the image expression is swapped for its compiled form.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // Compile our properties' expressions
            base.CompileExpression(compileContext);
            _image = ValdazaElement.Compile("valdaza_print@image", _image, compileContext);
        }

        /// <summary>
        /// Applies the operation to the expression of this element's property if the operation asks for propagation.
        /// </summary>
        /// <param name="operation">UbiOperation to apply.</param>
        /// <param name="parameter">Parameter of the operation.</param>
        /// <returns>True if the operation should propagate to parent elements and collections.</returns>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // The base result gates the image expression: if the base returns false, the image is
            // never visited.
            bool bDoRecurse = true;

            // The base is visited first.
            bDoRecurse = bDoRecurse && base.PropagateOperationToExpression(operation, parameter);
            // Reached only while the base result is true.
            bDoRecurse = bDoRecurse && operation.ApplyTo(ValdazaElement.GetExpression(_image), parameter);
            return bDoRecurse;
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Hidden from the property grid. It reports this element as a page resource.
        /// </summary>
        [Browsable(false)]
        public override string ResourceType
        {
            get { return ValdazaResourceStrings.PAGE_RESOURCE; }
        }
        #endregion
    }
}
