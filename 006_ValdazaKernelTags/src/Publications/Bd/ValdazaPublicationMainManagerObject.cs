/*
 * Root manager of the publication world. The nested Factory creates it, and InitMainManager
 * creates the publication manager through the world's factory and registers it in the cache before
 * base initialization runs.
 */
namespace Valdaza.Kernel.Tags.Publications.Bd
{
    using Valdera.Kernel.Meta;

    /// <summary>
    /// Root of the publication store's caches: it holds the publication manager.
    /// </summary>
    public sealed class ValdazaPublicationMainManagerObject : SbfBaseMainManager
    {
        /// <summary>
        /// Hides the base Factory and registers this type under the name
        /// "ValdazaPublicationMainManagerObject".
        /// </summary>
        public new sealed class Factory : SbfBaseMainManager.Factory
        {
            public Factory(ValdazaPublicationWorld world) :
                base(world, typeof(ValdazaPublicationMainManagerObject), "ValdazaPublicationMainManagerObject")
            {
            }

            public override UbiBaseObject NewInstance(UbiMainManager mainMng)
            {
                return new ValdazaPublicationMainManagerObject(this, mainMng);
            }
        }

        /// <summary>
        /// Private, so instances come only from Factory.NewInstance.
        /// </summary>
        private ValdazaPublicationMainManagerObject(Factory factory, UbiMainManager mainMng) :
            base(factory, mainMng)
        {
        }

        public ValdazaPublicationManagerObject PublicationManager { get; private set; }

        public override void InitMainManager()
        {
            // Casts World to ValdazaPublicationWorld, so any other world type throws
            // InvalidCastException here.
            PublicationManager = (ValdazaPublicationManagerObject) ((ValdazaPublicationWorld) World).PublicationManagerFactory.NewInstance(this);
            Cache.RegisterManager(PublicationManager);
            base.InitMainManager();
        }
    }
}
