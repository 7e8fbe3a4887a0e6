/*
 * Base stored record of the publication tree. Its factory declares the item columns, an index on
 * ParentId and a session collection of sub-items tied to this item's ItemId. Instances read their
 * children through that collection and find a child by name. They answer IPubObject with their own
 * ItemId as the name and themselves as the rendering object. Subclass factories call the protected
 * constructor and add their own primary key.
 */
namespace Valdaza.Kernel.Tags.Publications.Bd
{
    using Valdera.Kernel;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using Valdaza.Kernel.Core;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Core.Resource;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Tools.Error;
    using Valdaza.Kernel.Tags.Publications.Interface;
    using System;

    public class ValdazaPublicationItemObject : UbiBaseObject, IPubObject
    {
        #region Class dictionnay

        public class Factory : UbiBaseObject.Factory
        {
            internal UbiProperty ItemId = null;
            internal UbiProperty ParentId = null;
            internal UbiProperty ClassName = null;
            internal UbiProperty DiffKey = null;
            internal UbiProperty Creator = null;
            internal UbiProperty ObjectName = null;
            public UbiIndex idxParentItem;

            /// <summary>
            /// Set only in the constructor, and read through AllChildItems.
            /// </summary>
            internal readonly UbiProperty ColSubPubObject;

            protected Factory(ValdazaWorld world, System.Type tp, string name) :
                base(world, tp, name)
            {
                ItemId = new UbiProperty(this, "ItemId", UbiInteger.Int32Domain);
                ParentId = new UbiProperty(this, "ParentId", UbiInteger.Int32Domain);
                ClassName = new UbiProperty(this, "ClassName", UbiString.Domain.Make(200, true));
                DiffKey = new UbiProperty(this, "DiffKey", UbiString.Domain.Make(50, true));
                Creator = new UbiProperty(this, "Creator", UbiString.Domain.Make(50, true));
                ObjectName = new UbiProperty(this, "ObjectName", UbiString.Domain.Make(50, true));
                // This index is named "ParentId" and is built over the ParentId property alone.
                idxParentItem = new UbiIndex(this, "ParentId", new UbiProperty[] { ParentId }, false, false);
                // The collection expression names the ParentId index built just above and keys it
                // by ItemId. The property carries the Session flag.
                ColSubPubObject = new UbiProperty(this, "colSubItems", UbiCollection.DefaultDomain, "ValdazaPublicationItemObject.ParentId(ItemId)", UbiProperty.Flags.Session);
            }

            public Factory(ValdazaPublicationManagerObject.Factory manager)
                : this(manager.ValdazaWorld, typeof(ValdazaPublicationItemObject), "ValdazaPublicationItemObject")
            {
                // The base factory alone gets idxPrimaryKey here. The paper, group and heading
                // factories add one named IdxPrimaryKey instead.
                MakePrimaryKey("idxPrimaryKey", new UbiProperty[] { ItemId });
            }

            /// <summary>
            /// True only when the factory's own runtime type is this exact class's factory; subclass
            /// factories report false.
            /// </summary>
            public override bool IsAbstract
            {
                get
                {
                    return (GetType() == typeof(Factory));
                }
            }

            #region UbiMac methods

            public override UbiBaseObject NewInstance(UbiMainManager mainMng)
            {
                return new ValdazaPublicationItemObject(this, mainMng);
            }

            #endregion
        }
        #endregion

        #region Constructor

        protected ValdazaPublicationItemObject(Factory factory, UbiMainManager mainMng) :
            base(factory, mainMng)
        {
        }

        #endregion
        #region Members

        public UbiCollection AllChildItems
        {
            get
            {
                // Each access reads the collection property through the factory's ColSubPubObject.
                return CollectionPropertyValue(_getFactory().ColSubPubObject);
            }
        }

        public int ItemId
        {
            get
            {
                return IntPropertyValue(_getFactory().ItemId);
            }
        }

        #endregion

        private Factory _getFactory()
        {
            return (Factory) GetFactory();
        }

        /// <summary>
        /// The direct child whose name (GetName) is the given one, or null.
        /// </summary>
        protected IPubObject GetChildItem(string name)
        {
            // This is a linear scan in which the first match wins if names repeat. foreach casts
            // each child to ValdazaPublicationItemObject and throws if a child is of another type.
            foreach (ValdazaPublicationItemObject child in AllChildItems)
            {
                // GetName returns the ItemId text, so "12" finds the child whose ItemId is 12.
                if (child.GetName(null) == name)
                {
                    return child;
                }
            }
            return null;
        }

        #region override function ValdazaElement

        public virtual string tostring()
        {
            return "";
        }

         #endregion

        #region IPubObject
        public string GetName(ProgEvalContext ctx)
        {
            // The context is not used, and the name is ItemId converted to text.
            return ItemId.ToString();
        }

        public IPubObject GetPubObject(RenderingContext ctx)
        {
            // Returns this record itself and ignores the rendering context.
            return this;
        }
        #endregion
    }
}
