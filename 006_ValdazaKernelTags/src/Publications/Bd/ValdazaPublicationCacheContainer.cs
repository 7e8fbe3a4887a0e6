/*
 * A single private instance, reached through Container, holds the publication store.
 * InitBizlogDataLayer sets BaseMainManager to the cache's root object, and MainManager reads it
 * back cast to the publication main manager. Both GetDialect overloads return one shared private
 * dialect, GetWorld builds its world once and keeps it, and a proxy data layer is refused.
 */
namespace Valdaza.Kernel.Tags.Publications.Bd
{
    using Valdera.Kernel.Core;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Services;
    using Valdera.Kernel.Sql;

    /// <summary>
    /// Opens the publication store: the SQL Server Compact database the setting
    /// "ValdazaPublications.DatabaseUrl" names, its tables created at the first opening, and its
    /// main manager.
    /// </summary>
    public sealed class ValdazaPublicationCacheContainer : SbfCacheContainer
    {
        private sealed class Dialect : SbfSqlServerCompactDialect
        {
            public static readonly Dialect Instance = new Dialect();

            /// <summary>
            /// The private constructor leaves Instance as the only object of this dialect.
            /// </summary>
            private Dialect() : base("ValdazaPublicationSqlServerCompactDialect", false)
            {
            }
        }

        private static readonly ValdazaPublicationCacheContainer _container = new ValdazaPublicationCacheContainer();
        private ValdazaPublicationWorld _world;

        private ValdazaPublicationCacheContainer()
        {
        }

        public static ValdazaPublicationCacheContainer Container
        {
            get { return _container; }
        }

        public static ValdazaPublicationMainManagerObject MainManager
        {
            // This stays null until InitBizlogDataLayer has run, and it throws
            // InvalidCastException if the root object is another type.
            get { return (ValdazaPublicationMainManagerObject) _container.BaseMainManager; }
        }

        public override SbfSqlDialect GetDialect()
        {
            return GetDialect(DbDialectName);
        }

        /// <summary>
        /// The name is ignored, so DbDialectName passed from the overload above never changes the
        /// result.
        /// </summary>
        public override SbfSqlDialect GetDialect(string dialectName)
        {
            return Dialect.Instance;
        }

        /// <summary>
        /// Made at the first use, over the manager factory the publication tags registered.
        /// </summary>
        public override UbiBaseWorld GetWorld()
        {
            return _world ?? (_world = new ValdazaPublicationWorld(PublicationsTagsPackage.PublicationManagerFactory));
        }

        protected override void InitBizlogDataLayer(ISbfMainManagerProviderService mainManagerProviderService)
        {
            BaseMainManager = Cache.RootObject;
        }

        protected override void InitProxyDataLayer(ISbfMainManagerProviderService mainManagerProviderService)
        {
            // The container can therefore be opened only with its bizlog layer.
            throw new UbiException("The publication store has no proxy layer");
        }
    }
}
