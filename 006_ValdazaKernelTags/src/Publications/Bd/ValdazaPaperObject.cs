/*
 * Stored paper record in the publication tree whose child items are read as headings. HeadingCount
 * and the two GetHeading overloads expose the inherited child collection, cast to IHeading, by
 * position or by name. CurrentHeading is a fixed name. The private constructor means instances
 * come from the nested factory, which also defines a primary key on ItemId.
 */
namespace Valdaza.Kernel.Tags.Publications.Bd
{
    using Valdera.Kernel;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Expressions;
    using Valdera.Kernel.Meta;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Core.Render;
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Tools.Error;
    using Valdaza.Kernel.Tags.Publications.Interface;

    public sealed class ValdazaPaperObject : ValdazaPublicationItemObject, IPaper
    {
        private ValdazaPaperObject(Factory factory, UbiMainManager mainMng)
            : 
            base(factory, mainMng)
        {
        }

        private Factory _getFactory()
        {
            return (Factory) GetFactory();
        }

        #region Override

        public override string tostring()
        {
            return "";
        }

        public int HeadingCount
        {
            get
            {
                return AllChildItems.Count;
            }
        }

        public string CurrentHeading
        {
            get
            {
                // Fixed name, returned whatever headings the paper holds.
                return "head1";
            }
        }

        public IHeading GetHeading(int index)
        {
            // The cast throws InvalidCastException if the child at that position does not
            // implement IHeading.
            return (IHeading) AllChildItems[index];
        }

        public IHeading GetHeading(string headingName)
        {
            // Returns null when no child carries that name, because the cast keeps null.
            return (IHeading) GetChildItem(headingName);
        }

        #endregion
        public class Factory : ValdazaPublicationItemObject.Factory
        {
            public Factory(ValdazaPublicationManagerObject.Factory manager)
                : base(manager.ValdazaWorld, typeof(ValdazaPaperObject), "ValdazaPaperObject")
            {
                // The key is named IdxPrimaryKey and covers ItemId alone.
                MakePrimaryKey("IdxPrimaryKey", new UbiProperty[] { ItemId }, "0");
            }

            #region UbiMac methods

            public override UbiBaseObject NewInstance(UbiMainManager mainMng)
            {
                return new ValdazaPaperObject(this, mainMng);
            }

            #endregion
        }
    }
}
