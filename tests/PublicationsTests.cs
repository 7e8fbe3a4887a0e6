using System;
using System.IO;
using System.Linq;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags.Publications;
using Valdaza.Kernel.Tags.Publications.Bd;
using Valdaza.Kernel.Tags.Publications.Interface;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql.Drivers;
using Valdera.Kernel.Sql.Drivers.SqlServerCE;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The page server is one per process: the store's tests run apart from the tags' tests, which start it too.</summary>
    [CollectionDefinition("Publications", DisableParallelization = true)]
    public sealed class PublicationsCollection { }

    /// <summary>
    /// The publication store (006 Publications/Bd): its classes registered with the publication tags, its SQL Server
    /// Compact database (the SQLite stand-in) opened by ValdazaPublicationCacheContainer as the start opens it.
    /// </summary>
    [Collection("Publications")]
    public sealed class PublicationsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "publications-" + Guid.NewGuid().ToString("N"));

        public PublicationsTests()
        {
            SbfSqlDriversManager.Instance.SqlServerCE = new SbfDriverForSqlServerCE();
            ValdazaServer server = ValdazaServer.Server;
            PublicationsTagsPackage.Init();
            ValdazaPublicationCacheContainer.Container.DatabaseUrl = "SqlCompact:Data Source=" + Path.Combine(_dir, "Publications.sdf");
            ValdazaPublicationCacheContainer.Container.Initialize();
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private static ValdazaPublicationManagerObject Manager
        {
            get { return ValdazaPublicationCacheContainer.MainManager.PublicationManager; }
        }

        /// <summary>A new item of the class, inserted when the transaction scope open commits.</summary>
        private static void Add(string className, int id, int parentId, string diffKey)
        {
            var factory = (ValdazaPublicationItemObject.Factory)Manager.ValdazaWorld.FindFactory(className);
            UbiBaseObject item = factory.NewInstance(ValdazaPublicationCacheContainer.MainManager);
            item.SetPropertyValue(factory.ItemId, id);
            item.SetPropertyValue(factory.ParentId, parentId);
            item.SetPropertyValue(factory.DiffKey, diffKey);
            UbiTransactionScope.Current.Builder.Insert(item);
        }

        [Fact]
        public void Item_StoredThroughTheManager_ReadBackForItsOwner_AndByItsName()
        {
            using (var scope = new UbiTransactionScope(ValdazaPublicationCacheContainer.MainManager))
            {
                Add("ValdazaGroupObject", 1, 0, "site1");
                Add("ValdazaPaperObject", 2, 1, "site1");
                Add("ValdazaPaperObject", 3, 1, "site1");
                Add("ValdazaGroupObject", 4, 0, "site2");
                scope.Commit();
            }

            Assert.Equal(new[] { 1, 2, 3 }, Manager.GetItemsFor("site1").Cast<ValdazaPublicationItemObject>().Select(i => i.ItemId).OrderBy(i => i));
            Assert.Equal(4, ((ValdazaPublicationItemObject)Manager.GetItemsFor("site2").Cast<object>().Single()).ItemId);
            var group = (IGroup)Manager.GetItemsById("1");
            Assert.IsType<ValdazaGroupObject>(group);
            Assert.Equal(2, group.PaperCount);
            // a paper of the group by its name; another owner's item is none of its papers
            Assert.Equal("3", ((IPubObject)group.GetPaper("3")).GetName(null));
            Assert.Null(group.GetPaper("4"));
            Assert.Equal(4, Manager.AllItems.Count);
        }
    }
}
