/*
 * Declares the contract for a transactable declaration record. It combines settable descriptive
 * fields, read-only status predicates and an EdiStatusDetail collection with operations on the
 * stored document. Those operations cover reading and writing the document, checksums, CSV and XSL
 * output, and duplication. Several values have both a setter and an Update method, so callers
 * choose between plain assignment and whatever the implementation adds. Nothing here fixes an
 * order of calls.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Bratania.Shell.Model;
using Bratania.Services.Declarations.Protocol;
using System.ComponentModel;
using Valdera.Kernel.Core;
using Bratania.Services.Declarations.Model.Main;
using System.IO;
namespace Bratania.Services.Declarations.Model.Declaration
{
	#region UbiInterface implementation

	#region Class Declaration

	public interface EdiDeclaration : IEdiDeclTransactable
	{
		#region "Properties"
		/// <summary>
		/// Get-only, so the value is derived by the implementation and cannot be assigned.
		/// EdiStatusDetail declares a get-only property with the same name.
		/// </summary>
		string PeriodCalcule
		{
			get;
		}

		string SBMId
		{
			set;
			get;
		}

		/// <summary>
		/// EdiDeclarationDeclarationTypeEnum has 0 as Unknown, so an unassigned value still maps to
		/// a named member.
		/// </summary>
		EdiDeclarationDeclarationTypeEnum Type
		{
			set;
			get;
		}

		bool IsXmlFormat
		{
			set;
			get;
		}

		DeclarationBizlogStatusEnum Status
		{
			set;
			get;
		}

		string StatusName
		{
			set;
			get;
		}

		bool IsFinalStatus
		{
			set;
			get;
		}

		string InformationUrl
		{
			set;
			get;
		}

		UbiTimestamp CreationStamp
		{
			set;
			get;
		}

		UbiTimestamp LastModificationStamp
		{
			set;
			get;
		}

		UbiDate PeriodBegin
		{
			set;
			get;
		}

		UbiDate PeriodEnd
		{
			set;
			get;
		}

		string Origine
		{
			set;
			get;
		}

		string Destination
		{
			set;
			get;
		}

		string TaxDebtorName
		{
			set;
			get;
		}

		string TaxDebtorId
		{
			set;
			get;
		}

		string ProductId
		{
			set;
			get;
		}

		string ProductName
		{
			set;
			get;
		}

		string PortalName
		{
			set;
			get;
		}
		
		/// <summary>
		/// Fully qualified, because this enum lives outside the namespaces imported above.
		/// </summary>
		Bratania.Shell.Kernel.ServiceOpCoCodeEnum OpCoCode
		{
			set;
			get;
		}
		
		string Version
		{
			set;
			get;
		}

		string SerialNumber
		{
			set;
			get;
		}

		string Description
		{
			set;
			get;
		}
		
		string Comment
		{
			set;
			get;
		}

		string NotificationEmail
		{
			set;
			get;
		}

		bool FileResponse
		{
			set;
			get;
		}

		bool IsArchive
		{
			set;
			get;
		}

		string AuthorizationSBMId
		{
			set;
			get;
		}

		string TraductEdiFileName
		{
			set;
			get;
		}

		string SaveFolder
		{
			set;
			get;
		}

		bool IsFromImport
		{
			set;
			get;
		}

		bool IsTest
		{
			set;
			get;
		}

		/// <summary>
		/// Get-only, like every predicate from here through PreviousStatus. Callers read these
		/// flags, and the implementation computes them.
		/// </summary>
		bool IsErrorStatus
		{
			get;
		}

		string ChecksumDeclaration
		{
			set;
			get;
		}

		string RefDossier
		{
			set;
			get;
		}

		bool IsSendBack
		{
			set;
			get;
		}

		bool IsCSV
		{
			set;
			get;
		}

		bool IsDeletable
		{
			get;
		}

		bool IsClientStatus
		{
			get;
		}

		bool IsCompositeStatus
		{
			get;
		}

		bool IsSendErrorStatus
		{
			get;
		}

		bool IsDestinationStatus
		{
			get;
		}

		bool IsRescueStatus
		{
			get;
		}

		bool IsRedirectTransfertStatus
		{
			get;
		}

		bool IsEvleRaStatus
		{
			get;
		}

		bool IsEdiPortalStatus
		{
			get;
		}

		bool IsGoodStatusForArchiveSavePurge
		{
			get;
		}
		
		bool IsFinalStatusOther
		{
			get;
		}

		bool IsStatusTimer
		{
			get;
		}

		DeclarationBizlogStatusEnum PreviousStatus
		{
			get;
		}

		/// <summary>
		/// EdiDeclarationNatureEnum is stored as a byte and has no member with value 3.
		/// </summary>
		EdiDeclarationNatureEnum Nature
		{
			set;
			get;
		}
		
		string Establishment
		{
			set;
			get;
		}
		
		/// <summary>
		/// EdiDeclarationTypeEnum starts at 1, so a default value of 0 names no member until one is
		/// assigned.
		/// </summary>
		EdiDeclarationTypeEnum TypeDeclaration
		{
			set;
			get;
		}
		
		bool SendToFrontal
		{
			set;
			get;
		}
		
		string IdAzure
		{
			set;
			get;
		}
		
		string ShownId
		{
			set;
			get;
		}

		#endregion "Properties"

		#region "Containers"
		/// <summary>
		/// Hidden from property grids by Browsable(false). With a getter only, callers change the
		/// list's contents rather than replace the list.
		/// </summary>
		[Browsable(false)]
		UbiList<EdiStatusDetail> StatusDetails
		{
			get;
		}
		#endregion Containers

		#region "Others"

		/// <summary>
		/// The seven arguments line up with the seven wildcards in the statusDetails key
		/// "EdiStatusDetail.IdxSecondaryKey(*,*,*,*,*,*,*)" declared in EdiDeclarationManagerModel.
		/// They also match the DeclarationId, TaxDebtorId, RecipientId, FacilityId, PeriodBegin,
		/// PeriodEnd and StatusId properties of EdiStatusDetail.
		/// </summary>
		EdiStatusDetail GetFromStatusDetails( string declarationId , string taxDebtorId , string recipientId , string facilityId , UbiDate periodBegin , UbiDate periodEnd , string statusId );

		/// <summary>
		/// This sits beside the IsSendBack setter. The interface does not say how the two differ,
		/// so check the implementation before swapping one for the other.
		/// </summary>
		void UpdateIsSendBack(bool value);

		void UpdateFinalStatus(DeclarationBizlogStatusEnum status, bool isFinalStatus);

		void UpdateDeclarationNotificationEmail(string EmailNot);

		/// <summary>
		/// The flag selects between two forms of the stored document. It pairs with
		/// SetDeclarationDocument and GetDeclarationDocumentFileName.
		/// </summary>
		string GetDeclarationDocument(bool converted);

		void SetDeclarationDocument(string declarationDoc);

		string GetDeclarationDocumentFileName();

		EdiDeclaration DuplicateDeclaration();

		void UpdateDeclarationRefDossier(string refDossier, string fichierTraduit);

		void UpdateDeclarationAsTest(bool test);

		void UpdateDeclarationPeriode(string deb, string fin);


		void UpdateDeclarationSociete(string societe, string siren);

		/// <summary>
		/// Returns a bool, while WriteChecksumDeclaration returns nothing. The name ties both to
		/// the ChecksumDeclaration property.
		/// </summary>
		bool VerifyChecksumDocument();

		void WriteChecksumDeclaration();


		void CreateCSVFileFromDeclaration(string FileName);

		/// <summary>
		/// Output goes to a Stream supplied by the caller, who keeps ownership of it. The type
		/// argument uses the same enum as the Type property.
		/// </summary>
		bool TransformDeclarationTransformByXSLView(Stream outputFile, string style, string xmlDocFilename, EdiDeclarationDeclarationTypeEnum type);		

		void UpdateDeclarationNature(EdiDeclarationNatureEnum nature);
		
		void UpdateDeclarationType(EdiDeclarationTypeEnum type);
		
		void UpdateDeclarationEstablishment(string establishment);

		#endregion "Others"
	}

	#endregion

	#endregion
}
