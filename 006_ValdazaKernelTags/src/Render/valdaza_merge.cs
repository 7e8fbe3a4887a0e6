/*
 * Defines a render tag registered as "merge" under the "valdaza-render" prefix, with no attributes
 * of its own. Its factory only creates instances and marks the tag as editable and not abstract.
 * Compilation and operation propagation go straight to the base chained element, and its
 * sub-resource type is the data source extension resource.
 */
using System;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// Summary description for valdaza_merge render tag
    /// </summary>
    public sealed class valdaza_merge : ValdazaRenderChainedElement
    {
        #region attributes

        [GlobalizedObjectAttribute("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderChainedElement.Factory
        {
            /// <summary>
            /// No properties are registered because this tag adds no attributes beyond those of its
            /// base.
            /// </summary>
            public Factory(String name, String valdazaTagName, String valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
	        }

            public override UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_merge(parent);
            }

            public override bool IsEditEnabled
            {
                get
                {
                    return true;
                }
            }

            public override bool IsAbstract
            {
                get
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The factory registers the tag as "merge" under the "valdaza-render" prefix.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_merge", "merge", "valdaza-render", typeof(valdaza_merge));

        #endregion

        public valdaza_merge(Object parent) : base(FACTORY, parent) { }

        #region ValdazaElement methods

        /// <summary>
        /// There are no fields of its own to compile, so only the base class expressions are
        /// compiled.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext)
        {
            base.CompileExpression( compileContext );
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
	        return base.PropagateOperationToExpression(operation, parameter);
        }

        /// <summary>
        /// Reports the data source extension type, unlike the menu and page types used by the
        /// sibling tags.
        /// </summary>
        public override String SubResourceType
        {
	        get { return ValdazaResourceStrings.DATASOURCE_EXT_RESOURCE; }
        }

        #endregion
    }
}
