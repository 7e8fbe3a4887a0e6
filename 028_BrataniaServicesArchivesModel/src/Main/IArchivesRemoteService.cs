/*
 * Exposes the archive objects' operations over Valdera remoting as one flat list. Each method
 * stands for a member of IArchive, IArchiveSummaryItem, IApplicationLaunch, IArchiveManager or
 * IPortail. Its name is that interface's name without the leading I (ArchivePortail for the
 * portal), followed by the member name, and an UbiRemotingContext is added as the first parameter.
 * Where the local member works on an object, the remote one takes that object's UbiRemoteKey
 * instead, and object results come back as keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Bratania.Services.Archives.Model.Archive;
using Bratania.Services.Archives.Protocol;
using Bratania.Shell.Adaptor;
using Bratania.Shell.Model.Shared;
using Valdera.Kernel.Remoting;
namespace Bratania.Services.Archives.Model.Main
{
	/// <summary>
	/// The archives service as .NET Remoting serves it: each method takes the caller's context
	/// first, and designates objects by their remote keys.
	/// </summary>
	public interface IArchivesRemoteService : UbiRemoteService
	{
		void ArchivePortailDownloadStandardTableOfContentFromProtal(UbiRemotingContext context);
		bool ArchiveTransferer(UbiRemotingContext context, UbiRemoteKey archiveInstanceKey, string strName);
		void ArchiveChangeStateArchive(UbiRemotingContext context, UbiRemoteKey archiveInstanceKey, ArchiveState state, string label, string dest, bool gravure);
		/// <summary>
		/// Returns the key of the IArchive that Duplicate returns locally. UpdateArchiveFolderTag
		/// and DuplicateItem below follow the same rule.
		/// </summary>
		UbiRemoteKey ArchiveDuplicate(UbiRemotingContext context, UbiRemoteKey archiveInstanceKey);
		UbiRemoteKey ArchiveUpdateArchiveFolderTag(UbiRemotingContext context, UbiRemoteKey archiveInstanceKey, string tag);
		void ArchiveSummaryItemModifyXmlFileWithStyleSheetFile(UbiRemotingContext context, UbiRemoteKey archiveSummaryItemInstanceKey, string xmlFile, string xmlStyleSheetFile, string xmlStyleSheetPath);
		/// <summary>
		/// The XmlDocument and XmlElement are passed as values, not as remote keys like the summary
		/// item itself.
		/// </summary>
		void ArchiveSummaryItemBuildItemArchiveInXmlDoc(UbiRemotingContext context, UbiRemoteKey archiveSummaryItemInstanceKey, XmlDocument document, XmlElement eltHead, bool filesContents);
		void ArchiveSummaryItemChangeState(UbiRemotingContext context, UbiRemoteKey archiveSummaryItemInstanceKey, ArchiveItem state);
		UbiRemoteKey ArchiveSummaryItemDuplicateItem(UbiRemotingContext context, UbiRemoteKey archiveSummaryItemInstanceKey, String identifiant);
		void ApplicationLaunchUpdateApplicationLaunchVisibleState(UbiRemotingContext context, UbiRemoteKey applicationLaunchInstanceKey, bool state);
		/// <summary>
		/// Both CreateArchive overloads keep the local parameters after the context, with the
		/// IArchive result replaced by its key.
		/// </summary>
		UbiRemoteKey ArchiveManagerCreateArchive(UbiRemotingContext context, string Id, ArchivesInfo archivesInfo, BrataniaApplicationInfo applicationInfo);
		UbiRemoteKey ArchiveManagerCreateArchive(UbiRemotingContext context, string societe, string strApplicationName, string version, string commentaire, string cheminOrigine, TypePeriode typePeriode, string strDep, string strArr);
		bool ArchiveManagerDownloadStandardModelTOC(UbiRemotingContext context, bool messageException);
		/// <summary>
		/// The BrataniaLogin of the local overload travels as loginParamKey; the second download
		/// pair does the same with loginKey.
		/// </summary>
		bool ArchiveManagerDownloadStandardModelTOC(UbiRemotingContext context, bool messageException, UbiRemoteKey loginParamKey);
		bool ArchiveManagerDownloadApplicationNames(UbiRemotingContext context, bool messageException);
		bool ArchiveManagerDownloadApplicationNames(UbiRemotingContext context, bool messageException, UbiRemoteKey loginKey);
		UbiRemoteKey ArchiveManagerCreateEMailResultat(UbiRemotingContext context, string email, string applicationCode, string libelle, TypeEmail notificationType);
		/// <summary>
		/// Unlike the other manager calls, the list here and the ArrayList of
		/// UpdateArchiveIsArchive and FileToArchiveBase carry their items as they are, not as
		/// remote keys.
		/// </summary>
		void ArchiveManagerDeleteListArchive(UbiRemotingContext context, IList<IArchive> list);
		bool ArchiveManagerGetArchiveAuthorizationFromService(UbiRemotingContext context, UbiRemoteKey archiveKey, string nomFichierScellement);
		void ArchiveManagerDeleteArchive(UbiRemotingContext context, UbiRemoteKey arrKey);
		void ArchiveManagerUpdateArchiveIsArchive(UbiRemotingContext context, ArrayList ar, bool value);
		object[] ArchiveManagerFileToArchiveBase(UbiRemotingContext context, ArrayList ar, string fileName, bool filesContents, string folder, Bratania.Shell.Model.Shared.AskPasswordPortal ask);
	}
}
