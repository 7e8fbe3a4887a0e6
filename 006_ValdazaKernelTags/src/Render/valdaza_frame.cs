/*
 * Registers the sealed frame tag under the "valdaza-render" prefix as a concrete publication
 * object with no attributes of its own. Its constructor always uses the static FACTORY, its
 * compile and propagate overrides defer to the base, and its factory builds instances directly.
 */
using Sage.Shared.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags.Publications.Helpers;
using Valdaza.Kernel.Tags.Publications.Interface;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using System;
using System.Drawing.Design;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Render
{
    public sealed class valdaza_frame : ValdazaRenderPublicationObject, IFrame
    {

        public static valdaza_frame.Factory FACTORY = new valdaza_frame.Factory("valdaza_frame", "frame", "valdaza-render", typeof(valdaza_frame));

        public valdaza_frame(object parent)
            : base(FACTORY, parent)
        {

        }

        protected override void CompileExpression(Valdaza.Kernel.Core.Compiler.ProgCompileContext compileContext)
        {
            base.CompileExpression(compileContext);

        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter)
        {
            return base.PropagateOperationToExpression(operation, parameter);
        }

        /// <summary>
        /// Explicit interface implementation, reachable only through an IPubObject reference, that
        /// returns the base element's name for the given context.
        /// </summary>
        string IPubObject.GetName(Valdaza.Kernel.Core.Compiler.ProgEvalContext ctx)
        {
            return base.GetName(ctx);
        }

        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public new class Factory : ValdazaRenderPublicationObject.Factory
        {
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {

            }

            /// <summary>
            /// Each call creates a new frame owned by the given parent.
            /// </summary>
            public override UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_frame(parent);
            }

            public override bool IsEditEnabled
            {
                get
                {
                    return false;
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
    }
}
