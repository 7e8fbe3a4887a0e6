using Valdera.Kernel.DateTime;
using Bratania.Services.BankEbics.Model.Main;

namespace Bratania.Services.BankEbics.Model.Bank
{
  /// <summary>
  /// A scheduled exchange session, as BkESessionModel stores it.
  /// </summary>
  public interface BkESession : IBkEEbicsTransactable
  {
    string NomSession { get; set; }
    int NbTentative { get; set; }
    UbiTime HeureDeb { get; set; }
    UbiTime HeureFin { get; set; }
  }
}
