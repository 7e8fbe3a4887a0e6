/*
 * Stored heading record in the publication tree whose child items are read as frames. FrameCount
 * and the two GetFrame overloads expose the inherited child collection, cast to IFrame, by
 * position or by name. The private constructor leaves creation to the nested factory. Besides an
 * ItemId primary key, that factory declares one extra string property, TestLabel2.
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

    public sealed class ValdazaHeadingObject : ValdazaPublicationItemObject, IHeading
    {
        private ValdazaHeadingObject(Factory factory, UbiMainManager mainMng)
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

        public int FrameCount
        {
            get
            {
                return AllChildItems.Count;
            }
        }

        public IFrame GetFrame(int index)
        {
            // The cast throws InvalidCastException if the child at that position does not
            // implement IFrame.
            return (IFrame) AllChildItems[index];
        }

        public IFrame GetFrame(string frameName)
        {
            // Returns null when no child matches the name, because the cast keeps null.
            return (IFrame) GetChildItem(frameName);
        }

        #endregion

        public class Factory : ValdazaPublicationItemObject.Factory
        {
            private UbiProperty _testLabel2;

            public Factory(ValdazaPublicationManagerObject.Factory manager)
                : base(manager.ValdazaWorld, typeof(ValdazaHeadingObject), "ValdazaHeadingObject")
            {
                // This extra property exists only on heading records, in addition to the columns
                // every item declares.
                _testLabel2 = new UbiProperty(this, "TestLabel2", UbiString.Domain.Make(10, true));
                // The key is named IdxPrimaryKey and covers ItemId alone.
                MakePrimaryKey("IdxPrimaryKey", new UbiProperty[] { ItemId }, "0");
            }

            #region UbiMac methods

            public override UbiBaseObject NewInstance(UbiMainManager mainMng)
            {
                return new ValdazaHeadingObject(this, mainMng);
            }

            #endregion
        }
    }
}
