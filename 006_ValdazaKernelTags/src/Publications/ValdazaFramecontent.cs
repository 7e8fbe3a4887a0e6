/*
 * Concrete tag for a frame's content element. It reports the publications resource type like the
 * other publication elements, and its overrides forward straight to ValdazaElement.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Tags.Publications
{
    public sealed class ValdazaFramecontent : ValdazaElement
    {
        /// <summary>
        /// Same resource type as ValdazaPublicationItem and ValdazaPublication, which groups this
        /// element with them.
        /// </summary>
        public override string ResourceType => ValdazaResourceStrings.PUBLICATIONS_RESOURCE;

        /// <summary>
        /// Unlike the other items, frame content derives straight from ValdazaElement, so it is not an
        /// IPubObject.
        /// </summary>
        public static Factory FACTORY = new Factory( "ValdazaFrameContent", "framecontent", "valdaza-publication", typeof(ValdazaFramecontent));

        /// <summary>
        /// Bound to the static FACTORY, whatever factory created it.
        /// </summary>
        public ValdazaFramecontent(object parent) : base(FACTORY, parent)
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
        /// Concrete factory: CreateObject always builds a ValdazaFramecontent and IsAbstract is
        /// false, while editing stays disabled.
        /// </summary>
        public class Factory : ValdazaElement.Factory
        {
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
            }

            public override UbiSerializableObject CreateObject(object parent)
            {
                return new ValdazaFramecontent(parent);
            }

            public override bool IsEditEnabled => false;

            public override bool IsAbstract => false;
        }
    }
}
