namespace Valdaza.Kernel.Tags.Render
{
    using System;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Expressions;
    using Sage.Shared.Core;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Tags.Enum;
    using Valdera.Desktop.Design;

    /// <summary>
    /// valdaza_progressbar &lt; valdaza_renderaction
    /// </summary>
    public sealed class valdaza_progressbar : ValdazaRenderActionElement
    {
        #region Construction
        /// <summary>
        /// Constructs a new instance of a valdaza_progressbar.
        /// </summary>
        /// <param name="parent">Parent of this element.</param>
        public valdaza_progressbar(object parent) : base(FACTORY, parent) { }

        /// <summary>
        /// Static factory for the progressbar tag, passed to every instance's base constructor.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_progressbar", "progressbar", "valdaza-render", typeof(valdaza_progressbar));

        /// <summary>
        /// Designer strings come from the shared generic resource.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        new public class Factory : ValdazaRenderActionElement.Factory
        {
            #region Construction
            /// <summary>
            /// The property definitions are added after the render-action base factory has been set
            /// up.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // No expression mode is given here, unlike "value". WidgetType is also stored as
                // plain text and never compiled.
                WidgetTypeProperty = new UbiValdazaProperty(this, "widgetType", "widgetType", UbiString.DefaultDomain);
                // Pattern mode lets "value" hold an expression that is evaluated at render time.
                ValueProperty = new UbiValdazaProperty(this, "value", "value", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Pattern);
            }
            #endregion
            #region UbiClass Overrides
            /// <summary>
            /// Creates a new instance of the object described by this factory.
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override UbiSerializableObject CreateObject(object parent)
            { return new valdaza_progressbar(parent); }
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
            // adding a reference to a metaproperty, to be used by the editor to identify and interact with the property meta object
            public readonly UbiValdazaProperty WidgetTypeProperty;
            /// <summary>
            /// Kept as a field so the editor can find the property meta object.
            /// </summary>
            public readonly UbiValdazaProperty ValueProperty;
        }
        #endregion

        #region valdaza_progressbar Members

        /// <summary>
        /// Gets or sets the option 'widgetType' of the element.
        /// </summary>
        [System.ComponentModel.Category("BaseParameter")]
        public string WidgetType { get; set; }

        /// <summary>
        /// Returns the raw text as written; no evaluation context is involved.
        /// </summary>
        public string GetWidgetType()
        {
            return WidgetType;
        }

        /// <summary>
        /// Parsed on set, compiled in CompileExpression and evaluated in GetValue.
        /// </summary>
        private object _value;
        /// <summary>
        /// Gets or sets the option 'value' of the element.
        /// </summary>
        [System.ComponentModel.Category("BaseParameter")]
        public string Value
        {
            // Formats the stored value back to attribute text.
            get { return Format(_value); }
            // Re-parsing drops any compiled form until the next compile.
            set { _value = ValdazaElement.Parse(value); }
        }

        /// <summary>
        /// Gets the value in output contexts.
        /// </summary>
        /// <param name="evalCtx">Evaluation context.</param>
        /// <returns>Value.</returns>
        public string GetValue(ProgEvalContext evalCtx)
        {
            // The result depends on the render context passed in.
            return ValdazaElement.GetStringValue(_value, evalCtx);
        }
        #endregion

        #region ValdazaElement Overrides
        /// <summary>
        /// Only "value" is compiled; WidgetType stays literal text.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // Compile our properties' expressions
            base.CompileExpression(compileContext);
            _value = ValdazaElement.Compile("valdaza_progressbar@value", _value, compileContext);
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

            // The base is visited first. A false result skips the value expression.
            bDoRecurse = bDoRecurse && base.PropagateOperationToExpression(operation, parameter);
            // Runs only while the base has returned true.
            bDoRecurse = bDoRecurse && operation.ApplyTo(ValdazaElement.GetExpression(_value), parameter);
            return bDoRecurse;
        }
        #endregion
    }
}
