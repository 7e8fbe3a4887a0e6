using Bratania.Services.Declarations.Model.Main;
namespace Bratania.Services.Declarations.Model.Declaration
{
	/// <summary>
	/// A customer's OGA agreement, as EdiTvaOgaUsedModel stores it, keyed by SBMId.
	/// </summary>
	public interface EdiTvaOgaUsed : IEdiDeclTransactable
	{
		string CodePostal { set; get; }
		string Nom { set; get; }
		string NumeroOga { set; get; }
		string NumeroVoie { set; get; }
		string ReferenceInterne { set; get; }
		string SirenClient { set; get; }
		string SirenOga { set; get; }
		string Ville { set; get; }
		string Voie { set; get; }
		string SBMId { set; get; }
	}
}
