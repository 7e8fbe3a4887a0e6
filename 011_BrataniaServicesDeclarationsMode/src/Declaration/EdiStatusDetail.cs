/*
 * Declares a per-recipient status record for a declaration. Its settable identifying fields form
 * the lookup used by EdiDeclaration.GetFromStatusDetails, and it links back to its declaration
 * through DeclarationSBMId and the Declaration property. Get-only members such as ParentType,
 * SaveFolder and PeriodCalcule cannot be set here.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Bratania.Services.Declarations.Protocol;
using System.ComponentModel;
using Bratania.Services.Declarations.Model.Main;
namespace Bratania.Services.Declarations.Model.Declaration
{
	#region UbiInterface implementation

	#region Class Declaration

	public interface EdiStatusDetail : IEdiDeclTransactable
	{

		#region "Properties"

		string PeriodCalcule
		{
			get;
		}

		string SaveFolder
		{
			get;
		}

		EdiDeclarationDeclarationTypeEnum ParentType
		{
			get;
		}

		UbiTimestamp CreationDeclaration
		{
			get;
		}

		/// <summary>
		/// DeclarationId, TaxDebtorId, RecipientId, FacilityId, PeriodBegin, PeriodEnd and StatusId
		/// are the seven values that GetFromStatusDetails matches on. Changing one alters which
		/// lookup finds this record.
		/// </summary>
		string DeclarationId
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

		string RecipientName
		{
			set;
			get;
		}

		string RecipientId
		{
			set;
			get;
		}

		string FacilityName
		{
			set;
			get;
		}

		string FacilityId
		{
			set;
			get;
		}

		bool IsFinalStatus
		{
			set;
			get;
		}

		UbiTimestamp LastModificationStamp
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

		string DeclarationSBMId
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

		int Periodicite
		{
			set;
			get;
		}

		/// <summary>
		/// The amount is held as a string, not as a number, so any arithmetic needs parsing first.
		/// </summary>
		string Montant
		{
			set;
			get;
		}

		bool IsLinked
		{
			set;
			get;
		}

		bool IsArchive
		{
			set;
			get;
		}

		string TypeDocument
		{
			set;
			get;
		}

		string StatusId
		{
			set;
			get;
		}

		bool IsClientStatus
		{
			get;
		}

		bool IsEdiPortalStatus
		{
			get;
		}

		bool IsErrorStatus
		{
			get;
		}

		string Entreprise
		{
			set;
			get;
		}

		string Salaried
		{
			set;
			get;
		}

		string Matricule
		{
			set;
			get;
		}

		string NIR
		{
			set;
			get;
		}

		string Motif
		{
			set;
			get;
		}

		UbiDate DateArret
		{
			set;
			get;
		}

		#endregion

		#region "Containers"

		/// <summary>
		/// This settable back-reference is hidden from property grids. It points the other way from
		/// EdiDeclaration.StatusDetails.
		/// </summary>
		[Browsable(false)]
		EdiDeclaration Declaration
		{
			set;
			get;
		}
		#endregion
	}

	#endregion

	#endregion
}
