/*
 * Defines the pageParams tag, a conditional element with no properties of its own. Each of its
 * overrides only calls the base, so compiling and operation propagation behave exactly as in
 * ValdazaConditionalElement. Its factory registers the tag under the valdaza-render prefix, marks
 * it editable and not abstract, and creates a new valdaza_page_params for the given parent.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.CoreElements;
using System.CodeDom;
using Valdera.Desktop.Design;
using Valdaza.Kernel.Core.Compiler;
using Sage.Shared.Core;

namespace Valdaza.Kernel.Tags.Render
{
    public sealed class valdaza_page_params : ValdazaConditionalElement
    {
        public valdaza_page_params(object parent)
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

        public override void CompileI(ProgCompileContext compileContext, bool ignoreChild)
        {
            base.CompileI(compileContext, ignoreChild);
        }

        /// <summary>
        /// Static instance that ties the tag name pageParams to this type.
        /// </summary>
        public static Factory FACTORY = new Factory("valdaza_page_params", "pageParams", "valdaza-render", typeof(valdaza_page_params));
        [GlobalizedObjectAttribute("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public class Factory : ValdazaConditionalElement.Factory
        {
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
            }

            public override UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_page_params(parent);
            }

            public override bool IsEditEnabled
            {
                get { return true; }
            }

            public override bool IsAbstract
            {
                get { return false; }
            }
        }
    }

}
