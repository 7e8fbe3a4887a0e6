/*
 * Declares the stored fields of one bank connection or transfer history entry, on top of the
 * InstanceId from IBkEEbicsTransactable: its service, session, bank, file, protocol identifiers,
 * stamps and outcome.
 */
using System;
using Valdera.Kernel.DateTime;
using Bratania.Services.BankEbics.Model.Main;

namespace Bratania.Services.BankEbics.Model.Bank
{
  /// <summary>
  /// One connection or transfer with a bank, as BkEHistoriqueConnexionModel stores it.
  /// </summary>
  public interface BkEHistoriqueConnexion : IBkEEbicsTransactable
  {
    Guid InstanceIdService { get; set; }
    /// <summary>
    /// One of EnCours, Termine or Erreur.
    /// </summary>
    BkEEtatTransfert EtatTransfert { get; set; }
    /// <summary>
    /// Nullable, so an entry may have no session.
    /// </summary>
    Guid? InstanceSession { get; set; }
    string LibelleErreur { get; set; }
    UbiTimestamp LastModificationStamp { get; set; }
    string LibelleConnexion { get; set; }
    string NomService { get; set; }
    string NomBanque { get; set; }
    string NomSession { get; set; }
    /// <summary>
    /// Nullable, so an entry may point to no other history entry.
    /// </summary>
    Guid? InstanceIdHistorique { get; set; }
    string FileName { get; set; }
    string OrderId { get; set; }
    bool Test { get; set; }
    UbiTimestamp FromDate { get; set; }
    UbiTimestamp ToDate { get; set; }
    string Commentaire { get; set; }
    /// <summary>
    /// The only member here that has no setter.
    /// </summary>
    string Mode { get; }
    UbiTimestamp CreationStamp { get; set; }
    UbiTimestamp ModificationStamp { get; set; }
    string IdCmd { get; set; }
    string TransactionId { get; set; }
    string PartnerID { get; set; }
    string HostID { get; set; }
    string TypeFichier { get; set; }
    string Nonce { get; set; }
    UbiTimestamp DateProtocole { get; set; }
    string FileTemp { get; set; }
    string FileTempName { get; set; }
  }
}
