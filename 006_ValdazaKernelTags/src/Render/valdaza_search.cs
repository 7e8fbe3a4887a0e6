namespace Valdaza.Kernel.Tags.Render
{
    using System;
    using System.ComponentModel;
    using Valdera.Kernel.Domains;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Expressions;
    using Sage.Shared.Core;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Compiler;
    using Valdera.Desktop.Design;

    /// <summary>
    /// Element that renders to an HTML input type="text".
    /// </summary>
    public sealed class valdaza_search : valdaza_formelement
    {
        /// <summary>
        /// Static factory for the search tag, passed to every instance's base constructor.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_search", "search", "valdaza-render", typeof(valdaza_search));

        #region Construction
        /// <summary>
        /// Constructs a new instance of a valdaza_search element.
        /// </summary>
        /// <param name="parent">Parent of this element.</param>
        public valdaza_search(object parent) : base(FACTORY, parent)
        {}

        /// <summary>
        /// Designer strings come from the shared generic resource.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        new public class Factory : valdaza_formelement.Factory
        {
            #region Construction
            /// <summary>
            /// The AutoComplete property is added after the form-element base properties.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
                // The property name is capitalised, unlike the other tags' attributes, so markup
                // must use "AutoComplete".
                AutoCompleteProperty = new UbiValdazaProperty(this, "AutoComplete", "AutoComplete", UbiString.DefaultDomain, ValdazaExpressionModeEnum.Pattern);
            }
            #endregion
            #region UbiClass Overrides
            /// <summary>
            /// Creates a new instance of the object described by this factory.
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override UbiSerializableObject CreateObject(object parent)
            { return new valdaza_search(parent); }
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
            // attributes of HTML input element specific to type="text"
            // adding a reference to a metaproperty, to be used by the editor to identify and interact with the property meta object
            public readonly UbiValdazaProperty AutoCompleteProperty;
        }
        #endregion

        #region ValdazaElement Overrides
        /// <summary>
        /// The base is compiled first, then the AutoComplete text is parsed and swapped for its
        /// compiled form.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // Compile our properties' expressions
            base.CompileExpression(compileContext);
            if (AutoComplete is string)
                AutoComplete = ValdazaElement.Parse((string)AutoComplete);
            AutoComplete = ValdazaElement.Compile("valdaza_search@AutoComplete", AutoComplete, compileContext);
        }

        /// <summary>
        /// Applies the operation to the expression of this element's property if the operation asks for propagation.
        /// </summary>
        /// <param name="operation">UbiOperation to apply.</param>
        /// <param name="parameter">Parameter of the operation.</param>
        /// <returns>True if the operation should propagate to parent elements and collections.</returns>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // The AutoComplete value is not visited by operations; only the base is.
            return base.PropagateOperationToExpression(operation, parameter);
        }
        #endregion

        #region valdaza_search Members
        #region AutoComplete
        /// <summary>
        /// Gets or sets a Boolean value that indicates whether callback auto-complete is enabled.
        /// </summary>
        [System.ComponentModel.Category("BaseParameter")]
        public object AutoComplete { get; set; }

        /// <summary>
        /// Gets the AutoComplete in output contexts.
        /// </summary>
        /// <param name="evalCtx">Evaluation context.</param>
        /// <returns>Autocomplete flag.</returns>
        public bool GetAutoComplete(ProgEvalContext evalCtx)
        {
            // An unset value means auto-complete is off.
            if (AutoComplete == null)
            {
                return false;
            }

            // The value, evaluated in the context, reads as a boolean (true/yes, false/no).
            return ValdazaElement.GetBooleanValue(AutoComplete, evalCtx);
        }
        #endregion
        #endregion
    }
}
