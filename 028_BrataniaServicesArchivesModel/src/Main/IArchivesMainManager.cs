using Bratania.Services.Archives.Model.Archive;
using Bratania.Shell.Model.Main;
namespace Bratania.Services.Archives.Model.Main
{
	/// <summary>
	/// The archives main manager: its archive manager and the shell's main manager it works with.
	/// </summary>
	public interface IArchivesMainManager
	{
		IArchiveManager ArchiveManager { get; }
		IBrataniaMainManager BrataniaMainManager { get; }
	}
}
