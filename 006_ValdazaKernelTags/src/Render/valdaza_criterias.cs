/*
 * Defines the render action element for the "criterias" tag together with the factory that creates
 * it. Compilation and operation propagation pass straight to the base element, so this type's own
 * behavior comes only from its factory settings, which mark it as editable and concrete.
 */
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Sage.Shared.Core;

using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;

namespace Valdaza.Kernel.Tags.Render
{
    public sealed class valdaza_criterias : ValdazaRenderActionElement
    {
        public valdaza_criterias(object parent) : base(FACTORY, parent)
        {
        }

        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            return base.PropagateOperationToExpression(operation, parameter);
        }

        /// <summary>
        /// Registered with the tag name "criterias" under the "valdaza-render" prefix, the name its
        /// device element is found by.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_criterias", "criterias", "valdaza-render", typeof(valdaza_criterias));

        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderActionElement.Factory
        {
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
            }

            /// <summary>
            /// Builds a new element owned by the given parent; the static FACTORY registers this
            /// type, so instances made through it come from here.
            /// </summary>
            public override UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_criterias(parent);
            }

            /// <summary>
            /// Editing is enabled here, unlike the script resource factory, which returns false.
            /// </summary>
            public override bool IsEditEnabled => true;

            public override bool IsAbstract => false;
        }
    }
}
