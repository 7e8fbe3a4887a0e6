/*
 * Paper tag whose children are read as headings, by index or by name. CurrentHeading always
 * returns the fixed name "head1"; the heading a user picked for a widget is kept in
 * ValdazaPaperState, not here.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Tags.Publications.Interface;

namespace Valdaza.Kernel.Tags.Publications
{
    public sealed class ValdazaPaper : ValdazaPublicationItem, IPaper, IPubObject
    {
        /// <summary>
        /// Init also registers this factory under the alias "valdaza-publication:paper".
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaPaper", "paper", "valdaza-publication", typeof(ValdazaPaper));

        public ValdazaPaper(object parent) : base(FACTORY, parent)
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
        /// Every child counts, whatever its type.
        /// </summary>
        public int HeadingCount => ChildrenCount;

        public string CurrentHeading => "head1";

        public IHeading GetHeading(int index)
        {
            // Direct cast: a child that is not an IHeading throws InvalidCastException, and null
            // passes through as null.
            return (IHeading)GetChild(index);
        }

        public IHeading GetHeading(string headingName)
        {
            // Same cast after the named lookup in GetChild.
            return (IHeading)GetChild(headingName);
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
                return new ValdazaPaper(parent);
            }

            /// <summary>
            /// Concrete, so CreateObject returns a new paper; editing is disabled.
            /// </summary>
            public override bool IsEditEnabled => false;

            public override bool IsAbstract => false;
        }
    }
}
