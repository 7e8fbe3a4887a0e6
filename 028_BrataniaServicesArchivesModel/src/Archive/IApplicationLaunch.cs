/*
 * Describes an application that produces archives: its Identifiant and CodeApplication, name,
 * ArchiveFolder and ArchiveGraveur, version and visibility. Its one operation,
 * UpdateApplicationLaunchVisibleState, is also offered remotely through IArchivesRemoteService.
 */
using System;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Une application qui crée des archives.
	/// </summary>
	public interface IApplicationLaunch : UbiTransactable, IArchivesTransactable
	{
		string Identifiant { get; set; }
		string ApplicationName { get; set; }
		string ArchiveFolder { get; set; }
		string ArchiveGraveur { get; set; }
		string CodeApplication { get; set; }
		string Version { get; set; }
		bool IsVisible { get; set; }
		void UpdateApplicationLaunchVisibleState(bool state);
	}
}
