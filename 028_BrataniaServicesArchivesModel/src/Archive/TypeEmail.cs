namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Quand un abonné reçoit le message du résultat d'une archive : jamais, en cas d'erreur, en
	/// cas de succès, ou dans les deux cas.
	/// </summary>
	public enum TypeEmail
	{
		Aucun,
		Error,
		Succes,
		ErrorSucces
	}
}
