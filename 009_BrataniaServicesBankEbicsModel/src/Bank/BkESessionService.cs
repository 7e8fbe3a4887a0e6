using System;
using Bratania.Services.BankEbics.Model.Main;

namespace Bratania.Services.BankEbics.Model.Bank
{
  /// <summary>
  /// The link of a session to a bank service, as BkESessionServiceModel stores it.
  /// </summary>
  public interface BkESessionService : IBkEEbicsTransactable
  {
    Guid InstanceService { get; set; }
    Guid InstanceSession { get; set; }
    int Indice { get; set; }
  }
}
