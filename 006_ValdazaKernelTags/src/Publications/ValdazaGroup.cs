/*
 * Group tag in the publication tree whose children are read as papers, by position or by name,
 * through the element child API. DefaultPaper is a fixed name and is independent of the
 * DefaultPaper held by ValdazaGroupState.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Tags.Publications.Interface;

namespace Valdaza.Kernel.Tags.Publications
{
    public sealed class ValdazaGroup : ValdazaPublicationItem, IGroup, IPubObject
    {
        public static Factory FACTORY = new Factory("ValdazaGroup", "group", "valdaza-publication", typeof(ValdazaGroup));

        public ValdazaGroup(object parent) : base(FACTORY, parent)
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

        public string DefaultPaper => "paper1";

        /// <summary>
        /// Counts every child, so it matches the number of papers only while all children are
        /// papers.
        /// </summary>
        public int PaperCount => ChildrenCount;

        public IPaper GetPaper(int index)
        {
            // A direct cast: a child that is not an IPaper throws InvalidCastException, while a
            // null child comes back as null.
            return (IPaper) GetChild(index);
        }

        public IPaper GetPaper(string paperName)
        {
            // Looks the child up by name through GetChild and applies the same cast rules.
            return (IPaper)GetChild(paperName);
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
                return new ValdazaGroup(parent);
            }

            public override bool IsEditEnabled => false;

            public override bool IsAbstract => false;
        }
    }
}
