namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// L'état d'une archive. ReceivedByPilote est l'état d'une archive que décrit un produit
	/// appelant (ArchivesInfoState).
	/// </summary>
	public enum ArchiveState
	{
		Completed,
		Done,
		Error,
		Transferred,
		ReceivedByPilote
	}
}
