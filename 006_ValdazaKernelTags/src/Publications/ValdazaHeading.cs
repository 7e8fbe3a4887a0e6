/*
 * Heading tag whose children are read as frames, by index or by name; counts and lookups come
 * straight from the element's child list.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Tags.Publications.Interface;

namespace Valdaza.Kernel.Tags.Publications
{
    public sealed class ValdazaHeading : ValdazaPublicationItem, IHeading, IPubObject
    {
        /// <summary>
        /// Tag "heading" under "valdaza-publication"; PublicationsTagsPackage.Init also registers
        /// it as "valdaza-publication:heading".
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaHeading", "heading", "valdaza-publication", typeof(ValdazaHeading));

        public ValdazaHeading(object parent) : base(FACTORY, parent)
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
        /// Counts all children, not only frames.
        /// </summary>
        public int FrameCount => ChildrenCount;

        public IFrame GetFrame(int index)
        {
            // Cast rule: a child that is not an IFrame throws InvalidCastException, and a null
            // child is returned as null.
            return (IFrame)GetChild(index);
        }

        public IFrame GetFrame(string frameName)
        {
            // The name lookup is left to GetChild, and the result goes through the same cast.
            return (IFrame) GetChild(frameName);
        }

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
                return new ValdazaHeading(parent);
            }

            /// <summary>
            /// Concrete and not editable; CreateObject returns a new heading.
            /// </summary>
            public override bool IsEditEnabled => false;

            public override bool IsAbstract => false;
        }
    }
}
