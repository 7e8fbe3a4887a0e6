#region Code Summary
/* An interface that defines services specific to the EdiDeclarationsServices. */
#endregion
using System;
using Bratania.Shell.Model;
using Bratania.Shell.Model.Services;
using Bratania.Shell.Kernel;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Collections;
using Valdera.Kernel.DateTime;
using Bratania.Services.Declarations.Protocol;
using Bratania.Services.Declarations.Model.Main;
using Sage.Shared.Core;

namespace Bratania.Services.Declarations.Model.Declaration
{
	#region UbiInterface implementation
	#region Class Declaration

	/// <summary>
	/// Declares service-level capabilities for declarations. These are status names and messages,
	/// portal URLs with defaults, builders for login post data, import and export switches, and
	/// report image files.
	/// </summary>
	public interface EdiDeclarationCapabilities : BrataniaServiceCapabilities
	{
		#region Methods Specific Implementations

		#region Notifications
		string GetStatusName(DeclarationBizlogStatusEnum status);
		#endregion

		#region Notifications
		string GetStatusMessage(DeclarationBizlogStatusEnum status);
		#endregion

		#region DSIJ Portail

		/// <summary>
		/// Each portal URL is paired with a Default counterpart, which keeps the configured value
		/// and the fallback value apart.
		/// </summary>
		string ContratDsijPortalUrl
		{
			get;
		}

		string DefaultContratDsijPortalUrl
		{
			get;
		}


		/// <summary>
		/// Takes the login and password as plain strings and returns a string. The same shape
		/// appears again for the authorization portal.
		/// </summary>
		string GetContratDsijPostData(string login, string password);
		#endregion

		#region Edi Portail : Authorization

		string AuthorizationPortalUrl
		{
			get;
		}

		string DefaultAuthorizationPortalUrl
		{
			get;
		}

		string GetAuthorizationPostData(string login, string password);

		#endregion

		#region Connexion test failure

		string ConnectionTestProductFailed
		{
			get;
		}

		#endregion

		#region Information Url
		bool HasInformationUrl();
		#endregion

		#region DADSU

		bool DADSUExportTxt
		{
			get;
		}

		#endregion

		#region Import

		bool ImportCsv
		{
			get;
		}

		#endregion

		#region Declaration Pdf Report
		
		string LogoFile
		{
			get;
		}
		
		string EnteteBgFile
		{
			get;
		}
		
		string BodyBgFile
		{
			get;
		}
		
		#endregion
		#endregion

	}
	#endregion
	#region Simple Type Definitions
	/// <summary>
	/// EnumSqlType stores this enum as an int column and takes display text from
	/// EdiDeclarationBaseStrings. EnumOrderedMembers with EnumMemberPosition fixes the member
	/// order, and here each position equals its value, from 0 to 17.
	/// </summary>
	[Sage.Shared.Core.EnumSqlType(typeof(int), ResourceManagerHolder = typeof(Bratania.Services.Declarations.Model.Declaration.EdiDeclarationBaseStrings))]
	[Sage.Shared.Core.EnumOrderedMembers(true)]
	public enum EdiDeclarationDeclarationTypeEnum
	{
		[EnumMemberPosition(0)]
		Unknown = 0,
		[EnumMemberPosition(1)]
		EdiTva = 1,
		[EnumMemberPosition(2)]
		EdiTdfc = 2,
		[EnumMemberPosition(3)]
		EdiDucs = 3,
		[EnumMemberPosition(4)]
		EdiTds = 4,
		[EnumMemberPosition(5)]
		EdiDads = 5,
		[EnumMemberPosition(6)]
		EdiAffacturage = 6,
		[EnumMemberPosition(7)]
		EdiDue = 7,
		[EnumMemberPosition(8)]
		EdiDna = 8,
		[EnumMemberPosition(9)]
		EdiIjss = 9,
		[EnumMemberPosition(10)]
		Dadsu_Assur = 10,
		[EnumMemberPosition(11)]
		EdiIjssInscription = 11,
		[EnumMemberPosition(12)]
		EdiRibToIban = 12,
		[EnumMemberPosition(13)]
		EdiDadsInscription = 13,
		[EnumMemberPosition(14)]
		EdiPaiement = 14,
		[EnumMemberPosition(15)]
		EdiAttestationEmployeur = 15,
		[EnumMemberPosition(16)]
		EdiRequete = 16,
		[EnumMemberPosition(17)]
		EdiDsn = 17,
	}

	/// <summary>
	/// Stored as a byte. From ArretTravail on, position and value differ, so display order and
	/// stored value must not be treated as the same thing.
	/// </summary>
	[Sage.Shared.Core.EnumSqlType(typeof(byte), ResourceManagerHolder = typeof(Bratania.Services.Declarations.Model.Declaration.EdiDeclarationBaseStrings))]
	[Sage.Shared.Core.EnumOrderedMembers(true)]
	public enum EdiDeclarationNatureEnum : byte
	{
		[EnumMemberPosition(0)]
		Unknown = 0,
		[EnumMemberPosition(1)]
		Mensuelle = 1,
		[EnumMemberPosition(2)]
		FinContrat = 2,
		/// <summary>
		/// Position 3 carries value 4. No member has the value 3, so a stored 3 matches nothing
		/// here.
		/// </summary>
		[EnumMemberPosition(3)]
		ArretTravail = 4,
		[EnumMemberPosition(4)]
		RepriseTravail = 5,
		[EnumMemberPosition(5)]
		Historique = 6,
	}

	/// <summary>
	/// Stored as a byte, with values 1 to 5 at positions 0 to 4. A zeroed field therefore holds 0,
	/// which no member names.
	/// </summary>
	[Sage.Shared.Core.EnumSqlType(typeof(byte), ResourceManagerHolder = typeof(Bratania.Services.Declarations.Model.Declaration.EdiDeclarationBaseStrings))]
	[Sage.Shared.Core.EnumOrderedMembers(true)]
	public enum EdiDeclarationTypeEnum : byte
	{
		/// <summary>
		/// The first display position maps to value 1, not 0.
		/// </summary>
		[EnumMemberPosition(0)]
		Normale = 1,
		[EnumMemberPosition(1)]
		NormaleNeant = 2,
		[EnumMemberPosition(2)]
		AnnuleRemplace = 3,
		[EnumMemberPosition(3)]
		Annule = 4,
		[EnumMemberPosition(4)]
		AnnuleRemplaceNeant = 5,
	}
	#endregion
	#endregion
}
