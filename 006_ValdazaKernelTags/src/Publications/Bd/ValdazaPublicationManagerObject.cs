/*
 * Root manager for publication records. Its factory marks itself as root, creates one factory for
 * each record kind (paper, frame, group, heading and generic item) with itself as owner, and
 * declares the colItems collection over the item primary key. Instances expose every item, the
 * items with a given DiffKey, and a single item looked up by id through a key path.
 */
namespace Valdaza.Kernel.Tags.Publications.Bd
{
    using Valdera.Kernel;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using Valdaza.Kernel.Core.CoreElements;
    using Valdaza.Kernel.Core.Globalization;
    using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Tools.Error;

    public class ValdazaPublicationManagerObject : UbiManagerObject
    {
        #region Class dictionnary

        public class Factory : UbiManagerObject.Factory
        {
            private ValdazaPaperObject.Factory _valdazaPaperFactory;
            private ValdazaFrameObject.Factory _valdazaFrameObject;
            private ValdazaGroupObject.Factory _valdazaGroupObject;
            private ValdazaHeadingObject.Factory _valdazaHeadingObject;
            private ValdazaPublicationItemObject.Factory _valdazaPublicationItemObject;

            public Factory(ValdazaWorld world) :
                base(world, typeof(ValdazaPublicationManagerObject), "ValdazaPublicationManagerObject")
            {
                // The root flag is set before the item factories are constructed, and those
                // factories are given this factory while it is still being built.
                SetIsRoot();
                _valdazaPaperFactory = new ValdazaPaperObject.Factory(this);
                _valdazaFrameObject = new ValdazaFrameObject.Factory(this);
                _valdazaGroupObject = new ValdazaGroupObject.Factory(this);
                _valdazaHeadingObject = new ValdazaHeadingObject.Factory(this);
                // The generic item factory is the one that defines idxPrimaryKey, the key that
                // colItems refers to on the next line.
                _valdazaPublicationItemObject = new ValdazaPublicationItemObject.Factory(this);
                ColPubObject = new UbiProperty(this, "colItems", UbiCollection.DefaultDomain, "ValdazaPublicationItemObject.idxPrimaryKey(*)");
            }

            public ValdazaWorld ValdazaWorld
            {
                // This is a cast of the base WorldObject. Each item factory takes its world from
                // here.
                get { return (ValdazaWorld) WorldObject; }
            }

            public UbiProperty ColPubObject;

            public override UbiBaseObject NewInstance(UbiMainManager mainMng)
            {
                return new ValdazaPublicationManagerObject(this, mainMng);
            }
        }
        #endregion

        public ValdazaPublicationManagerObject(Factory factory, UbiMainManager mainMng) :
            base(factory, mainMng)
        {
        }

        #region Members

        public ValdazaWorld ValdazaWorld
        {
            get
            {
                // This is a cast of the base World of this instance.
                return (ValdazaWorld)World;
            }
        }

        public UbiCollection AllItems
        {
            get
            {
                // Reads the colItems collection declared by the factory.
                return CollectionPropertyValue(_getFactory().ColPubObject);
            }
        }

        #endregion

        private Factory _getFactory()
        {
            return (Factory) GetFactory();
        }

        /// <summary>
        /// Returns the items whose DiffKey is diffKey, through a DiffKey condition passed as a text
        /// expression.
        /// </summary>
        public UbiCollection GetItemsFor(string diffKey)
        {
            // Single quotes are doubled before the value is quoted, so a'b becomes DiffKey='a''b'.
            // A null diffKey throws on Replace.
            return GetAllInstances(_getFactory().ColPubObject, "DiffKey='" + diffKey.Replace("'", "''") + "'", "", "");
        }

        /// <summary>
        /// Builds a key path such as "ValdazaPublicationItemObject.idxPrimaryKey(7)" for id "7";
        /// the id text goes into the path as given.
        /// </summary>
        public ValdazaPublicationItemObject GetItemsById(string itemId)
        {
            // A result of another type makes the cast throw InvalidCastException, and a null
            // result is returned as null.
            return (ValdazaPublicationItemObject) GetValue("ValdazaPublicationItemObject.idxPrimaryKey(" + itemId + ")");
        }
    }
}
