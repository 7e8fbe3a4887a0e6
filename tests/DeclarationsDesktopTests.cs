/*
 * Runs the declarations desktop dialogs and grid data sources against declarations stored in a new
 * SQL CE database. The static `_declarations` manager is opened once, when the class is first
 * used, so every test shares one database. Each test adds its own rows through `StoreDeclaration`
 * and finds them again by their `SBMId` rather than by counting the table. `Answers` builds
 * interface objects whose every member is answered by a lambda; the tests use it to supply the
 * capabilities, the shared manager and a login. Private controls are reached by reflection through
 * `Field`. The last tests check the VAT return round trip, the RIB check and the group bar entry,
 * which need no database.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Bratania.Services.Declarations.Bizlog.Declaration;
using Bratania.Services.Declarations.Bizlog.Main;
using Bratania.Services.Declarations.Desktop;
using Bratania.Services.Declarations.Model.Declaration;
using Bratania.Services.Declarations.Protocol;
using Bratania.Shell.Desktop;
using Bratania.Shell.Desktop.Main;
using Bratania.Shell.Desktop.Services;
using Bratania.Shell.Model.Shared;
using Bratania.Shell.Winform;
using Janus.Windows.GridEX;
using SageEdiTvaLib;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Sql.Drivers;
using Valdera.Kernel.Sql.Drivers.SqlServerCE;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The declarations desktop (016) over the declarations Bizlog stored in a SQL CE database.</summary>
    public class DeclarationsDesktopTests
    {
        /// <summary>An object of an interface whose members answer from a table of values (capabilities, shared manager, login).</summary>
        private sealed class Answers : RealProxy
        {
            /// <summary>
            /// Receives the called member's name and its arguments. A property read arrives under
            /// its getter name, as "get_AuthorizationPortalName" does in the constructor.
            /// </summary>
            private readonly Func<string, object[], object> _answer;

            /// <summary>
            /// `RealProxy` needs the interface type here, so the transparent proxy can pass for
            /// that interface.
            /// </summary>
            private Answers(Type type, Func<string, object[], object> answer) : base(type) { _answer = answer; }

            public static T Make<T>(Func<string, object[], object> answer)
            {
                // The cast succeeds because the transparent proxy presents itself as `typeof(T)`.
                // Each call on it then reaches `Invoke` below.
                return (T)new Answers(typeof(T), answer).GetTransparentProxy();
            }

            /// <summary>
            /// Every method and property call, whatever its name, ends here and returns whatever
            /// `_answer` gives for it.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                // No out arguments are returned (`null`, 0). The caller's call context is passed
                // back with the result.
                return new ReturnMessage(_answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// A static initializer, so the database is created once per test run. Declarations stored
        /// by one test remain visible to the others.
        /// </summary>
        private static readonly EdiDeclarationsMainManagerObject _declarations = OpenDeclarations();

        public DeclarationsDesktopTests()
        {
            // The dates of the declarations are written and read as in France.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            // A new folder for each test class instance, which xUnit creates for each test. Grid
            // layouts saved by one test are therefore never read by another.
            BrataniaApplicationSettings.GridConfigFolder = Path.Combine(Path.GetTempPath(), "grids-" + Guid.NewGuid().ToString("N"));
            // Only the portal name is answered, with "EdiPortal"; every other capability reads as
            // `null`. The shared-manager key in the grid test is built from this same name.
            DeclarationCapabilities.Instance = Answers.Make<EdiDeclarationCapabilities>((name, args) => name == "get_AuthorizationPortalName" ? "EdiPortal" : null);
        }

        /// <summary>The declarations database, as the desktop opens it: a SQL CE file holding the world's tables.</summary>
        private static EdiDeclarationsMainManagerObject OpenDeclarations()
        {
            // The SQL CE driver must be registered before it can create the file below.
            SbfSqlDriversManager.Instance.SqlServerCE = new SbfDriverForSqlServerCE();
            // A new GUID-named file, so each run starts from an empty database.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sdf");
            SbfSqlDriversManager.Instance.SqlServerCE.CreateDataBase("Data Source='" + file + "';");
            // The cache joins the connection to the declarations world, whose models define the
            // tables created by `InitializeTables`.
            UbiCache cache = new UbiCache(new SbfSqlConnectionInfo(EdiDeclarationsSqlServerCompactDialect.Instance, "SqlCompact:Data Source=" + file, null, null, null), EdiDeclarationsWorld.Instance);
            cache.InitializeTables();
            // The cache's root object is the main manager, whose `DeclarationManager` and `Cache`
            // the tests use.
            return (EdiDeclarationsMainManagerObject)cache.RootObject;
        }

        /// <summary>Stores a declaration with one status per recipient (name, status, final).</summary>
        private static EdiDeclaration StoreDeclaration(EdiDeclarationDeclarationTypeEnum type, DeclarationBizlogStatusEnum status, params object[] recipients)
        {
            // The model factories create new declarations and status details bound to the shared
            // manager.
            EdiDeclarationManagerObject.Factory model = EdiDeclarationsWorld.Instance.DeclarationManagerModel;
            EdiDeclaration declaration = (EdiDeclaration)model.DeclarationModel.NewInstance(_declarations);
            // A fresh GUID keeps declarations from different tests apart, and `GetDeclaration` at
            // the end finds this one by it.
            declaration.SBMId = Guid.NewGuid().ToString();
            declaration.ShownId = declaration.SBMId;
            declaration.Type = type;
            declaration.Status = status;
            declaration.PeriodBegin = new UbiDate(new DateTime(2026, 10, 1));
            declaration.PeriodEnd = new UbiDate(new DateTime(2026, 10, 31));
            using (UbiSqlConnection cnx = _declarations.Cache.AllocDbConnection())
            {
                cnx.Insert((UbiBaseObject)declaration);
                // `recipients` is read in triples (name, status, final). For two recipients its
                // six values give i = 0 and 3, so the ids are "R0" and "R3". A length that is not
                // a multiple of three fails at the cast of a missing element.
                for (int i = 0; i < recipients.Length; i += 3)
                {
                    EdiStatusDetail detail = (EdiStatusDetail)model.StatusDetailModel.NewInstance(_declarations);
                    detail.Declaration = declaration;
                    // Every detail of one declaration shares this id: "D-" followed by the first
                    // eight characters of the `SBMId`.
                    detail.DeclarationId = "D-" + declaration.SBMId.Substring(0, 8);
                    detail.RecipientId = "R" + i;
                    detail.RecipientName = (string)recipients[i];
                    detail.Status = (DeclarationBizlogStatusEnum)recipients[i + 1];
                    detail.IsFinalStatus = (bool)recipients[i + 2];
                    detail.StatusName = detail.Status.ToString();
                    detail.PeriodBegin = declaration.PeriodBegin;
                    detail.PeriodEnd = declaration.PeriodEnd;
                    // Rows are inserted directly through the connection, bypassing the cache.
                    cnx.Insert((UbiBaseObject)detail);
                }
            }
            // Both models are invalidated so the read below reloads the declaration and its new
            // status details from the database. Without this the cache could miss the rows just
            // inserted.
            _declarations.Cache.InvalidateCache(model.DeclarationModel);
            _declarations.Cache.InvalidateCache(model.StatusDetailModel);
            // Returns the object the manager now holds, not the instance inserted above.
            return _declarations.DeclarationManager.GetDeclaration(declaration.SBMId);
        }

        /// <summary>
        /// Reads a private instance field by name. An unknown name makes `GetField` return `null`,
        /// and the call then throws `NullReferenceException`.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>
        /// Names are read in the grid's display order, so after a sort they show the sorted order.
        /// </summary>
        private static string[] Recipients(GridEX grid)
        {
            string[] names = new string[grid.RowCount];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = (string)grid.GetRow(i).Cells["RecipientName"].Value;
            }
            return names;
        }

        /// <summary>
        /// Two recipients for one EDI VAT declaration. The dialog is sorted through its header menu
        /// and resized, then closed. A second dialog for the same declaration must restore both the
        /// sort and the size.
        /// </summary>
        [Fact]
        public void AddresseeStatusDialog_ShowsTheRecipientsSortsAndKeepsItsLayout()
        {
            EdiDeclaration declaration = StoreDeclaration(EdiDeclarationDeclarationTypeEnum.EdiTva, DeclarationBizlogStatusEnum.InProgress,
                "URSSAF", DeclarationBizlogStatusEnum.AcceptedByDestination, true,
                "DGFIP", DeclarationBizlogStatusEnum.PartlyRejected, false);
            // The VAT desktop service needs a desktop manager, which needs a main form.
            EdiVatDesktopService service = new EdiVatDesktopService(new BrataniaDesktopManager(new BrataniaMainForm()));

            using (EdiAddresseeStatusDialog dialog = new EdiAddresseeStatusDialog(service, _declarations.DeclarationManager, declaration))
            {
                dialog.Show();
                // Lets the messages from `Show` run so the grid is filled before it is read.
                Application.DoEvents();
                GridEX grid = Field<GridEX>(dialog, "_gridEXStatusDetail");
                Assert.Equal(2, grid.RowCount);
                // Icons: accepted and final (4), partly rejected (13).
                Assert.Equal(new[] { 4, 13 }, new[] { grid.GetRow(0).Cells["Icon"].ImageIndex, grid.GetRow(1).Cells["Icon"].ImageIndex });
                Assert.False(grid.RootTable.Columns["Salaried"].Visible);

                // Right click on the header of the recipients, then "Tri croissant".
                int column = -1;
                // Finds the column whose `Tag` is "RecipientName". If none has it, `column` stays
                // -1.
                for (int i = 0; i < grid.Columns.Count; i++)
                {
                    if ((string)grid.Columns[i].Tag == "RecipientName") column = i;
                }
                // Row index -1 gives the header cell, and the click lands 5 pixels inside it.
                System.Drawing.Rectangle header = grid.GetCellDisplayRectangle(column, -1, false);
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Right, 1, header.X + 5, header.Y + 5, 0);
                // `OnMouseDown` is protected, so it is invoked by reflection to deliver the right
                // click to the grid. The sort command clicked next acts after this click.
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { click });
                Field<Janus.Windows.UI.CommandBars.UICommand>(dialog, "CmdAscSort1").PerformClick();
                // Ascending by name puts the second stored recipient first.
                Assert.Equal(new[] { "DGFIP", "URSSAF" }, Recipients(grid));
                dialog.Size = new System.Drawing.Size(700, 400);
                dialog.Close();
            }

            // Closing the dialog has written its size into the application settings.
            Assert.Equal(new System.Drawing.Size(700, 400), BrataniaApplicationSettings.AddresseeStatusSize);
            // Only constructed, never shown: the saved sort and size are already applied by the
            // constructor.
            using (EdiAddresseeStatusDialog again = new EdiAddresseeStatusDialog(service, _declarations.DeclarationManager, declaration))
            {
                GridEX grid = Field<GridEX>(again, "_gridEXStatusDetail");
                Assert.Equal(Janus.Windows.GridEX.SortOrder.Ascending, grid.RootTable.Columns["RecipientName"].SortOrder);
                Assert.Equal(new[] { "DGFIP", "URSSAF" }, Recipients(grid));
                Assert.Equal(new System.Drawing.Size(700, 400), again.Size);
            }
        }

        /// <summary>
        /// Two declarations of different types are read through the declaration grid, then through
        /// its status sub-list and the status grid.
        /// </summary>
        [Fact]
        public void DeclarationAndStatusGrids_ShowIconsLoginsAndStatusRows()
        {
            EdiDeclaration sent = StoreDeclaration(EdiDeclarationDeclarationTypeEnum.EdiTva, DeclarationBizlogStatusEnum.ReceivedBySBM,
                "DGFIP", DeclarationBizlogStatusEnum.ReceivedBySBM, false);
            EdiDeclaration refused = StoreDeclaration(EdiDeclarationDeclarationTypeEnum.EdiDucs, DeclarationBizlogStatusEnum.NonConformantFormat,
                "URSSAF", DeclarationBizlogStatusEnum.EdiPartnerSendError, true, "AGIRC", DeclarationBizlogStatusEnum.AcknowledgedByDestination, false);
            // The login answers the same text to every member.
            BrataniaLogin login = Answers.Make<BrataniaLogin>((name, args) => "jdupont");
            // The shared manager returns the login only when its first argument is the
            // capabilities' portal name followed by `sent.SBMId`. Only the first row therefore
            // shows a login, and the second shows an empty string.
            IBrataniaSharedManager shared = Answers.Make<IBrataniaSharedManager>((name, args) => (string)args[0] == "EdiPortal" + sent.SBMId ? login : null);

            BrataniaDeclGridDataSource declarations = new BrataniaDeclGridDataSource(_declarations.DeclarationManager, shared);
            // The list's order gives the row order: `sent` is row 0 and `refused` is row 1.
            declarations.SetDataSource(new ArrayList { sent, refused });
            using (Form form = new Form())
            {
                // Columns are generated from the data source, so they carry the field names
                // "IconIndex" and "Login".
                DataGridView view = new DataGridView { Dock = DockStyle.Fill, DataSource = declarations };
                form.Controls.Add(view);
                form.Show();
                Application.DoEvents();
                Assert.Equal(2, view.Rows.Count);
                Assert.Equal(new object[] { 1, "jdupont" }, new[] { view.Rows[0].Cells["IconIndex"].Value, view.Rows[0].Cells["Login"].Value });
                Assert.Equal(new object[] { 5, "" }, new[] { view.Rows[1].Cells["IconIndex"].Value, view.Rows[1].Cells["Login"].Value });
            }

            // The statuses of the refused declaration, as its sub-list and as the status grid finds them by their keys.
            BrataniaGridDataSource sub = declarations.CreateSubList((BrataniaGridRow)declarations[1], typeof(EdiDeclarationObject).GetProperty("StatusDetails"));
            Assert.Equal(2, sub.Count);
            // Built from declarations rather than rows, it yields one row per status detail. Each
            // row has no `Data`, and its `UnderlyingObject` is the detail itself.
            BrataniaStatusGridDataSource statuses = new BrataniaStatusGridDataSource(_declarations.DeclarationManager);
            statuses.SetDeclarations(new ArrayList { refused });
            Assert.Equal(2, statuses.Count);
            foreach (BrataniaGridRow row in statuses)
            {
                Assert.Null(row.Data);
                EdiStatusDetail detail = (EdiStatusDetail)row.UnderlyingObject;
                Assert.Equal(detail.RecipientName == "URSSAF" ? 5 : 3, row.GetField("IconIndex"));
            }
        }

        /// <summary>
        /// The purge file is written by the test itself. The first declaration carries every
        /// attribute and one `STATUS`; the second has only an id, a status and flags.
        /// </summary>
        [Fact]
        public void PurgeViewer_ReadsDeclarationsAndStatusesOfAPurgeFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file,
                "<DECLARATIONS CreationStamp=\"12/11/2026 10:00:00\">" +
                "<DECLARATION SBMId=\"A1\" DeclarationID=\"D-A1\" Type=\"EdiTva\" Status=\"AcceptedByDestination\" IsFinalStatus=\"True\" IsTest=\"False\" PeriodBegin=\"01/10/2026\" PeriodEnd=\"31/10/2026\" NotificationEMail=\"a@b.fr\">" +
                "<STATUS DeclarationID=\"D-A1\" TaxDebtorID=\"T1\" RecipientID=\"R1\" FacilityId=\"\" PeriodBegin=\"01/10/2026\" PeriodEnd=\"31/10/2026\" Status=\"RejectedBySage\" IsFinalStatus=\"True\" />" +
                "</DECLARATION>" +
                "<DECLARATION SBMId=\"B2\" Status=\"ReceivedBySBM\" IsFinalStatus=\"False\" IsTest=\"True\" />" +
                "</DECLARATIONS>");
            XmlDocument doc = new XmlDocument();
            doc.Load(file);

            // Rows are built from the XML alone, one per `DECLARATION` element.
            BrataniaPurgeGridDataSource purge = new BrataniaPurgeGridDataSource(_declarations.DeclarationManager, doc);
            Assert.Equal(2, purge.Count);
            BrataniaGridRow first = (BrataniaGridRow)purge[0];
            BrataniaGridRow second = (BrataniaGridRow)purge[1];
            Assert.Equal(EdiDeclarationDeclarationTypeEnum.EdiTva, first.GetField("Type"));
            Assert.Equal("TVA", first.GetField("TypeLabel"));
            // The period is formed as "begin au end", from the attributes as written.
            Assert.Equal("01/10/2026 au 31/10/2026", first.GetField("PeriodCalcule"));
            Assert.Equal("a@b.fr", first.GetField("NotificationEmail"));
            Assert.Equal(new object[] { 4, "Réel" }, new[] { first.GetField("IconIndex"), first.GetField("IsTestLabel") });
            // With no `Type` attribute the second row's type label is the `Unknown` enum value
            // itself. `IsTest` true reads as "Test", where false read as "Réel".
            Assert.Equal(new object[] { 1, "Test", EdiDeclarationDeclarationTypeEnum.Unknown }, new[] { second.GetField("IconIndex"), second.GetField("IsTestLabel"), second.GetField("TypeLabel") });

            // Statuses are requested for both `SBMId`s, but only A1 has a `STATUS` element, so one
            // row results.
            BrataniaPurgeStatusGridDataSource statuses = new BrataniaPurgeStatusGridDataSource(_declarations.DeclarationManager, purge, new[] { "A1", "B2" });
            Assert.Equal(1, statuses.Count);
            BrataniaGridRow status = (BrataniaGridRow)statuses[0];
            Assert.Equal(new object[] { "D-A1", "T1", "R1", 5 }, new[] { status.GetField("DeclarationId"), status.GetField("TaxDebtorId"), status.GetField("RecipientId"), status.GetField("IconIndex") });
            // its key, whose first part is its own DeclarationID, not its declaration's SBMId, finds it again
            Assert.Same(status.Data, statuses.FindObject(status.Key));
        }

        /// <summary>
        /// Fills a VAT pivot and reads it into `EdiTvaIdentif` and `EdiTvaPaiements`. Those are
        /// written into a new pivot, whose fields must match the original.
        /// </summary>
        [Fact]
        public void VatReturn_Ca3And3519AreReadAndWrittenBackUnchanged()
        {
            EdiTVAPivot pivot = new EdiTVAPivot();
            IEdiTVAIdentif8 identif = pivot.Identif;
            identif.Version = "12";
            identif.SocieteFrancaise = 1;
            identif.PremiereDemande = 1;
            identif.DatePremiereDemande = new DateTime(2026, 3, 15);
            identif.DateCession = new DateTime(2026, 5, 20);
            identif.DateAcompte = new DateTime(2026, 4, 25);
            identif.Paiements.PaiementImputation = 1;
            identif.Declaration.Debut = new DateTime(2026, 10, 1);
            identif.Declaration.Fin = new DateTime(2026, 10, 31);
            identif.Redevable.NomSociete = "Dupont SA";
            identif.Redevable.SIRET = "12345678900011";
            identif.Redevable.Adresse.Ville = "Lyon";
            identif.Redevable.Adresse.CodePostal = "69001";
            identif.Representant.Adresse.Voie = "rue de la Paix";
            identif.Remboursement.Nom = "Dupont";
            identif.Remboursement.Ville = "Lyon";
            identif.Remboursement.ModaliteACrediter = 1;
            identif.Remboursement.Rib.IBAN = "FR7630002005500000157845Z52";
            identif.Remboursement.Rib.BIC = "CRLYFRPP";
            identif.Remboursement.Rib.Banque = "30002";
            // A single direct-debit payment with one line of 1250.5, which becomes
            // `payments.Total`.
            IEdiTVAPaiement4 debit = identif.Paiements.AddNew();
            debit.Mode = EdiTVAPaiementMode.edtvapmPrel;
            IEdiTVAPrelevement3 line = debit.Prelevements.AddNew();
            line.Montant = 1250.5;
            line.Rib.IBAN = "FR7630002005500000157845Z52";
            line.Rib.BIC = "CRLYFRPP";

            EdiTvaIdentif read = new EdiTvaIdentif(identif);
            EdiTvaPaiements payments = new EdiTvaPaiements(pivot);
            // The date is formatted dd/MM/yyyy under the French culture set in the constructor.
            Assert.Equal("15/03/2026", read.DatePremiereDemande);
            Assert.True(read.Cession);
            Assert.False(read.HorsCE);
            Assert.Equal(1250.5, payments.Total);

            EdiTVAPivot written = new EdiTVAPivot();
            // Writes into a new pivot, so every value checked below comes from `read` and
            // `payments`, not from `identif`.
            read.CreateToTva(written.Identif);
            payments.CreateEdiPayments(written);
            IEdiTVAIdentif8 back = written.Identif;
            // `Cession` comes back as 1 and `HorsCE` as 0, matching the values read above.
            Assert.Equal(new object[] { 1, 1, 1, 1, 0 }, new object[] { back.SocieteFrancaise, back.PremiereDemande, back.Cession, back.Paiements.PaiementImputation, back.HorsCE });
            Assert.Equal(new[] { identif.DatePremiereDemande, identif.DateCession, identif.DateAcompte, identif.Declaration.Debut, identif.Declaration.Fin },
                new[] { back.DatePremiereDemande, back.DateCession, back.DateAcompte, back.Declaration.Debut, back.Declaration.Fin });
            Assert.Equal(new[] { "Dupont SA", "12345678900011", "Lyon", "69001", "rue de la Paix" },
                new[] { back.Redevable.NomSociete, back.Redevable.SIRET, back.Redevable.Adresse.Ville, back.Redevable.Adresse.CodePostal, back.Representant.Adresse.Voie });
            // `ModaliteEcheanceFuture`, never set on the original, comes back as 0.
            Assert.Equal(new object[] { "Dupont", "Lyon", 1, 0, "FR7630002005500000157845Z52", "CRLYFRPP", "30002" },
                new object[] { back.Remboursement.Nom, back.Remboursement.Ville, back.Remboursement.ModaliteACrediter, back.Remboursement.ModaliteEcheanceFuture, back.Remboursement.Rib.IBAN, back.Remboursement.Rib.BIC, back.Remboursement.Rib.Banque });
            Assert.Equal(1, back.Paiements.Count);
            // The pivot's collections are indexed from 1, so `[1]` is the single payment and its
            // single line.
            Assert.Equal(new object[] { EdiTVAPaiementMode.edtvapmPrel, 1250.5, "FR7630002005500000157845Z52", "CRLYFRPP" },
                new object[] { back.Paiements[1].Mode, back.Paiements[1].Prelevements[1].Montant, back.Paiements[1].Prelevements[1].Rib.IBAN, back.Paiements[1].Prelevements[1].Rib.BIC });
            // Only one payment exists, so asking for number 7 throws `UbiException`.
            Assert.Throws<Valdera.Kernel.Core.UbiException>(() => payments.Paiement(7));
        }

        [Fact]
        public void VatPayment_RefusesABadRib()
        {
            // Of the three combinations tried, only this first one passes. Changing only the key
            // makes it fail, and so does a bank code with a letter.
            EdiTvaPaiement payment = new EdiTvaPaiement { RibBanque = "30002", RibGuichet = "550", RibCompte = "0000157845Z", RibCle = "02" };
            Assert.True(payment.IsValidRibCode());
            payment.RibCle = "03";
            Assert.False(payment.IsValidRibCode());
            payment.RibCle = "2";
            payment.RibBanque = "3000A";
            Assert.False(payment.IsValidRibCode());
        }

        [Fact]
        public void DeclarationsGroupBarEntry_IsCreatedOnce()
        {
            // An "Archives" entry is added first, so the test can see where the declarations entry
            // is placed.
            BrataniaDesktopManager desktop = new BrataniaDesktopManager(new BrataniaMainForm());
            desktop.AddGroupBarItem(new BrataniaGroupBarItemInfo("Archives"), false, 0);
            int tag = EdiDesktop.GetDeclarationsTag(desktop);
            // A second call returns the same tag and adds nothing, which leaves two entries.
            Assert.Equal(tag, EdiDesktop.GetDeclarationsTag(desktop));
            // The declarations entry goes in front of the entry already present.
            Assert.Equal(new[] { "Déclarations", "Archives" }, new[] { desktop.GroupBarItems[0].Title, desktop.GroupBarItems[1].Title });
            Assert.Equal(2, desktop.GroupBarItems.Count);
        }
    }
}
