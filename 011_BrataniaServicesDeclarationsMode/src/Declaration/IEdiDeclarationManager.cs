using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
namespace Bratania.Services.Declarations.Model.Declaration
{
	/// <summary>
	/// The manager of the declarations and of their status details.
	/// </summary>
	public interface IEdiDeclarationManager : UbiManager
	{
		/// <summary>
		/// The declaration of that SBMId, or null.
		/// </summary>
		EdiDeclaration GetDeclaration( string sbmId );

		/// <summary>
		/// The status detail of that seven-part secondary key, or null.
		/// </summary>
		EdiStatusDetail GetStatusDetail( string declarationId, string taxDebtorId, string recipientId, string facilityId, UbiDate periodBegin, UbiDate periodEnd, string statusId );

		/// <summary>
		/// The label of a declaration type, as the lists show it.
		/// </summary>
		string ConvertStringDeclarationTypeEnumToLabel( EdiDeclarationDeclarationTypeEnum type );
	}
}
