/*
 * Declares the settable fields of a transactable authorization record: portal identity, an
 * authentication method with its MD5 key, operation key and seed, two URLs, a customer code and
 * two SBM identifiers. Only property shapes are given here; any behaviour lies with the
 * implementing class.
 */
using Valdera.Kernel.Meta;
using Bratania.Services.Declarations.Protocol;
using Valdera.Kernel.DateTime;
using Bratania.Services.Declarations.Model.Main;
namespace Bratania.Services.Declarations.Model.Declaration
{
	#region UbiInterface implementation

	#region Class Declaration

	public interface EdiAuthorization : IEdiDeclTransactable
	{
		#region "Properties"

		string SBMId
		{
			set;
			get;
		}

		UbiTimestamp DeclarationStamp
		{
			set;
			get;
		}

		string PortalLogin
		{
			set;
			get;
		}

		string PortalName
		{
			set;
			get;
		}

		string MD5Key
		{
			set;
			get;
		}

		AuthenticationMethod AuthenticationMethod
		{
			set;
			get;
		}

		string OperationKey
		{
			set;
			get;
		}

		string Seed
		{
			set;
			get;
		}

		string DeclarationUrl
		{
			set;
			get;
		}

		string TrackingUrl
		{
			set;
			get;
		}
		
		/// <summary>
		/// The name pairs with EdiDeclaration.AuthorizationSBMId, which is the field on the
		/// declaration side that can hold this identifier.
		/// </summary>
		string DeclarationSBMId
		{
			set;
			get;
		}
		
		string CustomerCode
		{
			set;
			get;
		}

		string Pseudo
		{
			set;
			get;
		}

		#endregion End of Class Declaration
	}

	#endregion

	#endregion
}
