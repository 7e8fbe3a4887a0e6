/*
 * Holds a sealing authorization from the portal as nine string properties. Unlike IArchive.Status,
 * its Status is a plain string, and ArchiveId is text as well.
 */
using System;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// L'autorisation de scellement d'une archive donnée par le portail.
	/// </summary>
	public interface IArchiveAuthorization : UbiTransactable, IArchivesTransactable
	{
		string AuthorizationInfo { get; set; }
		string PortalLogin { get; set; }
		string OperationKey { get; set; }
		string Seed { get; set; }
		string AuthorizationStamp { get; set; }
		string ArchiveId { get; set; }
		string PortalName { get; set; }
		string ArchiveKey { get; set; }
		string Status { get; set; }
	}
}
