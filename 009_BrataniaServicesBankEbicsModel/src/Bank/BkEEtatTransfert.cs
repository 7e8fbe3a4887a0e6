namespace Bratania.Services.BankEbics.Model.Bank
{
  /// <summary>
  /// State of a transfer with the bank, kept in its history (stored by name).
  /// </summary>
  public enum BkEEtatTransfert
  {
    EnCours,
    Termine,
    Erreur
  }
}
