/*
 * Abstract base for the frame, group, heading and paper tags. Each subclass passes its own factory
 * to the constructor. This class's Factory reports IsAbstract and throws from CreateObject, so no
 * plain item is ever allocated through it. The base sets the publications resource type for all
 * items and answers the IPubObject calls itself.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tags.Publications.Interface;

namespace Valdaza.Kernel.Tags.Publications
{
    public class ValdazaPublicationItem : ValdazaElement, IPubObject
    {
        public override string ResourceType => ValdazaResourceStrings.PUBLICATIONS_RESOURCE;

        /// <summary>
        /// PublicationsTagsPackage.Init checks this factory through Verify before any alias is
        /// added.
        /// </summary>
        public static Factory FACTORY = new Factory("ValdazaPublicationItem", "publicationItem", "valdaza-publication", typeof(ValdazaPublicationItem));

        public ValdazaPublicationItem(Factory factory, object parent) : base(factory, parent)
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

        public IPubObject GetItem(string id)
        {
            // No lookup happens here; every id yields null.
            return null;
        }

        // GetFQName impl --------
       
        public string FQName {
            get {
                // The fully qualified name is an empty string for every item.
                return "";
            }
        }

        public void ValidateChange()
        {
        }

        // GetPubObject method impl

        public IPubObject GetPubObject(RenderingContext ctx)
        {
            // Always returns the item itself. Unlike ValdazaRenderPublicationObject.GetPubObject,
            // no data source is consulted, so the result is never null.
            return this;
        }
        
        // --------------------------

        string IPubObject.GetName(ProgEvalContext ctx)
        {
            return base.GetName(ctx);
        }

        public void Remove()
        {
        }
        
        public class Factory : ValdazaElement.Factory
        {
            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, Type tp) : base(name, valdazaTagName, valdazaTagPrefix, tp)
            {
            }

            public override bool IsAbstract => true;

            public override bool IsEditEnabled => false;

            public override UbiSerializableObject CreateObject(object parent)
            {
                throw new UbiException(" class");
            }
        }
    }
}
