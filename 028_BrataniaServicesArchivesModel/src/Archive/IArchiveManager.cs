/*
 * States what the archive manager offers callers: creating archives and subscribers, downloading
 * table-of-contents models and application names from the portal, deleting archives, fetching a
 * sealing authorization and packing files into an archive base. For each stored type (archives,
 * model and archive summary items, model headers, application launches, subscribers, signatures
 * and authorizations) it repeats one pattern of lookups and a Delete. The list ends with a
 * parameterless factory per type. Every list lookup has a twin that takes an SbfQueryContext
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
using Bratania.Services.Archives.Protocol;
using Bratania.Shell.Adaptor;
using Bratania.Shell.Model.Shared;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Le gestionnaire des archives : création, import, suppression des archives, modèles de
	/// table des matières et applications téléchargés du portail, abonnés aux messages, et les
	/// recherches et créations de chacun de ses objets.
	/// </summary>
	public interface IArchiveManager
	{
		/// <summary>
		/// Portail and MainManager both lead back here: IPortail.Manager and
		/// IArchivesMainManager.ArchiveManager each return an IArchiveManager.
		/// </summary>
		IPortail Portail { get; }
		IArchivesMainManager MainManager { get; }
		/// <summary>
		/// This CreateArchive starts from an id and the info records of the archive and of the
		/// application. The next overload takes separate strings and a TypePeriode in place of
		/// those records.
		/// </summary>
		IArchive CreateArchive(String Id, ArchivesInfo archivesInfo, BrataniaApplicationInfo applicationInfo);
		IArchive CreateArchive(String societe, String strApplicationName, String version, String commentaire, String cheminOrigine, TypePeriode typePeriode, String strDep, String strArr);
		/// <summary>
		/// Each download has a second overload that adds a BrataniaLogin. Every overload takes
		/// messageException and returns a bool.
		/// </summary>
		bool DownloadStandardModelTOC(bool messageException);
		bool DownloadStandardModelTOC(bool messageException, BrataniaLogin loginParam);
		bool DownloadApplicationNames(bool messageException);
		bool DownloadApplicationNames(bool messageException, BrataniaLogin login);
		/// <summary>
		/// Its parameter names match EMailResultat's Email, ApplicationCode, LibelleApplication and
		/// Type. The parameterless CreateEMailResultat at the end takes none of them.
		/// </summary>
		IEMailResultat CreateEMailResultat(String email, String applicationCode, String libelle, TypeEmail notificationType);
		/// <summary>
		/// Archives can be deleted three ways: a whole list here, one archive with no result, or
		/// one archive reporting into an UbiErrorContainer and returning a bool.
		/// </summary>
		void DeleteListArchive(IList<IArchive> list);
		bool GetArchiveAuthorizationFromService(IArchive archive, String nomFichierScellement);
		void DeleteArchive(IArchive arr);
		void UpdateArchiveIsArchive(ArrayList ar, bool value);
		/// <summary>
		/// ar is an untyped ArrayList here and in UpdateArchiveIsArchive, so nothing in these
		/// signatures fixes the type of its items. The result is an Object array.
		/// </summary>
		Object[] FileToArchiveBase(ArrayList ar, String fileName, Boolean filesContents, String folder, AskPasswordPortal ask);
		/// <summary>
		/// From here each stored type gets the same set of members. These are a GetAll, a single
		/// lookup by string, and a filtered list built from suchThat, distinctOn and sortedBy. Each
		/// type also has a Delete reporting into an UbiErrorContainer and a lookup by Guid, whose
		/// instanceId matches the InstanceId primary key declared in ArchivesTransactableModel.
		/// </summary>
		UbiList<IArchive> GetAllArchives();
		UbiList<IArchive> GetAllArchives(SbfQueryContext queryContext);
		IArchive GetArchive(string identifiant);
		UbiList<IArchive> GetArchives(string suchThat, string distinctOn, string sortedBy);
		UbiList<IArchive> GetArchives(SbfQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteArchive(IArchive archive, UbiErrorContainer errorContainer);
		IArchive GetArchive(System.Guid instanceId);
		UbiList<IModelSummaryItem> GetAllModelSummaryItems();
		UbiList<IModelSummaryItem> GetAllModelSummaryItems(SbfQueryContext queryContext);
		IModelSummaryItem GetModelSummaryItem(string identifiant);
		UbiList<IModelSummaryItem> GetModelSummaryItems(string suchThat, string distinctOn, string sortedBy);
		UbiList<IModelSummaryItem> GetModelSummaryItems(SbfQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteModelSummaryItem(IModelSummaryItem modelSummaryItem, UbiErrorContainer errorContainer);
		/// <summary>
		/// Its parameter is an IdentifiantPere value, the field that ModelSummaryItemModel indexes
		/// alone as IdxSecondarySummuryItem.
		/// </summary>
		UbiList<IModelSummaryItem> GetParentSummuryItem(string identifiantPere);
		UbiList<IModelSummaryItem> GetParentSummuryItem(SbfQueryContext queryContext, string identifiantPere);
		/// <summary>
		/// Takes the two fields of ModelSummaryItemModel's LabelName index in the index's own
		/// order, IdentifiantPere then Label.
		/// </summary>
		UbiList<IModelSummaryItem> GetByIndexLabelName(string identifiantPere, string label);
		UbiList<IModelSummaryItem> GetByIndexLabelName(SbfQueryContext queryContext, string identifiantPere, string label);
		IModelSummaryItem GetModelSummaryItem(System.Guid instanceId);
		UbiList<IArchiveSummaryItem> GetAllArchiveSummaryItems();
		UbiList<IArchiveSummaryItem> GetAllArchiveSummaryItems(SbfQueryContext queryContext);
		IArchiveSummaryItem GetArchiveSummaryItem(string identifiant);
		UbiList<IArchiveSummaryItem> GetArchiveSummaryItems(string suchThat, string distinctOn, string sortedBy);
		UbiList<IArchiveSummaryItem> GetArchiveSummaryItems(SbfQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteArchiveSummaryItem(IArchiveSummaryItem archiveSummaryItem, UbiErrorContainer errorContainer);
		/// <summary>
		/// These are the archive-summary counterparts. GetParentArchiveItem takes an
		/// IdentifiantArchive value and GetByIndexFileName takes a FileName, both properties of
		/// IArchiveSummaryItem.
		/// </summary>
		UbiList<IArchiveSummaryItem> GetParentArchiveItem(string identifiantArchive);
		UbiList<IArchiveSummaryItem> GetParentArchiveItem(SbfQueryContext queryContext, string identifiantArchive);
		UbiList<IArchiveSummaryItem> GetByIndexFileName(string fileName);
		UbiList<IArchiveSummaryItem> GetByIndexFileName(SbfQueryContext queryContext, string fileName);
		IArchiveSummaryItem GetArchiveSummaryItem(System.Guid instanceId);
		UbiList<IModelSummaryHeader> GetAllModelSummaryHeaders();
		UbiList<IModelSummaryHeader> GetAllModelSummaryHeaders(SbfQueryContext queryContext);
		IModelSummaryHeader GetModelSummaryHeader(string identifiant);
		UbiList<IModelSummaryHeader> GetModelSummaryHeaders(string suchThat, string distinctOn, string sortedBy);
		UbiList<IModelSummaryHeader> GetModelSummaryHeaders(SbfQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteModelSummaryHeader(IModelSummaryHeader modelSummaryHeader, UbiErrorContainer errorContainer);
		IModelSummaryHeader GetModelSummaryHeader(System.Guid instanceId);
		UbiList<IApplicationLaunch> GetAllApplicationLaunchs();
		UbiList<IApplicationLaunch> GetAllApplicationLaunchs(SbfQueryContext queryContext);
		IApplicationLaunch GetApplicationLaunch(string identifiant);
		UbiList<IApplicationLaunch> GetApplicationLaunchs(string suchThat, string distinctOn, string sortedBy);
		UbiList<IApplicationLaunch> GetApplicationLaunchs(SbfQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteApplicationLaunch(IApplicationLaunch applicationLaunch, UbiErrorContainer errorContainer);
		/// <summary>
		/// Application launches add two single lookups, by ApplicationName and by CodeApplication,
		/// both properties of IApplicationLaunch. Each returns one launch, not a list.
		/// </summary>
		IApplicationLaunch GetApplicationLaunchByIdxApplicationName(string applicationName);
		IApplicationLaunch GetApplicationLaunchByIdxCodeApplication(string codeApplication);
		IApplicationLaunch GetApplicationLaunch(System.Guid instanceId);
		UbiList<IEMailResultat> GetAllEMailResultats();
		UbiList<IEMailResultat> GetAllEMailResultats(SbfQueryContext queryContext);
		IEMailResultat GetEMailResultat(string identifiant);
		UbiList<IEMailResultat> GetEMailResultats(string suchThat, string distinctOn, string sortedBy);
		UbiList<IEMailResultat> GetEMailResultats(SbfQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteEMailResultat(IEMailResultat eMailResultat, UbiErrorContainer errorContainer);
		IEMailResultat GetEMailResultat(System.Guid instanceId);
		UbiList<ISignatureOfArchive> GetAllSignatureOfArchives();
		UbiList<ISignatureOfArchive> GetAllSignatureOfArchives(SbfQueryContext queryContext);
		ISignatureOfArchive GetSignatureOfArchive(string identifiant);
		UbiList<ISignatureOfArchive> GetSignatureOfArchives(string suchThat, string distinctOn, string sortedBy);
		UbiList<ISignatureOfArchive> GetSignatureOfArchives(SbfQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteSignatureOfArchive(ISignatureOfArchive signatureOfArchive, UbiErrorContainer errorContainer);
		ISignatureOfArchive GetSignatureOfArchive(System.Guid instanceId);
		UbiList<IArchiveAuthorization> GetAllArchiveAuthorizations();
		UbiList<IArchiveAuthorization> GetAllArchiveAuthorizations(SbfQueryContext queryContext);
		/// <summary>
		/// For authorizations the string lookup takes seed, the Seed property, where the other
		/// types take an identifiant.
		/// </summary>
		IArchiveAuthorization GetArchiveAuthorization(string seed);
		UbiList<IArchiveAuthorization> GetArchiveAuthorizations(string suchThat, string distinctOn, string sortedBy);
		UbiList<IArchiveAuthorization> GetArchiveAuthorizations(SbfQueryContext queryContext, string suchThat, string distinctOn, string sortedBy);
		bool DeleteArchiveAuthorization(IArchiveAuthorization archiveAuthorization, UbiErrorContainer errorContainer);
		IArchiveAuthorization GetArchiveAuthorization(System.Guid instanceId);
		/// <summary>
		/// These are parameterless factories, one per stored type. CreateArchive and
		/// CreateEMailResultat also have the overloads with arguments above.
		/// </summary>
		IArchive CreateArchive();
		IModelSummaryItem CreateModelSummaryItem();
		IArchiveSummaryItem CreateArchiveSummaryItem();
		IModelSummaryHeader CreateModelSummaryHeader();
		IApplicationLaunch CreateApplicationLaunch();
		IEMailResultat CreateEMailResultat();
		ISignatureOfArchive CreateSignatureOfArchive();
		IArchiveAuthorization CreateArchiveAuthorization();
	}
}
