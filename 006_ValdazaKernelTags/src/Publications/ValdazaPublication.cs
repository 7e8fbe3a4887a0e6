/*
 * Top-level publication tag, built on ValdazaResource rather than ValdazaPublicationItem, and the
 * type that answers the ValdazaPubManager calls. Init registers it under the plain alias
 * "publication". Its compile and propagate overrides forward to the resource base.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tags.Publications.Interface;
using Valdaza.Kernel.Tags.Publications.Helpers;

namespace Valdaza.Kernel.Tags.Publications
{
    public sealed class ValdazaPublication : ValdazaResource, ValdazaPubManager
    {
        public override string ResourceType => ValdazaResourceStrings.PUBLICATIONS_RESOURCE;

        public static Factory FACTORY = new Factory("ValdazaPublication", "publication", "valdaza-publication", typeof(ValdazaPublication));

        /// <summary>
        /// Every instance uses the static FACTORY.
        /// </summary>
        public ValdazaPublication(object parent) : base(FACTORY, parent)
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


        // ValdazaPubManager impl
        // ------------------

        public void DeleteItem(string id)
        {
        }

        /// <summary>
        /// GetItem returns null for every id, and DeleteItem above has an empty body, so callers
        /// get no lookup and no removal from this object.
        /// </summary>
        public IPubObject GetItem(string id)
        {
            return null;
        }

        //---------------------

        public class Factory : ValdazaResource.Factory
        {
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
            }

            /// <summary>
            /// Concrete factory that builds a ValdazaPublication for any parent; editing is
            /// disabled.
            /// </summary>
            public override UbiSerializableObject CreateObject(object parent)
            {
                return new ValdazaPublication(parent);
            }

            public override bool IsEditEnabled => false;

            public override bool IsAbstract => false;
        }
    }
}
