/*
 * Tests the archive service in-process against a SQL Server Compact file in a temporary folder.
 * xUnit builds a new instance per test, so the constructor prepares the culture, driver,
 * capabilities, a source folder of four files and a fresh database each time. Dispose restores the
 * static settings and deletes the folder. Tests seed the application and models with
 * AddApplicationAndModels, create archives from fields or through CreateFromInfo, and read them
 * back through Manager. OpenDatabase can point the container at another file mid-test to check
 * upgrades and imports.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Bratania.Products.Welvirix;
using Bratania.Services.Archives.Bizlog.Main;
using Bratania.Services.Archives.Model.Archive;
using Bratania.Services.Archives.Protocol;
using Bratania.Shell.Adaptor;
using Bratania.Shell.Bizlog.Main;
using Bratania.Shell.Bizlog.Services;
using Bratania.Shell.Model.Shared;
using netDumbster.smtp;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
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
        private readonly string _dir;
        private readonly string _source;
        /// <summary>
        /// Field initializers run before the constructor body, so this keeps the thread's previous
        /// culture for Dispose to put back.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        public ArchivesTests()
        {
            // Under fr-FR, dates print day first; for example, PeriodBegin reads "01/01/2015".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            SbfSqlDriversManager.Instance.SqlServerCE = new SbfDriverForSqlServerCE();
            // One object serves as both the shell's and the archives' capabilities.
            ServiceCapabilities.Instance = ArchiveCapabilities.Instance = new BrataniaWelvirixServiceCapabilities();
            _dir = Path.Combine(Path.GetTempPath(), "archives-" + Guid.NewGuid().ToString("N"));
            _source = Directory.CreateDirectory(Path.Combine(_dir, "source")).FullName;
            // The folder holds one Bilan, two Journals and one file no model names.
            foreach (string name in new[] { "Bilan 2015.pdf", "Journal Mars-15.pdf", "Journal Avril-15.pdf", "notes.txt" })
                File.WriteAllText(Path.Combine(_source, name), "contenu de " + name);
            OpenDatabase("Archives.sdf");
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            // The preference is static, so a test that sets it would leak into the next one
            // without this reset.
            BrataniaPreferences.ArchiveGravureAllFiles = false;
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The manager is read from the container on each use, so after OpenDatabase it follows the
        /// newly initialized database.
        /// </summary>
        private static IArchiveManager Manager
        {
            get { return ArchivesCacheContainer.MainManager.ArchiveManager; }
        }

        private void OpenDatabase(string name)
        {
            // Opening the same name again reinitializes on the existing file, while a new name
            // gives an empty database.
            ArchivesCacheContainer.Container.DatabaseUrl = "SqlCompact:Data Source=" + Path.Combine(_dir, name);
            ArchivesCacheContainer.Container.Initialize();
        }

        /// <summary>The application and its two table of contents models, as the portal gives them.</summary>
        private static void AddApplicationAndModels()
        {
            // The application and both models are kept only if Commit runs.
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

        /// <summary>
        /// This method opens no scope of its own, so it must run inside the caller's. The name
        /// becomes, for example, "Gestion commerciale Annuel".
        /// </summary>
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
            // The item belongs to its model through IdentifiantPere.
            item.IdentifiantPere = header.Identifiant;
            item.FileName = pattern;
            item.Label = label;
        }

        private IArchive CreateFromInfo(string begin, string end)
        {
            // Dates here are ISO, and the info's status carries over to the archive.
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
            // SourceData is the registered application's name, not the "GesCom" of the info.
            Assert.Equal("Gestion commerciale", annual.SourceData);
            Assert.Equal("01/01/2015", annual.PeriodBegin);
            Assert.Equal(TypePeriode.Annuel, annual.ModelSummuryHeader.TypePeriod);
            // Only the file that matches the model's pattern is attached, out of the four in the
            // folder.
            IArchiveSummaryItem bilan = (IArchiveSummaryItem)Assert.Single(Manager.GetArchive(annual.Identifiant).ArchiveSummuryItem);
            Assert.Equal("Bilan", bilan.Label);
            Assert.Equal(Path.Combine(_source, "Bilan 2015.pdf"), bilan.FileName);

            // The period 2015-03-01 to 2015-03-31 picks the monthly model. Its pattern matches
            // both journals, yet only the March one is attached.
            IArchive monthly = CreateFromInfo("2015-03-01", "2015-03-31");
            Assert.Equal(TypePeriode.Mensualise, monthly.TypePeriod);
            IArchiveSummaryItem journal = (IArchiveSummaryItem)Assert.Single(Manager.GetArchive(monthly.Identifiant).ArchiveSummuryItem);
            Assert.Equal(Path.Combine(_source, "Journal Mars-15.pdf"), journal.FileName);
            Assert.Equal(2, Manager.GetAllArchives().Count);
        }
        [Fact]
        public void DatabaseOfAnOlderVersion_IsUpgradedBySchemaPatches()
        {
            AddApplicationAndModels();
            IArchive archive = Manager.CreateArchive("Société Test", "100GES", "1.0", "", _source, TypePeriode.Annuel, "01/01/2015", "31/12/2015");
            using (UbiSqlConnection cnx = ArchivesCacheContainer.Container.Cache.AllocDbConnection())
            {
                // Setting the metamodel version back to 2 makes reopening run the schema patches.
                cnx.ExecuteNonQuery("UPDATE [UbiInformation] SET [BizlogMetaModelVersion] = 2 WHERE [WorldName] = 'Archives'");
                cnx.ExecuteNonQuery("UPDATE [Archive] SET [SourceData] = 'Sage Start Comptabilité Facture'");
                cnx.ExecuteNonQuery("UPDATE [ApplicationLaunch] SET [Version] = '15'");
            }
            Guid instanceId = ((Valdera.Kernel.Meta.IUbiInstanceIdHolder)archive).InstanceId;

            // Reopening the same file is what applies the patches.
            OpenDatabase("Archives.sdf");
            IArchive upgraded = Manager.GetArchive(archive.Identifiant);
            Assert.Equal("Sage 30 Start", upgraded.SourceData);
            Assert.NotEqual(instanceId, ((Valdera.Kernel.Meta.IUbiInstanceIdHolder)upgraded).InstanceId);
            // Applications stored with version '15' are gone after the upgrade.
            Assert.Equal(0, Manager.GetAllApplicationLaunchs().Count);
        }

        [Fact]
        public void ArchiveFromFields_NeedsARegisteredApplication()
        {
            AddApplicationAndModels();

            IArchive monthly = Manager.CreateArchive("Société Test", "100GES", "1.0", "Mars", _source, TypePeriode.Mensualise, "01/03/2015", "31/03/2015");
            Assert.Equal(ArchiveState.Completed, monthly.Status);
            Assert.Equal(TypePeriode.Mensualise, monthly.ModelSummuryHeader.TypePeriod);
            // Every file of the folder is taken; those the model names get its label.
            UbiList<IArchiveSummaryItem> items = Manager.GetArchive(monthly.Identifiant).ArchiveSummuryItem;
            // Of the four files, the two journals match *Journal*.pdf, while Bilan 2015.pdf and
            // notes.txt do not.
            Assert.Equal(4, items.Count);
            Assert.Equal(2, items.SuchThat("Label = 'Journal'").Count);
            Assert.Equal(2, items.SuchThat("Label = 'Document inattendu'").Count);

            // An unknown application code gives null and stores nothing, so the count stays 1.
            Assert.Null(Manager.CreateArchive("Société Test", "999XXX", "1.0", "", _source, TypePeriode.Annuel, "01/01/2015", "31/12/2015"));
            Assert.Equal(1, Manager.GetAllArchives().Count);
        }

        [Fact]
        public void ArchiveExportedToAFile_IsImportedIntoAnotherDatabaseWithItsFiles()
        {
            AddApplicationAndModels();
            IArchive archive = Manager.CreateArchive("Société Test", "100GES", "1.0", "", _source, TypePeriode.Annuel, "01/01/2015", "31/12/2015");
            // A file gone before the export leaves its item without contents.
            File.Delete(Path.Combine(_source, "notes.txt"));
            string transfer = Path.Combine(_dir, "transfert.xml");
            Assert.True(archive.Transferer(transfer));
            // Once exported, the archive's state becomes Transferred.
            Assert.Equal(ArchiveState.Transferred, Manager.GetArchive(archive.Identifiant).Status);

            // The import goes into a fresh database that doesn't hold the archive yet.
            OpenDatabase("Second.sdf");
            Assert.Null(Manager.GetArchive(archive.Identifiant));
            string folder = Directory.CreateDirectory(Path.Combine(_dir, "import")).FullName;
            object[] result = Manager.FileToArchiveBase(null, transfer, true, folder, null);
            Assert.Equal(new object[] { 1, false, 1 }, result);
            IArchive imported = Manager.GetArchive(archive.Identifiant);
            Assert.Equal("Société Test", imported.Societe);
            Assert.Equal(TypePeriode.Annuel, imported.TypePeriod);
            // The item of the deleted notes.txt still counts among the four.
            Assert.Equal(4, imported.ArchiveSummuryItem.Count);
            Assert.Single(imported.ArchiveSummuryItem.SuchThat("Label = 'Bilan'"));
            Assert.Equal("contenu de Bilan 2015.pdf", File.ReadAllText(Path.Combine(folder, "Bilan 2015.pdf")));
            // Only three files are written: notes.txt had no contents to export.
            Assert.Equal(3, Directory.GetFiles(folder).Length);
            // A second import of the same file adds nothing.
            Assert.Equal(0, Manager.FileToArchiveBase(null, transfer, true, folder, null)[0]);
        }

        [Fact]
        public void StateChangeAfterBurning_IsLoggedAndMailedToItsSubscribers()
        {
            AddApplicationAndModels();
            IArchive archive = CreateFromInfo("2015-01-01", "2015-12-31");
            // The subscribers are: tous (errors and successes), succes (Aucun plus OnSucces),
            // erreurs (errors only), and autre (another application). Only succes and tous should
            // be mailed.
            Manager.CreateEMailResultat("tous@example.test", "100GES", "GesCom", TypeEmail.ErrorSucces);
            IEMailResultat onSuccess = Manager.CreateEMailResultat("succes@example.test", "100GES", "GesCom", TypeEmail.Aucun);
            using (UbiTransactionScope scope = new UbiTransactionScope(ArchivesCacheContainer.MainManager))
            {
                // OnSucces is set and committed in a scope of its own.
                onSuccess.OnSucces = true;
                scope.Commit();
            }
            Manager.CreateEMailResultat("erreurs@example.test", "100GES", "GesCom", TypeEmail.Error);
            Manager.CreateEMailResultat("autre@example.test", "030PAI", "Paie", TypeEmail.ErrorSucces);

            using (SimpleSmtpServer smtp = SimpleSmtpServer.Start(2526))
            {
                BrataniaPreferences.MailerSmtpHost = "127.0.0.1:2526";
                try
                {
                    archive.ChangeStateArchive(ArchiveState.Done, "DVD", "/media/dvd", true);
                }
                finally
                {
                    // The preference is static, so it is cleared even if the call throws.
                    BrataniaPreferences.MailerSmtpHost = null;
                }
                IArchive burnt = Manager.GetArchive(archive.Identifiant);
                Assert.Equal(ArchiveState.Done, burnt.Status);
                Assert.Equal("/media/dvd", burnt.TargetArchive);
                // The loop polls up to 50 × 100 ms = 5 s for both mails.
                for (int i = 0; i < 50 && smtp.ReceivedEmailCount < 2; i++)
                    Thread.Sleep(100);
                // The addresses are sorted because the mails may arrive in either order.
                Assert.Equal(new[] { "succes@example.test", "tous@example.test" }, Array.ConvertAll(smtp.ReceivedEmail, m => m.ToAddresses[0].Address).OrderBy(a => a));
                Assert.Equal("Welvirix", smtp.ReceivedEmail[0].Headers["Subject"]);
            }
            BrataniaEventLog burnLog = null;
            // The loop keeps the last event with that code.
            foreach (BrataniaEventLog log in ArchivesCacheContainer.Container.Cache.QueryInstances("BrataniaEventLog"))
                if (log.CodeEvent == "Gravure de l'archive")
                    burnLog = log;
            Assert.Equal(archive.Identifiant, burnLog.ItemIdentification);
            Assert.Equal(BrataniaEventLogSeverityEnum.ArchiveInformation, burnLog.Severity);
            Assert.Equal("L'archive a été gravée" + Environment.NewLine + "DVD", burnLog.Description);
        }

        [Fact]
        public void DuplicateAndDelete()
        {
            AddApplicationAndModels();
            IArchive archive = Manager.CreateArchive("Société Test", "100GES", "1.0", "", _source, TypePeriode.Annuel, "01/01/2015", "31/12/2015");
            IArchive copy = archive.Duplicate();
            Assert.NotEqual(archive.Identifiant, copy.Identifiant);
            // The copy shares the original's model, but gets its own identifier and four items.
            Assert.Equal(archive.ModelSummuryHeader.Identifiant, copy.ModelSummuryHeader.Identifiant);
            Assert.Equal(4, copy.ArchiveSummuryItem.Count);

            Manager.DeleteArchive(archive);
            Assert.Null(Manager.GetArchive(archive.Identifiant));
            // Deleting removes the original's items, yet the copy keeps all four.
            Assert.Equal(0, Manager.GetParentArchiveItem(archive.Identifiant).Count);
            Assert.Equal(4, Manager.GetArchive(copy.Identifiant).ArchiveSummuryItem.Count);
        }

        [Fact]
        public void XmlFile_IsPointedAtAStylesheet()
        {
            // Written into the source folder, the file becomes a fifth item. It matches neither
            // model pattern, so it is labelled "Document inattendu".
            string xml = Path.Combine(_source, "balance.xml");
            File.WriteAllText(xml, "<?xml version=\"1.0\"?><Balance/>");
            AddApplicationAndModels();
            IArchive archive = Manager.CreateArchive("Société Test", "100GES", "1.0", "", _source, TypePeriode.Annuel, "01/01/2015", "31/12/2015");
            IArchiveSummaryItem item = Manager.GetArchive(archive.Identifiant).ArchiveSummuryItem.SuchThat("Label = 'Document inattendu'")[0];

            item.ModifyXmlFileWithStyleSheetFile(xml, "AccountArchStyleSheetView.xsl", "/styles");
            // The second call replaces the first instruction instead of adding one.
            item.ModifyXmlFileWithStyleSheetFile(xml, "AccountArchStyleSheetView.xsl", "/common/styles");
            string text = File.ReadAllText(xml);
            Assert.Contains("<?xml-stylesheet type=\"text/xsl\" href=\"/common/styles\\AccountArchStyleSheetView.xsl\"?>", text);
            // Splitting on the marker gives n + 1 pieces, so exactly one instruction remains.
            Assert.Equal(1, text.Split(new[] { "xml-stylesheet" }, StringSplitOptions.None).Length - 1);
        }
    }
}
