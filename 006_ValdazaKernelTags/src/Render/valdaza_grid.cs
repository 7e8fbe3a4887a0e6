using Sage.Shared.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using System;
using System.Drawing.Design;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Render
{
    /// <summary>
    /// Grid tag: a concrete list element that adds nothing to valdaza_listBase. All compile and
    /// propagate behaviour comes from the base.
    /// </summary>
    public sealed class valdaza_grid : valdaza_listBase
    {

        public static valdaza_grid.Factory FACTORY = new valdaza_grid.Factory("valdaza_grid", "grid", "valdaza-render", typeof(valdaza_grid));

        public valdaza_grid(object parent)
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

        [GlobalizedObject("Valdaza.Kernel.Tags.Render.ValdazaGenericStringsBase")]
        public new class Factory : valdaza_listBase.Factory
        {
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {

            }

            /// <summary>
            /// Each grid tag parsed from markup creates a new valdaza_grid bound to the given parent
            /// through this method.
            /// </summary>
            public override UbiSerializableObject CreateObject(object parent)
            {
                return new valdaza_grid(parent);
            }

            public override bool IsEditEnabled
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Not abstract, which is why CreateObject returns an instance instead of throwing.
            /// </summary>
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
