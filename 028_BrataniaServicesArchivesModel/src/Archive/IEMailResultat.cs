using System;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Un abonné aux messages du résultat des archives d'une application.
	/// </summary>
	public interface IEMailResultat : UbiTransactable, IArchivesTransactable
	{
		string Identifiant { get; set; }
		string Email { get; set; }
		TypeEmail Type { get; set; }
		string ApplicationCode { get; set; }
		string LibelleApplication { get; set; }
		bool OnError { get; set; }
		bool OnSucces { get; set; }
		bool NotificationActivated { get; }
	}
}
