using System;
using System.Globalization;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Bratania.Services.Archives.Bizlog.Main;
using Bratania.Services.Archives.Model.Archive;
using Bratania.Services.Archives.Protocol;
using Bratania.Shell.Adaptor;
using Bratania.Shell.Bizlog.Main;
using Bratania.Shell.Bizlog.Services;
using Bratania.Shell.Model.Services;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql.Drivers;
using Valdera.Kernel.Sql.Drivers.SqlServerCE;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The archives service (001) on its data layer: a SQL Server Compact database (the SQLite stand-in) opened by
    /// ArchivesCacheContainer as the start opens it, and a source folder of files.
    /// </summary>
    public sealed class ArchivesTests : IDisposable
    {
        /// <summary>The product's capabilities, as the start gives them: only the members the archives read.</summary>
        private sealed class Capabilities : RealProxy
        {
            public Capabilities() : base(typeof(BrataniaServiceCapabilities)) { }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object result = null;
                switch (call.MethodName)
                {
                    case "get_FullApplicationName": result = "Archives de test"; break;
                    case "get_OpCoCode": result = Bratania.Shell.Kernel.ServiceOpCoCodeEnum.Localhost; break;
                    case "get_AuthorizationPortalName": result = "Portail"; break;
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private readonly string _dir;
        private readonly string _source;

        public ArchivesTests()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            SbfSqlDriversManager.Instance.SqlServerCE = new SbfDriverForSqlServerCE();
            ServiceCapabilities.Instance = ArchiveCapabilities.Instance = (BrataniaServiceCapabilities)new Capabilities().GetTransparentProxy();
            _dir = Path.Combine(Path.GetTempPath(), "archives-" + Guid.NewGuid().ToString("N"));
            _source = Directory.CreateDirectory(Path.Combine(_dir, "source")).FullName;
            foreach (string name in new[] { "Bilan 2015.pdf", "Journal Mars-15.pdf", "Journal Avril-15.pdf", "notes.txt" })
                File.WriteAllText(Path.Combine(_source, name), "contenu de " + name);
            OpenDatabase("Archives.sdf");
        }

        public void Dispose()
        {
            BrataniaPreferences.ArchiveGravureAllFiles = false;
            Directory.Delete(_dir, true);
        }

        private static IArchiveManager Manager
        {
            get { return ArchivesCacheContainer.MainManager.ArchiveManager; }
        }

        private void OpenDatabase(string name)
        {
            ArchivesCacheContainer.Container.DatabaseUrl = "SqlCompact:Data Source=" + Path.Combine(_dir, name);
            ArchivesCacheContainer.Container.Initialize();
        }

        /// <summary>The application and its two table of contents models, as the portal gives them.</summary>
        private static void AddApplicationAndModels()
        {
            using (UbiTransactionScope scope = new UbiTransactionScope(ArchivesCacheContainer.MainManager))
            {
                IApplicationLaunch app = Manager.CreateApplicationLaunch();
                app.Identifiant = Guid.NewGuid().ToString();
                app.CodeApplication = "100GES";
                app.ApplicationName = "Gestion commerciale";
                app.Version = "1.0";
                AddModel(TypePeriode.Annuel, "*Bilan*.pdf", "Bilan");
                AddModel(TypePeriode.Mensualise, "*Journal*.pdf", "Journal");
                scope.Commit();
            }
        }

        private static void AddModel(TypePeriode period, string pattern, string label)
        {
            IModelSummaryHeader header = Manager.CreateModelSummaryHeader();
            header.Identifiant = Guid.NewGuid().ToString();
            header.Name = "Gestion commerciale " + period;
            header.CodeApplication = "100GES";
            header.Version = "1.0";
            header.TypePeriod = period;
            IModelSummaryItem item = Manager.CreateModelSummaryItem();
            item.Identifiant = Guid.NewGuid().ToString();
            item.IdentifiantPere = header.Identifiant;
            item.FileName = pattern;
            item.Label = label;
        }

        private IArchive CreateFromInfo(string begin, string end)
        {
            ArchivesInfo info = new ArchivesInfo
            {
                Period = new PeriodArchive(begin, end),
                SourceArchive = _source,
                TargetArchive = Path.Combine(_dir, "cible"),
                Commentaire = "Clôture",
                TaxDebtorInfo = new TaxDebtorInfoArchive { TaxDebtorId = "12345678900011", TaxDebtorName = "Société Test" },
                Status = ArchivesInfoState.ReceivedByPilote,
            };
            return Manager.CreateArchive("ext-1", info, new BrataniaApplicationInfo { ProductId = "100GES", Name = "GesCom", Version = "1.0", SerialNumber = "SN1" });
        }

        [Fact]
        public void ArchivesFromInfo_PickTheirPeriodModelAndAttachItsFiles()
        {
            AddApplicationAndModels();
            BrataniaPreferences.ArchiveGravureAllFiles = true;

            IArchive annual = CreateFromInfo("2015-01-01", "2015-12-31");
            Assert.Equal(TypePeriode.Annuel, annual.TypePeriod);
            Assert.Equal(ArchiveState.ReceivedByPilote, annual.Status);
            Assert.Equal("Gestion commerciale", annual.SourceData);
            Assert.Equal("01/01/2015", annual.PeriodBegin);
            Assert.Equal(TypePeriode.Annuel, annual.ModelSummuryHeader.TypePeriod);
            IArchiveSummaryItem bilan = (IArchiveSummaryItem)Assert.Single(Manager.GetArchive(annual.Identifiant).ArchiveSummuryItem);
            Assert.Equal("Bilan", bilan.Label);
            Assert.Equal(Path.Combine(_source, "Bilan 2015.pdf"), bilan.FileName);

            IArchive monthly = CreateFromInfo("2015-03-01", "2015-03-31");
            Assert.Equal(TypePeriode.Mensualise, monthly.TypePeriod);
            IArchiveSummaryItem journal = (IArchiveSummaryItem)Assert.Single(Manager.GetArchive(monthly.Identifiant).ArchiveSummuryItem);
            Assert.Equal(Path.Combine(_source, "Journal Mars-15.pdf"), journal.FileName);
            Assert.Equal(2, Manager.GetAllArchives().Count);
        }
    }
}
