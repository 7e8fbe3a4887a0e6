/*
 * Defines the xml render tag, a render element with no properties of its own whose overrides only
 * call the base. Compiling and operation propagation therefore behave as in ValdazaRenderElement.
 * Its factory registers the tag under the valdaza-render prefix and creates instances, but, unlike
 * the validate and pageParam tags, reports IsEditEnabled as false.
 */
using System;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Operation;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tags.Dictionaries.Helpers;
using Valdaza.Kernel.Tags.Progs;
using Valdaza.Kernel.Tags.Progs.Helpers;
using Valdera.Desktop.Design;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Render
{
    public sealed class valdaza_xml : ValdazaRenderElement
    {
        public valdaza_xml(object parent)
            : base(FACTORY, parent)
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
        /// Static instance that ties the tag name xml to this type.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_xml", "xml", "valdaza-render", typeof(valdaza_xml));
        [GlobalizedObjectAttribute("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaRenderElement.Factory
        {
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
            }

            public override UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_xml(parent);
            }

            /// <summary>
            /// False here, where the other tags in this namespace return true.
            /// </summary>
            public override bool IsEditEnabled
            {
                get { return false; }
            }

            public override bool IsAbstract
            {
                get { return false; }
            }
        }
    }

}
