/*
 * Describes an archive's signature: its own Identifiant, the IdentifiantArchive it belongs to, and
 * the Signature text, which SignatureOfArchiveModel stores in a memo domain.
 */
using System;
using Valdera.Kernel.Meta;
using Bratania.Services.Archives.Model.Main;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// La signature d'une archive.
	/// </summary>
	public interface ISignatureOfArchive : UbiTransactable, IArchivesTransactable
	{
		string Identifiant { get; set; }
		string IdentifiantArchive { get; set; }
		string Signature { get; set; }
	}
}
