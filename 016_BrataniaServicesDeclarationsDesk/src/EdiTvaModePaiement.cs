namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// Mode of a payment line of a VAT return.
	/// </summary>
	public enum EdiTvaModePaiement
	{
		Aucun,
		Virement,
		Cheque,
		Espece,
		Prelevement
	}
}
