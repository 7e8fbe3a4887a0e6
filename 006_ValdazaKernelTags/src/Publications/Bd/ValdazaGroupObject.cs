/*
 * Stored group record in the publication tree whose child items are read as papers. PaperCount and
 * the two GetPaper overloads expose the inherited child collection, cast to IPaper, by position or
 * by name. The constructor is private, so instances come from the nested factory. That factory
 * also defines a primary key on ItemId.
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

    public sealed class ValdazaGroupObject : ValdazaPublicationItemObject, IGroup
    {
        private ValdazaGroupObject(Factory factory, UbiMainManager mainMng)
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

        public string DefaultPaper
        {
            get
            {
                // Fixed name, returned whatever children the group holds.
                return "paper1";
            }
        }

        public int PaperCount
        {
            get
            {
                return AllChildItems.Count;
            }
        }

        public IPaper GetPaper(int index)
        {
            // The cast throws InvalidCastException if the child at that position does not
            // implement IPaper.
            return (IPaper) AllChildItems[index];
        }

        public IPaper GetPaper(string paperName)
        {
            // Returns null when no child matches the name, because the cast passes null through.
            return (IPaper) GetChildItem(paperName);
        }

        #endregion
        public class Factory : ValdazaPublicationItemObject.Factory
        {
            public Factory(ValdazaPublicationManagerObject.Factory manager)
                : base(manager.ValdazaWorld, typeof(ValdazaGroupObject), "ValdazaGroupObject")
            {
                // The key is named IdxPrimaryKey and covers ItemId alone.
                MakePrimaryKey("IdxPrimaryKey", new UbiProperty[] { ItemId }, "0");
            }

            #region UbiMac methods

            public override UbiBaseObject NewInstance(UbiMainManager mainMng)
            {
                return new ValdazaGroupObject(this, mainMng);
            }

            #endregion
        }
    }
}
