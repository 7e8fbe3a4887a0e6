namespace Valdaza.Kernel.Tags.Render
{
    using System;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Expressions;
    using Sage.Shared.Core;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.CoreEnums;
    using Valdaza.Kernel.Core.Compiler;

    /// <summary>
    /// Element that renders as an &lt;hr /> separator.
    /// Element MIGHT need to store properties/metaproperties for option it's HTML &lt;hr /> element can render.
    /// </summary>
    public sealed class valdaza_separator : ValdazaRenderElement
    {
        /// <summary>
        /// Static factory for the separator tag, passed to every instance's base constructor.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_separator", "separator", "valdaza-render", typeof(valdaza_separator));

        #region Construction
        /// <summary>
        /// Constructs a new instance of a valdaza_separator element.
        /// </summary>
        /// <param name="parent">Parent of this element.</param>
        public valdaza_separator(object parent) : base(FACTORY, parent)
        {}

        /// <summary>
        /// Designer strings come from the shared generic resource.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        new public class Factory : ValdazaRenderElement.Factory
        {
            #region Construction
            /// <summary>
            /// This adds no properties of its own.
            /// </summary>
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp) { }
            #endregion
            #region UbiClass Overrides
            /// <summary>
            /// Creates a new instance of the object described by this factory.
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override UbiSerializableObject CreateObject(object parent)
            { return new valdaza_separator(parent); }
            /// <summary>
            /// The designer may edit this tag, even though it has no properties of its own.
            /// </summary>
            public override bool IsEditEnabled
            { get { return true; } }
            /// <summary>
            /// Concrete, so the factory creates instances.
            /// </summary>
            public override bool IsAbstract
            { get { return false; } }
            #endregion
        }
        #endregion

        #region ValdazaElement Overrides
        /// <summary>
        /// Only the inherited expressions are compiled.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            // Compile our properties' expressions
            base.CompileExpression(compileContext);
        }

        /// <summary>
        /// Applies the operation to the expression of this element's property if the operation asks for propagation.
        /// </summary>
        /// <param name="operation">UbiOperation to apply.</param>
        /// <param name="parameter">Parameter of the operation.</param>
        /// <returns>True if the operation should propagate to parent elements and collections.</returns>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            // The result is exactly the base result.
            return base.PropagateOperationToExpression(operation, parameter);
        }
        #endregion
    }
}
