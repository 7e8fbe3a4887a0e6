namespace Valdaza.Kernel.Tags.Publications.Bd
{
    using Valdera.Kernel.Meta;

    /// <summary>
    /// The world of the publication store's database: the publication manager and items, classes
    /// of the page server's world where PublicationsTagsPackage registers them, under the store's
    /// main manager.
    /// </summary>
    public sealed class ValdazaPublicationWorld : UbiBaseWorld
    {
        private readonly ValdazaPublicationMainManagerObject.Factory _mainManagerModel;

        public ValdazaPublicationWorld(ValdazaPublicationManagerObject.Factory publicationManagerFactory) :
            base("ValdazaPublications", "1")
        {
            PublicationManagerFactory = publicationManagerFactory;
            ModuleWorlds.Add(publicationManagerFactory.ValdazaWorld);
            _mainManagerModel = new ValdazaPublicationMainManagerObject.Factory(this);
            EndWorldDefinition();
        }

        public ValdazaPublicationManagerObject.Factory PublicationManagerFactory { get; private set; }

        protected internal override SbfBaseMainManager.Factory RootFactory
        {
            get { return _mainManagerModel; }
        }
    }
}
