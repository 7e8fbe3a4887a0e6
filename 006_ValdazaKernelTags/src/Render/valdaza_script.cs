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
    using Valdaza.Kernel.Core.Resource;
    using Valdaza.Kernel.Tags.Script;

    /// <summary>
    /// valdaza_script &lt; valdaza_renderchained [ {valdaza_#script} ]
    /// </summary>
    public sealed class valdaza_script : ValdazaRenderChainedElement
    {
        /// <summary>
        /// Static factory for the script tag, passed to every instance's base constructor.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_script", "script", "valdaza-render", typeof(valdaza_script));

        #region Construction
        /// <summary>
        /// Constructs a new instance of a valdaza_script.
        /// </summary>
        /// <param name="parent">Parent of this element.</param>
        public valdaza_script(object parent) : base(FACTORY, parent) { }

        /// <summary>
        /// Designer strings come from the shared generic resource.
        /// </summary>
        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        new public class Factory : ValdazaRenderChainedElement.Factory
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
            { return new valdaza_script(parent); }
            /// <summary>
            /// False keeps this tag out of the designer's editing.
            /// </summary>
            public override bool IsEditEnabled
            { get { return false; } }
            /// <summary>
            /// Still concrete, so the factory creates instances when pages are loaded.
            /// </summary>
            public override bool IsAbstract
            { get { return false; } }
            #endregion
        }
        #endregion

        #region ValdazaElement Overrides
        /// <summary>
        /// There are no properties of its own, so only the base is compiled.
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

        /// <summary>
        /// Gets the element that declares itself as a script type.
        /// </summary>
        /// <param name="index">Index of the child element.</param>
        /// <returns>The child element at the requested index or null if it's not a script element.</returns>
        public ValdazaScript GetScript(int index)
        {
            // The index range is whatever the base GetChild accepts.
            object script = base.GetChild(index);

            // Children that are not scripts give null instead of throwing, so callers must check
            // for null.
            return ((script is ValdazaScript) ? (ValdazaScript)script : null);
        }

        #region Overrides
        /// <summary>
        /// Children of this element are classed as script resources.
        /// </summary>
        public override string SubResourceType
        {
            get { return ValdazaResourceStrings.SCRIPT_RESOURCE; }
        }
        #endregion
    }
}
