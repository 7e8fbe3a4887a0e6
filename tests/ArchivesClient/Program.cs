using System;
using System.Globalization;
using System.Threading;
using Bratania.Services.Archives.Bizlog.Main;
using Bratania.Services.Archives.Model.Archive;
using Valdera.Kernel.Core;

namespace ArchivesClient
{
    /// <summary>
    /// A second process of this machine that works with the archives of the started program through their relay
    /// (App.config: Application.DataAccessLayer is Proxy). Each argument is a command, its fields separated by '|';
    /// what each gives is written one line a value:
    ///   applications                  downloads the application names from the portal, then lists the applications
    ///   models                        downloads the standard table of contents models, then lists them with their items
    ///   create|societe|code|version|comment|folder|period|begin|end    creates an archive, writes its identifier
    ///   list                          lists the archives
    ///   seal|identifier|file          asks the portal to seal the archive, then lists the authorizations
    ///   items|identifier              the archive's model and items, each with its parent archive
    ///   export|identifier|file        exports the archive to a transfer file
    ///   delete|identifier             deletes the archive
    ///   import|file|folder            imports the archives of a transfer file, their files written to the folder
    ///   subscribe|email|code|type     subscribes the address to the notifications of the application's archives
    ///   state|identifier|state|label|medium|burned    changes the archive's state
    ///   duplicate|identifier          duplicates the archive, writes the copy's identifier
    ///   stylesheet|identifier|label|file|stylesheet|path    points the XML file of the archive's item at a stylesheet
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            ArchivesCacheContainer.Container.Initialize();
            IArchiveManager manager = ArchivesCacheContainer.MainManager.ArchiveManager;
            foreach (string command in args)
            {
                string[] a = command.Split('|');
                try
                {
                    switch (a[0])
                    {
                        case "applications":
                            Console.WriteLine(manager.DownloadApplicationNames(false));
                            foreach (IApplicationLaunch app in manager.GetAllApplicationLaunchs())
                                Console.WriteLine(app.CodeApplication + " " + app.Version + " " + app.ApplicationName);
                            break;
                        case "models":
                            Console.WriteLine(manager.DownloadStandardModelTOC(false));
                            foreach (IModelSummaryHeader header in manager.GetAllModelSummaryHeaders())
                                Console.WriteLine(header.CodeApplication + " " + header.Version + " " + header.TypePeriod + " " + header.Name);
                            foreach (IModelSummaryItem item in manager.GetAllModelSummaryItems())
                                Console.WriteLine(item.Label + " " + item.FileName);
                            break;
                        case "create":
                            Console.WriteLine(manager.CreateArchive(a[1], a[2], a[3], a[4], a[5], (TypePeriode)Enum.Parse(typeof(TypePeriode), a[6]), a[7], a[8]).Identifiant);
                            break;
                        case "list":
                            foreach (IArchive archive in manager.GetAllArchives())
                                Console.WriteLine(archive.Identifiant + " " + archive.Societe + " " + archive.CodeApp + " " + archive.TypePeriod + " " + archive.Status);
                            break;
                        case "seal":
                            Console.WriteLine(manager.GetArchiveAuthorizationFromService(manager.GetArchive(a[1]), a[2]));
                            foreach (IArchiveAuthorization authorization in manager.GetAllArchiveAuthorizations())
                                Console.WriteLine(authorization.ArchiveId + " " + authorization.Status + " " + authorization.PortalLogin);
                            break;
                        case "items":
                            IArchive owner = manager.GetArchive(a[1]);
                            Console.WriteLine(owner.ModelSummuryHeader.Name + " " + manager.GetModelSummaryHeader(owner.IdentifiantModelToc).TypePeriod);
                            foreach (IArchiveSummaryItem item in owner.ArchiveSummuryItem)
                                Console.WriteLine(item.Archive.Identifiant + " " + item.Label + " " + item.FileName);
                            break;
                        case "export":
                            Console.WriteLine(manager.GetArchive(a[1]).Transferer(a[2]));
                            break;
                        case "delete":
                            manager.DeleteArchive(manager.GetArchive(a[1]));
                            break;
                        case "import":
                            Console.WriteLine(string.Join(" ", manager.FileToArchiveBase(null, a[1], true, a[2], null)));
                            break;
                        case "subscribe":
                            manager.CreateEMailResultat(a[1], a[2], a[2], (TypeEmail)Enum.Parse(typeof(TypeEmail), a[3]));
                            break;
                        case "state":
                            manager.GetArchive(a[1]).ChangeStateArchive((ArchiveState)Enum.Parse(typeof(ArchiveState), a[2]), a[3], a[4], bool.Parse(a[5]));
                            break;
                        case "duplicate":
                            Console.WriteLine(manager.GetArchive(a[1]).Duplicate().Identifiant);
                            break;
                        case "stylesheet":
                            manager.GetArchive(a[1]).ArchiveSummuryItem.SuchThat("Label = " + UbiString.Quote(a[2]))[0].ModifyXmlFileWithStyleSheetFile(a[3], a[4], a[5]);
                            break;
                    }
                }
                catch (ArchiveException ex)
                {
                    Console.WriteLine(ex.Error + ": " + ex.Message);
                }
            }
        }
    }
}
