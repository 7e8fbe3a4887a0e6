using Valdera.Kernel.Meta;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Le processus du portail : les tables des matières qu'il fournit.
	/// </summary>
	public interface IPortail : IProcess
	{
		IArchiveManager Manager { get; }
		bool DownloadDefaultTableOfContentFromProtal();
		void DownloadStandardTableOfContentFromProtal();
	}
}
