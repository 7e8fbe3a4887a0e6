namespace Bratania.Services.Archives.Model.Main
{
	/// <summary>
	/// Marks the objects of the archives world.
	/// </summary>
	public interface IArchivesTransactable
	{
	}
}
