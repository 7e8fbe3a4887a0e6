/*
 * Concrete frame tag: a publication item that also acts as its own layout element. Its compile,
 * propagate and GetName members forward to ValdazaPublicationItem, and the nested Factory builds
 * new frames through CreateObject.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Tags.Publications.Interface;

namespace Valdaza.Kernel.Tags.Publications
{
    public sealed class ValdazaFrame : ValdazaPublicationItem, IFrame, IPubObject, IPubLayoutElement
    {
        /// <summary>
        /// Tag "frame" in the "valdaza-publication" namespace; Init also registers it under the alias
        /// "valdaza-publication:frame".
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaFrame", "frame", "valdaza-publication", typeof(ValdazaFrame));

        /// <summary>
        /// Every instance is tied to the static FACTORY, whichever factory object called
        /// CreateObject.
        /// </summary>
        public ValdazaFrame(object parent) : base(FACTORY, parent)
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
        /// Returns the frame itself, since the class implements IPubLayoutElement directly.
        /// </summary>
        public IPubLayoutElement LayoutElement => this;

        /// <summary>
        /// Explicit implementation, so GetName called through an IPubObject reference goes to the
        /// base element's name lookup.
        /// </summary>
        string IPubObject.GetName(ProgEvalContext ctx)
        {
            return base.GetName(ctx);
        }
        
        public class Factory : ValdazaPublicationItem.Factory
        {
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
            }

            public override UbiSerializableObject CreateObject(object parent)
            {
                return new ValdazaFrame(parent);
            }

            /// <summary>
            /// Not abstract, so CreateObject can allocate, unlike the base item factory that
            /// throws; editing is off.
            /// </summary>
            public override bool IsEditEnabled => false;

            public override bool IsAbstract => false;
        }
    }
}
